/*
 * Buff settings whose CreateBuff attaches a CorpseThrowBuff through the base helper; holds a
 * projectile profile and an explosion prefab.
 */
using UnityEngine;

public class CorpseThrowBuffProfile : BuffProfile
{
    public ProjectileProfile ProjectileProfile;
    public GameObject EnemyExplosionPrefab;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<CorpseThrowBuff>(gameObject, buffStarter, instantStart);
    }
}
