/*
 * Configures the boss game mode with colours, timings, respawn and wave distances, and the enemy
 * profiles and death types a boss may use. The overrides bind the profile to the BossMode
 * component and the BossMode objectives category. Skills and combos are turned off, while sliding
 * stays allowed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BossModeProfile : GameModeProfileBase
{
	public Color SecondBossColor = new Color32(85, 124, 69, 255);
	public bool HideHitHints;
	public bool ColorFromProfiles;
	public int ThrowBossRoundsCount = 3;
	public float IdleDuration = 1;
	public float DeathDuration = 1;
	public float EventDeathDuration = 0.2f;
	public float RespawnDistance = 2;
	public float InoreInputOnMissFactor = 1f;
	public float WaveFallDistance1 = 2f;
	public float WaveFallDistance2 = 2f;
	public bool RandomRespawnProfileOrder = true;

	public List<EnemyProfile> BossTypes = new List<EnemyProfile>();
	/// <summary>
	/// Starts with the two flying death types. The list is serialized, so the list stored in an
	/// asset replaces these defaults.
	/// </summary>
	public List<Unit.DeathType> AllowedDeathTypes = new List<Unit.DeathType>()
	{
		Unit.DeathType.death_top_fly,
		Unit.DeathType.death_middle_fly,
	};

	public List<SpawnEvent.EventIndex> WaveSpawn = new List<SpawnEvent.EventIndex>();

	public override Type GameModeType
	{
		get
		{
			return typeof(BossMode);
		}
	}

	public override LevelObjectives.GameMode ObjectivesType
	{
		get
		{
			return LevelObjectives.GameMode.BossMode;
		}
	}
	public override string IconName
	{
		get
		{
			return "Boss";
		}
	}
	public override bool IsSkillsAllowed
	{
		get
		{
			return false;
		}
	}
	public override bool IsCombosAllowed
	{
		get
		{
			return false;
		}
	}
	public override bool IsSlideAllowed
	{
		get
		{
			return true;
		}
	}
}
