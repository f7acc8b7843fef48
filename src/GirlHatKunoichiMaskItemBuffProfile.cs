/*
 * Profile asset with a subboss speed multiplier; Create adds its buff component and initializes it
 * with this profile.
 */
using UnityEngine;

public class GirlHatKunoichiMaskItemBuffProfile : ItemBuffProfile
{
	/// <summary>
	/// Equals about 0.667.
	/// </summary>
	public float SubbossSpeedMultiplier = 2f / 3f;

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlHatKunoichiMaskItemBuff result = container.AddComponent<BuffProfiles.GirlHatKunoichiMaskItemBuff>();
		result.Init(this);
		return result;
	}
}
