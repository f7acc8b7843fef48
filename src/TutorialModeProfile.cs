/*
 * Binds the tutorial mode to TutorialMode and the Tutorial objectives category, with the icon name
 * Tutorial. It adds no settings of its own and allows skills, combos and sliding.
 */
using System;

using UnityEngine;

public class TutorialModeProfile : GameModeProfileBase
{
    public override Type GameModeType
    {
        get
        {
            return typeof(TutorialMode);
        }
    }

    public override string IconName
    {
        get
        {
            return "Tutorial";
        }
    }

    public override LevelObjectives.GameMode ObjectivesType
    {
        get
        {
            return LevelObjectives.GameMode.Tutorial;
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
