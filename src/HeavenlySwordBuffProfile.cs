/*
 * Buff settings whose CreateBuff attaches a HeavenlySwordBuff. It holds a timer, distances, a top
 * effect and its height, and per-weapon bottom effects.
 */
using System;
using UnityEngine;

public class HeavenlySwordBuffProfile : BuffProfile
{
    public float HeavenlySwordTimer = 2.0f;
    public float Distance;
    public float AdditonalWeaponDistance;
    public GameObject TopEffectPrefab;
    public float TopEffectYPos = 2.0f;
    public WeaponPair[] WeaponTypes;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<HeavenlySwordBuff>(gameObject, buffStarter, instantStart);
    }

    /// <summary>
    /// Pairs one weapon profile with its bottom effect prefab, while TopEffectPrefab is shared by
    /// all pairs.
    /// </summary>
    [Serializable]
    public class WeaponPair
    {
        public GameObject BottomEffectPrefab;
        public WeaponProfile WeaponType;
    }
}
