/*
 * Profile asset with a start buff, an improved buff, a 0.75 kill count multiplier and a glory
 * multiplier of 2; Create adds and initializes its buff component.
 */
using UnityEngine;

public class GirlHatBandanaItemBuffProfile : ItemBuffProfile
{
	public BuffProfile StartBuff;

	public BuffProfile ImprovedBuff;

	public float BuffKillCountMultiplier = 0.75f;

	public float GloryMultiplier = 2f;

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlHatBandanaItemBuff result = container.AddComponent<BuffProfiles.GirlHatBandanaItemBuff>();
		result.Init(this);
		return result;
	}
}
