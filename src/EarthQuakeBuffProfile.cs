/*
 * Buff settings whose CreateBuff attaches an EarthQuakeBuff. It holds kill, effect and overall
 * timers, a killing-wave speed and an effect prefab.
 */
using UnityEngine;

public class EarthQuakeBuffProfile : BuffProfile
{
    public float KillTimer = 1.0f;
    public float EffectTimer = 0.8f;
    public float Timer = 1.5f;
    public float KillingWaveSpeed = 2.0f;
    public GameObject EffectPrefab;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<EarthQuakeBuff>(gameObject, buffStarter, instantStart);
    }
}
