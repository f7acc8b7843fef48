using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a RageBlastBuff; holds a range added per lost health.
/// </summary>
public class RageBlastBuffProfile : BuffProfile
{
    public float RangeAddPerLostHealth = 0.1f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<RageBlastBuff>(gameObject, buffStarter, instantStart);
    }
}
