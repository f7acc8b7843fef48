using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a FrostRayBuff. It holds skill and frost timers and a
/// hit pose, defaulting to pose01_hit_middle_01.
/// </summary>
public class FrostRayBuffProfile : BuffProfile
{
    public float SkillTimer;
    public float FrostTimer;
    public Unit.HitType HitPose = Unit.HitType.pose01_hit_middle_01;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<FrostRayBuff>(gameObject, buffStarter, instantStart);
    }
}
