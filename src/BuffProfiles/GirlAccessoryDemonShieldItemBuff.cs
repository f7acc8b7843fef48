/*
 * Raises one currency type for each LethalBlowBuff or FlamingStrikeBuff that starts. Each such
 * start adds Profile.CurrencyFactorAdd.Value to a multiplier that begins at 1 and never falls
 * back. The TotalCurrency hook scales totals whose type matches CurrencyFactorAdd.Type by it and
 * passes other types through.
 */
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
    public class GirlAccessoryDemonShieldItemBuff : ItemBuffBase<GirlAccessoryDemonShieldItemBuffProfile>
    {
        private float _currencyMultiplier = 1;

        void Awake ()
        {
            EventController.BuffStartedProcessors.Add (BuffStartedProcessor);
            EventController.TotalCurrencyProcessors.Add (TotalCurrencyProcessor);
        }

        void OnDestroy ()
        {
            EventController.BuffStartedProcessors.Remove (BuffStartedProcessor);
            EventController.TotalCurrencyProcessors.Remove (TotalCurrencyProcessor);
        }

        void BuffStartedProcessor ([NotNull] AbstractBuff abstractBuff)
        {
            if (abstractBuff is LethalBlowBuff || abstractBuff is FlamingStrikeBuff)
            {
                // Example: with a factor of 0.25, two starts make the multiplier 1.5, so a total
                // of 40 becomes 60.
                _currencyMultiplier += Profile.CurrencyFactorAdd.Value;
            }
        }

        float TotalCurrencyProcessor (CurrencyInfo totalCurrency)
        {
            return totalCurrency.Type == Profile.CurrencyFactorAdd.Type
                ? totalCurrency.Value * _currencyMultiplier
                : totalCurrency.Value;
        }
    }
}
