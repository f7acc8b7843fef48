/*
 * Adds the profile's extra combos to the available ones and scales the totals of up to two
 * currency types by the profile's multipliers. It does this through processors that are registered
 * with EventController in Awake and removed in OnDestroy.
 */
using System.Linq;
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiCostumeBusinessSuitItemBuff : ItemBuffBase<KaiCostumeBusinessSuitItemBuffProfile>
	{
		private void Awake()
		{
			EventController.AvailableCombosProcessors.Add(ProcessCombos);
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void OnDestroy()
		{
			EventController.AvailableCombosProcessors.Remove(ProcessCombos);
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		[NotNull]
		private ComboProfile[] ProcessCombos([NotNull] ComboProfile[] combos)
		{
			// The extra combos follow the existing ones; a profile without any leaves the list as is.
			return Profile.AditionalCombos == null ? combos : combos.Concat(Profile.AditionalCombos).ToArray();
		}

		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			// The first matching multiplier wins, so if both name the same currency only the first
			// applies. For example, a total of 100 with 1.5 becomes 150, and types that match
			// neither multiplier keep their value.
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
