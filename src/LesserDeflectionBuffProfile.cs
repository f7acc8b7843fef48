/*
 * Buff settings whose CreateBuff attaches a LesserDeflectionBuff. It holds a reflected-hit count,
 * a material change timer, flags for boss-only or all sources, and a list of enemy profiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class LesserDeflectionBuffProfile : BuffProfile
{
    public int ReflectedHitCount;
    public float EnemyMaterialChangeTimer = 0.7f;
    public bool ReflectHitOnlyFromBoss;
    public bool ReflectFromAll;
    public List<EnemyProfile> EnemyProfiles = new List<EnemyProfile>();

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<LesserDeflectionBuff>(gameObject, buffStarter, instantStart);
    }
}
