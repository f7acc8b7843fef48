/*
 * Critical-death configuration asset. It holds chance values for bosses, subbosses, last and
 * random enemies, warp factors, and the time-warp, character time and field-of-view curves. It
 * also keeps a list of named critical deaths, each tied to an enemy type, character animations and
 * per-weapon exchanged hits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CriticalDeathMapProfile : ScriptableObject
{
    [Serializable]
    public class ExchangedAnimation
    {
        public WeaponProfile Weapon;
        /// <summary>
        /// Defaults to an empty array rather than null.
        /// </summary>
        public Unit.CriticalHitType[] Hits = new Unit.CriticalHitType[0];
    }

    [Serializable]
    public class CriticalDeath
    {
        public string Name;
        /// <summary>
        /// Disabled entries stay in the list with this flag off instead of being removed.
        /// </summary>
        public bool Enabled = true;
        public Unit.UnitType EnemyType;
        public List<Unit.HitType> CharacterAnimations = new List<Unit.HitType>();
        public ExchangedAnimation[] ExchangedAnimations = new ExchangedAnimation[0];
        public GameObject DeathEffectPrefab;
        public bool StopOnTouch = true;
        public float HitDistance = 0.5f;
    }

    public float BossCritChance = 1.0f;
    public float SubbossCritChance = 0.5f;
    public float LastEnemyCritChance = 0.5f;
    public float RandomCritChance = 0.1f;
    public float RandomIntermediateAnimChance = 0.2f;
    public float CharacterWarpFactor = 0.3f;
    public float EnemiesWarpFactor = 0.3f;
    public float ParticlesWarpFactor = 0.3f;
    public float SimpleDeathChance = 0.5f;
    /// <summary>
    /// This curve and ExchangedCharacterTimeFactorCurve default to 1 at key time 0, 0.3 from 0.3 to
    /// 0.8, and 1 again at 1.2.
    /// </summary>
    public AnimationCurve TimeWarpCurve = new AnimationCurve(
        new Keyframe(0, 1.0f),
        new Keyframe(0.3f, 0.3f),
        new Keyframe(0.8f, 0.3f),
        new Keyframe(1.2f, 1.0f));
    public AnimationCurve ExchangedCharacterTimeFactorCurve = new AnimationCurve(
        new Keyframe(0, 1.0f),
        new Keyframe(0.3f, 0.3f),
        new Keyframe(0.8f, 0.3f),
        new Keyframe(1.2f, 1.0f));
    /// <summary>
    /// Same key times as the curves above, but it dips only to 0.7.
    /// </summary>
    public AnimationCurve CameraFovCurve = new AnimationCurve(
        new Keyframe(0, 1.0f),
        new Keyframe(0.3f, 0.7f),
        new Keyframe(0.8f, 0.7f),
        new Keyframe(1.2f, 1.0f));

    public List<CriticalDeath> CriticalDeaths = new List<CriticalDeath>();
}
