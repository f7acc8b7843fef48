/*
 * Profile asset holding a currency factor; Create attaches its buff component to the container and
 * initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class GirlAccessoryDemonShieldItemBuffProfile : ItemBuffProfile
	{
		/// <summary>
		/// Defaults to an amount of 0.2 in gold; a value saved on the asset replaces this
		/// initializer.
		/// </summary>
		public CurrencyInfo CurrencyFactorAdd = new CurrencyInfo(0.2f, CurrencyInfo.Currency.Gold);

		public override AbstractItemBuff Create(GameObject container)
		{
			GirlAccessoryDemonShieldItemBuff result = container.AddComponent<GirlAccessoryDemonShieldItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
