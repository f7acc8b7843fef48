/*
 * Profile asset naming a weapon and a diamond chance of 0.25 by default; Create adds its buff
 * component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

public class GirlHatHighHairItemBuffProfile : ItemBuffProfile
{
	public WeaponProfile GivenWeapon;

	public CurrencyInfo CurrencyChance = new CurrencyInfo(0.25f, CurrencyInfo.Currency.Diamond);

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlHatHighHairItemBuff result = container.AddComponent<BuffProfiles.GirlHatHighHairItemBuff>();
		result.Init(this);
		return result;
	}
}
