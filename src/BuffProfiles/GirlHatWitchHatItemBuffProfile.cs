/*
 * Profile asset with two diamond amounts, one for campaign battles and one for arena stages;
 * Create adds its buff component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class GirlHatWitchHatItemBuffProfile : ItemBuffProfile
	{
		public CurrencyInfo CurrencyPerCampaignBattle = new CurrencyInfo(1f, CurrencyInfo.Currency.Diamond);

		public CurrencyInfo CurrencyPerArenaStage = new CurrencyInfo(1f, CurrencyInfo.Currency.Diamond);

		public override AbstractItemBuff Create(GameObject container)
		{
			GirlHatWitchHatItemBuff result = container.AddComponent<GirlHatWitchHatItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
