/*
 * Buff settings whose CreateBuff attaches a CriticalDeathBuff; holds one critical death entry and
 * an Enemy reference.
 */
using UnityEngine;

public class CriticalDeathBuffProfile : BuffProfile
{
    public CriticalDeathMapProfile.CriticalDeath CriticalDeath;
    public Enemy Enemy;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<CriticalDeathBuff>(gameObject, buffStarter, instantStart);
    }
}
