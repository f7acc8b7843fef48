using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a KiStrikesBuff; holds a duration and a range factor.
/// </summary>
public class KiStrikesBuffProfile : BuffProfile
{
    public float Duration;
    public float RangeFactor = 1.0f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<KiStrikesBuff>(gameObject, buffStarter, instantStart);
    }
}
