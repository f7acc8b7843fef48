/*
 * Profile asset with a buff profile, an arrow projectile, a 0.5 kill count multiplier and a list
 * of improved buffs; Create adds and initializes its buff component.
 */
using System.Collections.Generic;
using UnityEngine;

public class GirlCostumeShrineMaidenItemBuffProfile : ItemBuffProfile
{
	public BuffProfile InternalReserves;

	public ProjectileProfile ArrowProjectile;

	public float BuffsKillCountMultiplier = 0.5f;

	public List<BuffProfile> ImprovedBuffs = new List<BuffProfile>();

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlCostumeShrineMaidenItemBuff result = container.AddComponent<BuffProfiles.GirlCostumeShrineMaidenItemBuff>();
		result.Init(this);
		return result;
	}
}
