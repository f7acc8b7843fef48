/*
 * Stores the timed mode's TimeLimit, HurtFine and RunVelocity, which are all zero until set on the
 * asset. It binds to TimedMode and the TimedMode objectives category with the icon name Timed.
 * Skills and combos are disabled, and sliding is allowed.
 */
using System;

using UnityEngine;

public class TimedModeProfile : GameModeProfileBase
{
    public float TimeLimit;
    public float HurtFine;
    public float RunVelocity;

    public override Type GameModeType
    {
        get
        {
            return typeof(TimedMode);
        }
    }

    public override LevelObjectives.GameMode ObjectivesType
    {
        get
        {
            return LevelObjectives.GameMode.TimedMode;
        }
    }

    public override string IconName
    {
        get
        {
            return "Timed";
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
