/*
 * Profile asset with a 0.05 artifact chance per kill and a cap of 3 by default; Create adds its
 * buff component and initializes it with this profile.
 */
using UnityEngine;
using UniversalLib;

public class GirlHatWarriorHelmetItemBuffProfile : ItemBuffProfile
{
	public CurrencyInfo CurrencyChancePerKill = new CurrencyInfo(0.05f, CurrencyInfo.Currency.Artifact);

	public int MaxExtraCurrency = 3;

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlHatWarriorHelmetItemBuff result = container.AddComponent<BuffProfiles.GirlHatWarriorHelmetItemBuff>();
		result.Init(this);
		return result;
	}
}
