/*
 * Buff settings whose CreateBuff attaches an InternalReservesBuff; holds a health amount and an
 * effect timer.
 */
using UnityEngine;

public class InternalReservesBuffProfile : BuffProfile
{
    public int Health;
    public float EffectTimer = 2.0f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<InternalReservesBuff>(gameObject, buffStarter, instantStart);
    }
}
