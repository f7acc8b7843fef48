namespace QuestAndEvents
{
    /// <summary>
    /// What a quest counts. Unity serialises enums by index, so reordering members changes the
    /// type stored in existing Quest assets.
    /// </summary>
    public enum QuestType
    {
        Kill,
        KillType,
        KillSubBoss,
        KillByWeapon,
        KillTypeByWeapon,
        KillByWeaponType,
        KillTypeByWeaponType,
        BlockMissile,
        GetTypeWeapon,
        LostHealth,
        PlayCampaign,
        PlaySurvive,
        UseBooster,
        UseCombo,
        UseCritical,
        UseTypeSkill,
        WinTypeGame,
    }
}
