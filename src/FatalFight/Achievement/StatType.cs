namespace FatalFight.Achievement
{
    /// <summary>
    /// Store statistics kept by the AchievementController and the handlers; the member name is
    /// the stat's API name, so members must not be renamed.
    /// </summary>
    public enum StatType
    {
        Kill,
        SkillOpen,
        TutorialComplete,
        Miss,
        Death,
        RestartLevel,
        UseSkillStart,
        UseSkillEnd,
        InstantKill,
        InteractiveObjectDestroyed,
        OnItemEffectOn,
        NetworkStateChanged,
        Crit,
        BlindFury,
        CharacterKilled,
        CompleteThunderStormWithMiss,
    }
}
