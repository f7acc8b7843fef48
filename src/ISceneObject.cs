/*
 * Common contract for objects on the scene: position and velocity, time scaling through a time
 * factor, a settable skill factor and the resulting delta time, collider size, life state,
 * effects, hit hints and material. IsBetweenOf and DistanceBetweenColliders compare this object
 * with others; WeaponBase measures both along x only.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISceneObject {
    Vector3 Pos { get; set; }
    Vector3 Velocity { get; }
    float TimeFactor { get; }
    float SkillTimeFactor { get; set; }
    float DeltaTime { get; }
    float ColliderRadius { get; }
    FxMap FxEventMap { get; }
    bool IsBeenVisibleOnTheScene { get; }
    bool IsDestroyed { get; }
    bool IsDead { get; }
    EnemyHitHint HitHint { get; }

    void InitProfile(IObjectProfile profile);
    bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2);
    float DistanceBetweenColliders(ISceneObject sceneObject);
    void SetPause(bool pause);
    void SetEnemyHitHints(EnemyHitHint enemyHitHint);
    void DestroyEnemyHitHints();
    List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowFxExchange = true);
    void DieInstantly(ISceneObject killer, Scoring.HitType? hitType);
    void SetMaterial(UnitMaterialUtility.MaterialType materialType);
}
