/*
 * Profile asset with a hit count of 3 and a 0.5 gold multiplier by default; Create adds its buff
 * component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiCostumeTraditionalItemBuffProfile : ItemBuffProfile
	{
		public int InvunerableHitsCount = 3;

		public CurrencyInfo CurrencyMultiplier = new CurrencyInfo(0.5f, CurrencyInfo.Currency.Gold);

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeTraditionalItemBuff result = container.AddComponent<KaiCostumeTraditionalItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
