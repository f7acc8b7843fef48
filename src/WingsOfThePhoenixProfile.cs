using UnityEngine;

/// <summary>
/// Buff settings, despite the class name, whose CreateBuff attaches a WingsOfThePhoenixBuff. It
/// holds animation delay, skill, ignition and burning timers.
/// </summary>
public class WingsOfThePhoenixProfile : BuffProfile
{
    public float AnimationDelay = 1.0f;
    public float SkillTimer = 4.0f;
    public float IgnitionTimer = 0.5f;
    public float BurningTimer = 0.5f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<WingsOfThePhoenixBuff>(gameObject, buffStarter, instantStart);
    }
}
