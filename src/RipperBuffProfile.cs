using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a RipperBuff; holds one projectile profile.
/// </summary>
public class RipperBuffProfile: BuffProfile
{
    public ProjectileProfile Projectile;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<RipperBuff>(gameObject, buffStarter, instantStart);
    }
}
