/*
 * Binds the mob mode to MobMode and its objectives category. It allows skills, combos and sliding,
 * and returns an empty icon name.
 */
using System;

public class MobModeProfile : GameModeProfileBase
{
	public override Type GameModeType
	{
		get
		{
			return typeof(MobMode);
		}
	}

	public override LevelObjectives.GameMode ObjectivesType
	{
		get
		{
			return LevelObjectives.GameMode.MobMode;
		}
	}
	public override string IconName
	{
		get
		{
			return string.Empty;
		}
	}
	public override bool IsSkillsAllowed
	{
		get
		{
			return true;
		}
	}
	public override bool IsCombosAllowed
	{
		get
		{
			return true;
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
