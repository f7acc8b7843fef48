/*
 * Configures the defender mode with character and enemy weapon profiles and an animation exchange
 * map. It binds to DefenderMode with skills, combos and sliding all disabled.
 */
using System;

using UnityEngine;

public class DefenderModeProfile : GameModeProfileBase
{
	public WeaponProfile CharacterWeaponType;
	public WeaponProfile EnemyWeaponType;
	public WeaponAnimationExchangeProfile WeaponAnimationExchangeMap;

	public override Type GameModeType
	{
		get
		{
			return typeof(DefenderMode);
		}
	}

	/// <summary>
	/// The mode is offered only when an enemy weapon is set and that weapon shoots projectiles. A
	/// missing weapon makes the mode unavailable rather than throwing.
	/// </summary>
	public override bool IsAvaliable
	{
		get
		{
			return EnemyWeaponType != null && EnemyWeaponType.IsShotsProjectiles;
		}
	}

	public override string IconName
	{
		get
		{
			return "Defender";
		}
	}

	public override LevelObjectives.GameMode ObjectivesType
	{
		get
		{
			return LevelObjectives.GameMode.DefenderMode;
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
			return false;
		}
	}
}
