using UniversalLib;

namespace QuestAndEvents
{
    /// <summary>
    /// Boosters a quest reward can give. The values are ConsumableType's, so a Boosters value
    /// converts to the matching consumable.
    /// </summary>
    public enum Boosters
    {
        SlowTime = (int)ConsumableType.SlowTime,
        CriticalShots = (int)ConsumableType.CriticalShots,
        GoldMultiplier = (int)ConsumableType.GoldMultiplier,
        StartUpHealth = (int)ConsumableType.StartUpHealth,
        DamageBlock = (int)ConsumableType.DamageBlock,
        Resurrection = (int)ConsumableType.Resurrection,
        ScoreMultiplier = (int)ConsumableType.ScoreMultiplier,
    }
}
