/*
 * Multiplies currency totals that pass through the total-currency processors by one of two profile
 * multipliers, chosen by currency type.
 */
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatPandaHeadItemBuff : ItemBuffBase<KaiHatPandaHeadItemBuffProfile>
	{
		private void Awake()
		{
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void OnDestroy()
		{
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			// The first multiplier is checked first, so if both entries name the same type only
			// the first applies. Other currency types pass through unchanged.
			if (totalCurrency.Type == Profile.FirstCurrencyMultiplier.Type)
			{
				return totalCurrency.Value * Profile.FirstCurrencyMultiplier.Value;
			}

			if (totalCurrency.Type == Profile.SecondCurrencyMultiplier.Type)
			{
				return totalCurrency.Value * Profile.SecondCurrencyMultiplier.Value;
			}

			return totalCurrency.Value;
		}
	}
}
