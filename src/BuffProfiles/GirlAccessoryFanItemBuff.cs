/*
 * Boosts tornado skills and pays extra currency for them. Kill counts of skills whose buff profile
 * is a TornadoBuffProfile are multiplied by SkillKillCountMultiplier. Each TornadoBuff that starts
 * adds a random whole amount between the profile's min and max to a running total, and the
 * TotalCurrency hook adds that total to totals of MinCurrencyPerTornado's type.
 */
using JetBrains.Annotations;
using UniversalLib;
using UnityEngine;

namespace BuffProfiles
{
    public class GirlAccessoryFanItemBuff : ItemBuffBase<GirlAccessoryFanItemBuffProfile>
    {
        private int _currencyEarned;

        void Awake ()
        {
            EventController.SkillKillCountProcessors.Add (SkillKillCountProcessor);
            EventController.TotalCurrencyProcessors.Add (TotalCurrencyProcessor);
            EventController.BuffStartedProcessors.Add (BuffStartedProcessor);
        }

        void OnDestroy ()
        {
            EventController.SkillKillCountProcessors.Remove (SkillKillCountProcessor);
            EventController.TotalCurrencyProcessors.Remove (TotalCurrencyProcessor);
            EventController.BuffStartedProcessors.Remove (BuffStartedProcessor);
        }

        float SkillKillCountProcessor (float currentCount, SkillProfile skillProfile)
        {
            return skillProfile.Buff is TornadoBuffProfile ? currentCount * Profile.SkillKillCountMultiplier : currentCount;
        }

        float TotalCurrencyProcessor (CurrencyInfo currency)
        {
            return currency.Type == Profile.MinCurrencyPerTornado.Type ? currency.Value + _currencyEarned : currency.Value;
        }

        void BuffStartedProcessor ([NotNull] AbstractBuff abstractBuff)
        {
            if (abstractBuff is TornadoBuff)
            {
                // The int overload of Random.Range excludes its upper bound, hence the +1: min 2
                // and max 5 yield 2, 3, 4 or 5. Both bounds are truncated to int first.
                _currencyEarned += Random.Range ((int)Profile.MinCurrencyPerTornado.Value, (int)Profile.MaxCurrencyPerTornado.Value + 1);
            }
        }
    }
}
