using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a ResurrectionBuff.
/// </summary>
public class ResurrectionBuffProfile : BuffProfile
{
    /// <summary>
    /// Another buff profile referenced here, alongside the resurrection animation duration.
    /// </summary>
    public BuffProfile AfterResurrectionBuff;
    public float ResurrectionAnimationDuration = 1.766f;
    
    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<ResurrectionBuff>(gameObject, buffStarter, instantStart);
    }
}
