/*
 * Profile asset with extra combos and two currency multipliers, 2 in gold and 2 in diamonds by
 * default; Create adds its buff component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiCostumeBusinessSuitItemBuffProfile : ItemBuffProfile
	{
		public ComboProfile[] AditionalCombos;

		public CurrencyInfo FirstCurrencyMultiplier = new CurrencyInfo(2f, CurrencyInfo.Currency.Gold);

		public CurrencyInfo SecondCurrencyMultiplier = new CurrencyInfo(2f, CurrencyInfo.Currency.Diamond);

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeBusinessSuitItemBuff result = container.AddComponent<KaiCostumeBusinessSuitItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
