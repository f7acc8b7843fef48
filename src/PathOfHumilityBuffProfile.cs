using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a PathOfHumilityBuff. It holds health added per missing
/// item or for no items, and score added per missing skill.
/// </summary>
public class PathOfHumilityBuffProfile : BuffProfile
{
    public int HealthAddPerMissingItem = 1;
    public int HealthAddForNoItems = 2;
    public int ScoreAddForMissingSkill = 10;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<PathOfHumilityBuff>(gameObject, buffStarter, instantStart);
    }
}
