/*
 * Configures the thunderstorm mode with a material profile and a list of timers. Each timer gives
 * min and max ranges for waits, thunder durations, flash counts, pauses and brightness. The mode
 * binds to ThunderstormMode, allows skills, combos and sliding, and uses the icon name ThunderMod.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ThunderstormModeProfile : GameModeProfileBase
{
    public MaterialProfile MaterialParam;
    public List<ThunderTimer> TunderTimers = new List<ThunderTimer>();

    public override Type GameModeType
    {
        get
        {
            return typeof(ThunderstormMode);
        }
    }

    public override LevelObjectives.GameMode ObjectivesType
    {
        get
        {
            return LevelObjectives.GameMode.ThunderstormMode;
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

    public override string IconName
    {
        get
        {
            return "ThunderMod";
        }
    }

    /// <summary>
    /// Serializable, so timers can be edited in the asset's list. Values form Min and Max pairs,
    /// with flash counts as integers and the rest as floats.
    /// </summary>
    [Serializable]
    public class ThunderTimer
    {       
        public float MinWaitDuration = 3f;
        public float MaxWaitDuration = 5f;
        public float MinThunderDuration = 0.1f;
        public float MaxThunderDuration = 0.3f;
        public int MinNumberFlash = 1;
        public int MaxNumberFlash = 3;
        public float MinPauseFlash = 0.15f;
        public float MaxPauseFlash = 0.35f;
        public float MinFlashBrightness = 0.5f;
        public float MaxFlashBrightness = 1f;

        /// <summary>
        /// Copies all ten values into a separate instance, so changing the copy leaves the source
        /// timer as it was. A null source keeps the field defaults.
        /// </summary>
        public ThunderTimer(ThunderTimer thunderTimer)
        {
            if (thunderTimer == null)
            {
                return;
            }

            MinWaitDuration = thunderTimer.MinWaitDuration;
            MaxWaitDuration = thunderTimer.MaxWaitDuration;
            MinThunderDuration = thunderTimer.MinThunderDuration;
            MaxThunderDuration = thunderTimer.MaxThunderDuration;
            MinNumberFlash = thunderTimer.MinNumberFlash;
            MaxNumberFlash = thunderTimer.MaxNumberFlash;
            MinPauseFlash = thunderTimer.MinPauseFlash;
            MaxPauseFlash = thunderTimer.MaxPauseFlash;
            MinFlashBrightness = thunderTimer.MinFlashBrightness;
            MaxFlashBrightness = thunderTimer.MaxFlashBrightness;
        }

        /// <summary>
        /// Declaring the copy constructor removes the implicit one, so this keeps new
        /// ThunderTimer() available with the defaults above.
        /// </summary>
        public ThunderTimer()
        {
        }
    }
}
