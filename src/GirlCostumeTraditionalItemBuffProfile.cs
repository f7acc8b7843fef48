/*
 * Profile asset with an invulnerability duration of 5 by default; Create adds its buff component
 * and initializes it with this profile.
 */
using UnityEngine;

public class GirlCostumeTraditionalItemBuffProfile : ItemBuffProfile
{
	public float InvulnerabilityDuration = 5f;

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlCostumeTraditionalItemBuff result = container.AddComponent<BuffProfiles.GirlCostumeTraditionalItemBuff>();
		result.Init(this);
		return result;
	}
}
