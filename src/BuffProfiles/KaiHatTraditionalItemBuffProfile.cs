/*
 * Profile asset with a 1.5 gold multiplier and a 1.5 score multiplier by default; Create adds its
 * buff component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatTraditionalItemBuffProfile : ItemBuffProfile
	{
		public CurrencyInfo CurrencyMultiplier = new CurrencyInfo(1.5f, CurrencyInfo.Currency.Gold);

		public float ScoreMultiplier = 1.5f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatTraditionalItemBuff result = container.AddComponent<KaiHatTraditionalItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
