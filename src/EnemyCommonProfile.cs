/*
 * Settings shared by all enemies: animation, trail and weapon-icon references, and shooter
 * prefabs. It also holds movement, slide, flip and disappear timing, projectile throw distances
 * and spacing, lock times, and boss collider sizing.
 */
using UnityEngine;

public class EnemyCommonProfile : ScriptableObject
{
    /// <summary>
    /// Defaults to 0, unlike DistanceBetweenProjectiles below, which defaults to 0.2.
    /// </summary>
    public float OldShooterDistanceBetweenProjectiles;
    public AnimationMapProfile AnimationMap;
    public TrailProfile TrailMap;
    public GameObject WeaponIconPrefab;
    public GameObject ShooterPrefab;
    public WeaponAnimationExchangeProfile UnarmedExchanger;
    public float ColliderRadius = 0.2f;
    public float HitRange = 0.7f;
    public float WalkVelocity = 1.5f;
    public float PostActionWaitDuration = 0.1f;
    public float HurtSlideDuration = 0.1f;
    public float HurtSlideDistance = 0.3f;
    public float BossFightSlideBackVelocity = 1f;
    /// <summary>
    /// Throw distance defaults span 2.5 to 3.5.
    /// </summary>
    public float MinThrowProjectileDistance = 2.5f;
    public float MaxThrowProjectileDistance = 3.5f;
    public float DisappearDuration = 0.5f;
    public float FlipDuration = 0.2f;
    public float FlipDistance = 0.6f;
    public float FlipBlendDuration = 0.1f;
    public float DestructibleObjPosZ = 3.25f;
    public float InstantHitLockDuration = 0.5f;
    public float DeathRemoveTimer = 1.5f;
    public float DistanceBetweenProjectiles = 0.2f;
    public float ShooterJumpTime = 0.5f;
    public float ThrowProjectilePivotShift = 0.2f;
    public float MaxLockTime = 1.5f;
    public float BossColliderRadiusAdd = 0.25f;
    public float WalkAcceleration = 10.0f;
}
