/*
 * Serializable asset for the player character. It holds the prefab, animation, trail, effect and
 * unarmed-exchange references, plus tuning defaults for hit range, slides, input lockouts, flips
 * and special idles.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterProfile : ScriptableObject, IObjectProfile
{
    /// <summary>
    /// Object references here default to null until assigned in the asset.
    /// </summary>
    public GameObject Prefab;
    public AnimationMapProfile AnimationMap;
    public TrailProfile TrailMap;
    public FxExcalateProfile FxExcalateConfig;
    public WeaponAnimationExchangeProfile UnarmedExchanger;

    public AnimationCurve WinFovCurve;

    /// <summary>
    /// Plain float defaults; nothing in this class checks their sign or range.
    /// </summary>
    public float ColliderRadius = 0.2f;
    public float HitRange = 1.5f;
    public float PostActionWaitDuration = 1.0f;
    public float AttackSlideDuration = 0.2f;
    public float HurtSlideDuration = 0.1f;
    public float HurtSlideDistance = 0.3f;
    public float IgnoreInputOnHurtDuration = 0.2f;
    public float IgnoreInputOnMiss = 0.2f;
    public float BossFightField = 4.0f;
    public float HurtStateDuration = 0.5f;
    public float HitTimeoutDuration = 0.5f;
    public float MissSlideDuration = 0.1f;
    public float MissSlideDistance = 0.1f;
    public float FlipDuration = 0.2f;
    public float FlawlessTime = 0.3f;
    public float MinReactionDistance = 3.0f;
    public float HitRangeDicreaseVelocity = 0.5f;
    public float WeaponSlideDistance = 0.2f;
    public float FarEnemyDistanceForShortMiss = 3.0f;
    public float ShortMissSlideDistance = 0.2f;
    public float HitDistance = 0.5f;
    /// <summary>
    /// Special idle timing group: 1.0 duration, 0.5 minimum interval, 1.0 minimum free time by
    /// default.
    /// </summary>
    public float SpecialIdleDuration = 1.0f;
    public float MinSpecialIdleInterval = 0.5f;
    public float MinSpecialIdleFreeTime = 1.0f;
}
