/*
 * Profile asset with gold and diamond multipliers of 2 and a glory multiplier of 2 by default;
 * Create adds its buff component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatPandaHeadItemBuffProfile : ItemBuffProfile
	{
		public CurrencyInfo FirstCurrencyMultiplier = new CurrencyInfo(2f, CurrencyInfo.Currency.Gold);

		public CurrencyInfo SecondCurrencyMultiplier = new CurrencyInfo(2f, CurrencyInfo.Currency.Diamond);

		public float GloryMultiplier = 2f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatPandaHeadItemBuff result = container.AddComponent<KaiHatPandaHeadItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
