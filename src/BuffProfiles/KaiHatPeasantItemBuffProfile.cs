/*
 * Profile asset with a start score multiplier of 5, a 3 gold end multiplier and a 500 kill
 * threshold by default; Create adds and initializes its buff component.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatPeasantItemBuffProfile : ItemBuffProfile
	{
		public int StartScoreMultiplier = 5;

		public CurrencyInfo EndCurrencyMultiplier = new CurrencyInfo(3f, CurrencyInfo.Currency.Gold);

		public int MinKillsToMultiplyCurrency = 500;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatPeasantItemBuff result = container.AddComponent<KaiHatPeasantItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
