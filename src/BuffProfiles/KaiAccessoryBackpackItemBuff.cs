using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiAccessoryBackpackItemBuff : ItemBuffBase<KaiAccessoryBackpackItemBuffProfile>
	{
		private void Awake()
		{
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void OnDestroy()
		{
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		/// <summary>
		/// The multiplier applies first and the survival bonus is added after it, so 8 gold with 1.25
		/// and a bonus of 1 gives 11. The bonus needs the character alive when the rewards are saved.
		/// </summary>
		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			var value = totalCurrency.Type == Profile.CurrencyrMultiplier.Type
				? totalCurrency.Value * Profile.CurrencyrMultiplier.Value
				: totalCurrency.Value;

			if (totalCurrency.Type == Profile.SurvivalCurrency.Type && Character.Health > 0)
			{
				EffectOn();
				value += Profile.SurvivalCurrency.Value;
			}

			return value;
		}
	}
}
