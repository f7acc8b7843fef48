/*
 * Profile asset with an invulnerability duration of 1 and a diamond chance of 0.05 by default;
 * Create adds and initializes its buff component.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatGeneralItemBuffProfile : ItemBuffProfile
	{
		public float InvunerabilityDuration = 1f;

		public CurrencyInfo CurrencyChance = new CurrencyInfo(0.05f, CurrencyInfo.Currency.Diamond);

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatGeneralItemBuff result = container.AddComponent<KaiHatGeneralItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
