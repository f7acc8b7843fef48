/*
 * Profile asset with artifact and diamond drop chance multipliers of 3 and a kill interval of 100
 * by default; Create adds its buff component initialized with this profile.
 */
using UnityEngine;
using UniversalLib;

public class GirlCostumeWarriorItemBuffProfile : ItemBuffProfile
{
	public CurrencyInfo FirstDropChanceMultiplier = new CurrencyInfo(3f, CurrencyInfo.Currency.Artifact);

	public CurrencyInfo SecondDropChanceMultiplier = new CurrencyInfo(3f, CurrencyInfo.Currency.Diamond);

	public int KillHealthRestoreInterval = 100;

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlCostumeWarriorItemBuff result = container.AddComponent<BuffProfiles.GirlCostumeWarriorItemBuff>();
		result.Init(this);
		return result;
	}
}
