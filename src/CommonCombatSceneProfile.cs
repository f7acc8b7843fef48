/*
 * Shared combat-scene asset: blood particle prefab, a prewarming enemy, weapon lists by kind, and
 * first props spawn timing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonCombatSceneProfile : ScriptableObject
{
	public GameObject BloodParticle;
	
	public EnemyProfile PrewarmingEnemy;

	/// <summary>
	/// Weapon profiles split into three lists: melee, small thrown and big thrown.
	/// </summary>
	public List<WeaponProfile> MeleeWeapons;
	public List<WeaponProfile> SmallThrowingWeapons;
	public List<WeaponProfile> BigThrowingWeapons;
	
	public float ProspFirstSpawnDelay = 1.0f;
	public float PropsFirstSpawnInterval = 0.5f;
}
