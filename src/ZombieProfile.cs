using UnityEngine;

/// <summary>
/// Buff settings, despite the class name, whose CreateBuff attaches a ZombieBuff; holds one skill
/// timer.
/// </summary>
public class ZombieProfile : BuffProfile
{
    public float SkillTimer = 4.0f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<ZombieBuff>(gameObject, buffStarter, instantStart);
    }
}
