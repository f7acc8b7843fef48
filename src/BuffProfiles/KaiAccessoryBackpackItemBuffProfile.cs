/*
 * Profile asset with a gold multiplier and a diamond amount; Create attaches its buff component
 * and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiAccessoryBackpackItemBuffProfile : ItemBuffProfile
	{
		/// <summary>
		/// Defaults to a 1.25 factor in gold.
		/// </summary>
		public CurrencyInfo CurrencyrMultiplier = new CurrencyInfo(1.25f, CurrencyInfo.Currency.Gold);

		public CurrencyInfo SurvivalCurrency = new CurrencyInfo(1f, CurrencyInfo.Currency.Diamond);

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryBackpackItemBuff result = container.AddComponent<KaiAccessoryBackpackItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
