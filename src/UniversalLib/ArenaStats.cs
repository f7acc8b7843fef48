namespace UniversalLib
{
    /// <summary>
    /// Arena statistics. The arena writes the second name of each pair and the results dialog
    /// reads the first, so each pair is one value.
    /// </summary>
    public enum ArenaStats
    {
        CombosUsed = 0,
        PropsDestroyed = 1,
        SkillsUsed = 2,

        CriticalKills = 3,
        CriticalHits = CriticalKills,

        Kills = 4,
        EnemiesKilled = Kills,

        Multipliers = 5,
        MaxScoreMultiplier = Multipliers,

        SubBossKills = 6,
        SubBossesKilled = SubBossKills,

        Time = 7,
        SurvivalTime = Time,

        WeaponKills = 8,
        WeaponKilled = WeaponKills
    }
}
