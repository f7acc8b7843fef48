/*
 * Configures visual effects. PointMap gives the name used for each attachment point type. Each
 * reaction ties an effect event and a point to a list of effect prefabs, along with flags and
 * timers for how those effects are placed and removed. A frame-rate value is also kept for
 * limiting particle counts.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

public class FxEventMapProfile : ScriptableObject
{
    public float ParticleCountOptimizationMaxFps = 20f;
    /// <summary>
    /// Stored as a list of pairs rather than a dictionary, so Unity can serialize it and it can be
    /// edited on the asset.
    /// </summary>
    public List<PointNamePair> PointMap = new List<PointNamePair>();

    public List<FxReaction> Reactions = new List<FxReaction>();
    
    [Serializable]
    public class PointNamePair
    {
        public string PointName;
        public FxPoint PointType;
    }

    /// <summary>
    /// One entry per named reaction. Effects lists the prefabs for that event and point, and the
    /// flags and timers are stored alongside them.
    /// </summary>
    [Serializable]
    public class FxReaction
    {
        public string Name;
        public FxEvent EventType;
        public FxPoint PointType;
        public FxExcalateComponent.ExcalationType ExcalationType;

        public bool InheritPosition;
        public bool InheritRotation;
        public bool KeepPrefabRotation;
        public bool OnlyMirrorRotation;
        public bool Important;
        public bool Unlimited;

        public List<GameObject> Effects = new List<GameObject>();
        public float InheritionDuration;
        public float SoftRemoveTimer;
    }

    /// <summary>
    /// These values have no explicit numbers, so Unity stores each one by its position. Inserting
    /// or reordering members would change which event existing assets refer to. New events belong
    /// at the end.
    /// </summary>
    public enum FxEvent
    {
        HurtBottom,
        HurtMiddle,
        HurtTop,
        Smoke,
        HitBottom,
        HitMiddle,
        HitTop,
        WeaponHit,
        Pheonix,
        FlamingPhoenix,
        Smoking,
        WinterChill,
        RangedThrow,
        FlamingFlame,
        FlameHit,
        RangedHit,
        None,
        CommonHit,
        CommonFlameHit,
        Block,
        FrostRay,
        Killed,
        MountBackgroundSnow,
        FlamingStrikeTrailLeft,
        FlamingStrikeTrailRight,
        LesserDeflection,
        LethalBlowHit,
        Frozen,
        CorpseThrow,
        CorpseExplosion,
        WeaponReflect,
        WinterChillCurse,
        ThunderstormRain,
        ThunderstormLightning,
        LethalBlowExplosion,
        LesserDeflectionBadHit,
        LesserDeflectionDefendedHit,
        LethalBlowCharacter,
        EnemyFallDust,
        WingsOfThePhoenixCharacterFlame,
        FrostRayCharacter,
        CorpseThrowHit,
        TornadoCharacter,
        MotionBlur,
        EarthQuakeCharacter,
        KiStrikesCharacter,
        CorpseThrowCharacter,
        KatanaSpecialIdle,
        NaginataSpecialIdle,
        TetsuboSpecialIdle,
        BloodPool,
        FastSmoke,
        EnemyDisappear,
        SliceHitCritical,
        Resurrection,
        InternalReserves,
        TreeOfLifeHeal,
        TreeOfLifeMaxHealthAdd,
        HiddenPerfection,
        PathOfCrushingStream,
        RageBlast,
        HellfireGround,
        ChameleonSwitch
    }

    /// <summary>
    /// Also numbered by position, so new points must go at the end to keep stored assets stable.
    /// </summary>
    public enum FxPoint
    {
        UnitBottom,
        UnitMiddle,
        UnitTop,
        UnitSmoke,
        Weapon,
        PheonixWing,
        PheonixHead,
        Flame,
        WinterChill,
        FlamingFist,
        FlamingWeapon,
        Ass,
        Pivot,
        WeaponGeometry,
        Chest,
        BowString,
        BowRoot,
        RightHandFingers,
        Katana,
        Naginata,
        UnarmedGeometryTrail,
    }
}
