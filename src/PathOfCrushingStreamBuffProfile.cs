using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a PathOfCrushingStreamBuff. It holds stun time bounds of
/// 0.5 to 1.0, a per-hit subboss slow and a minimum subboss speed.
/// </summary>
public class PathOfCrushingStreamBuffProfile : BuffProfile
{
    public float MinStunTime = 0.5f;
    public float MaxStunTime = 1.0f;
    public float SubbossSlowPerHit = 0.2f;
    public float MinSubbossSpeed = 0.5f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<PathOfCrushingStreamBuff>(gameObject, buffStarter, instantStart);
    }
}
