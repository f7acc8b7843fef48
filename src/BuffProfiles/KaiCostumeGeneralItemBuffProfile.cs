/*
 * Profile asset with a kill count multiplier of 0.75 and an artifact amount of 3 by default;
 * Create adds its buff component initialized with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiCostumeGeneralItemBuffProfile : ItemBuffProfile
	{
		public float HeavenlySwordsKillCountMultiplier = 0.75f;

		public CurrencyInfo CurrencyDropChanceIncrease = new CurrencyInfo(3f, CurrencyInfo.Currency.Artifact);

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeGeneralItemBuff result = container.AddComponent<KaiCostumeGeneralItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
