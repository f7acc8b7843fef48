/*
 * Holds a weapon profile, a blood colour and speed settings, with both speed factors defaulting to
 * 1 and IncreaseSpeedTime to 100. It binds to WeaponMode with skills and combos off and sliding
 * allowed.
 */
using System;

using UnityEngine;

public class WeaponModeProfile : GameModeProfileBase
{
	public WeaponProfile WeaponType;
	public Color BloodColor = Color.black;

	public float StartSpeedFactor = 1;
	public float EndSpeedFactor = 1;
	public float IncreaseSpeedTime = 100;

	public override Type GameModeType
	{
		get
		{
			return typeof(WeaponMode);
		}
	}

	public override LevelObjectives.GameMode ObjectivesType
	{
		get
		{
			return LevelObjectives.GameMode.WeaponMode;
		}
	}

	public override string IconName
	{
		get
		{
			return "Weapon";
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
