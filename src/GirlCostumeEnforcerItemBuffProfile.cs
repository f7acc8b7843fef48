/*
 * Profile asset with extra combos and a flawless time multiplier of 1.5 by default; Create adds
 * its buff component and initializes it with this profile.
 */
using UnityEngine;

public class GirlCostumeEnforcerItemBuffProfile : ItemBuffProfile
{
	public ComboProfile[] AditionalCombos;

	public float FlawlessTimeMultiplier = 1.5f;

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlCostumeEnforcerItemBuff result = container.AddComponent<BuffProfiles.GirlCostumeEnforcerItemBuff>();
		result.Init(this);
		return result;
	}
}
