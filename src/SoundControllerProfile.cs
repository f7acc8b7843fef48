/*
 * Designer tables that pair sound enum values with a name and an FMOD asset, one array per
 * category. Each element class returns its enum as the int GenericType, so code can treat entries
 * from every table alike through GenericSoundElement. Every enum sets None to -1, below the first
 * real sound at 0, and every Type field defaults to None.
 */
using System;
using UnityEngine;

public class SoundControllerProfile : ScriptableObject
{
    /// <summary>
    /// Each table starts as an empty array rather than null.
    /// </summary>
    public AtackSoundsElement[] AtackSoundsMap = new AtackSoundsElement[0];
    public BlockSoundsElement[] BlockSoundsMap = new BlockSoundsElement[0];
    public DamageSoundsElement[] DamageSoundsMap = new DamageSoundsElement[0];
    public MusicSoundsElement[] MusicSoundsMap = new MusicSoundsElement[0];
    public PropsSoundsElement[] PropsSoundsMap = new PropsSoundsElement[0];
    /// <summary>
    /// Entries in the skills table are keyed by BuffSounds.
    /// </summary>
    public SkillsSoundsElement[] SkillsSoundsMap = new SkillsSoundsElement[0];
    public GuiSoundsElement[] GuiSoundsMap = new GuiSoundsElement[0];
    public BackgroundSoundsElement[] BackgroundSoundsMap = new BackgroundSoundsElement[0];

    /// <summary>
    /// The only element class that stores this category is SoundTypeElement, which returns it as
    /// GenericType.
    /// </summary>
    public enum SoundType
    {
        Atack,
        Block,
        Damage,
        Music,
        Props,
        Buffs,
        Gui,
        Background,
    }

    #region Classes

    [Serializable]
    public abstract class GenericSoundElement
    {
        public string Name;
        public FMODAsset SoundAsset;
        /// <summary>
        /// The element's enum Type as an int; it is -1 for None.
        /// </summary>
        public abstract int GenericType { get; }
    }

    [Serializable]
    public class SoundTypeElement : GenericSoundElement
    {
        public SoundType Type;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class AtackSoundsElement : GenericSoundElement
    {
        public AtackSounds Type = AtackSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class BlockSoundsElement : GenericSoundElement
    {
        public BlockSounds Type = BlockSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class DamageSoundsElement : GenericSoundElement
    {
        public DamageSounds Type = DamageSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class MusicSoundsElement : GenericSoundElement
    {
        public MusicSounds Type = MusicSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class PropsSoundsElement : GenericSoundElement
    {
        public PropsSounds Type = PropsSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class SkillsSoundsElement : GenericSoundElement
    {
        public BuffSounds Type = BuffSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class GuiSoundsElement : GenericSoundElement
    {
        public GuiSounds Type = GuiSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    [Serializable]
    public class BackgroundSoundsElement : GenericSoundElement
    {
        public BackgroundSounds Type = BackgroundSounds.None;

        public override int GenericType
        {
            get { return (int)Type; }
        }
    }

    /// <summary>
    /// A value for a named parameter of an FMOD event.
    /// </summary>
    [Serializable]
    public class SoundParam
    {
        public string Name;
        public float Value;
    }

    #endregion

    #region Enums

    /// <summary>
    /// Unity saves enum fields in assets as their integer values. Inserting or reordering members
    /// in any enum here therefore changes what saved tables and ProjectileProfile sound fields
    /// point to, so new members belong at the end.
    /// </summary>
    public enum AtackSounds
    {
        None = -1,
        ArrowFly,
        BowShot,
        Punch,
        Slash,
        Stab,
        Tetsubo,
        ShurikenThrow,
        Miss,
        KunaiExplosion,
        WeaponThrow,
        WeaponFlyFromEnemy,
        WeaponFlyFromHero,
        PunchProjectile,
        SlashProjectile,
        StabProjectile,
        TetsuboProjectile,
    }

    /// <summary>
    /// Used by ProjectileProfile.BeatSoundEvent as well as by BlockSoundsElement.
    /// </summary>
    public enum BlockSounds
    {
        None = -1,
        BladeToBlade,
        BladeToShaft,
        HandToHand,
        ShaftToShaft,
        SmokeCandle,
        HandToBlade,
        HandToShaft,
        TopFlip,
        ShurikenBeat,
        WeaponBeat,
        BottomFlip,
    }

    /// <summary>
    /// Keys of SkillsSoundsElement, covering both activation sounds and the sounds of later effect
    /// stages.
    /// </summary>
    public enum BuffSounds
    {
        None = -1,
        AstralProjection,
        CorpseThrowAction,
        EarthQuakeActivation,
        FlamingStrikeActivation,
        FrostRayBeam,
        HeavenlySword,
        InternalReserves,
        KiStrikesActivation,
        LesserDeflectionActivation,
        LethalBlowActivation,
        RangedMastery,
        TornadoActivation,
        Weakness,
        WeaponMastery,
        WhirlWind,
        WingsOfThePhoenix,
        WinterChill,
        FrostRayFreeze,
        FrostRayBreak,
        LesserDeflectionDeflect,
        LesserDeflectionNonDeflect,
        EarthQuakeAction,
        EarthQuakeIntermediateLoop,
        FlamingStrikeHit,
        LethalBlowHit,
        TornadoAction,
        WingsOfThePhoenixActivation,
        CorpseThrowActivation,
        Zombie,
    }

    /// <summary>
    /// Death and body-fall sounds for DamageSoundsElement.
    /// </summary>
    public enum DamageSounds
    {
        None = -1,
        Death,
        DeathBodyFallHeavy,
        DeathSubboss,
        BodyFall,
    }

    /// <summary>
    /// Interface sounds for GuiSoundsElement.
    /// </summary>
    public enum GuiSounds
    {
        None = -1,
        ButtonClick,
        WindowOpen,
        WindowClose,
        WonLevel,
        LostLevel,
        WinScoreCounter,
        WinStarAppear,
        MedalDecrease,
        LevelStart,
        GateOpen,
        GoldAmuletBreak,
        BuyAmulet,
        OpenNewLevel,
        OpenNewLevelDots,
    }

    /// <summary>
    /// Music tracks for MusicSoundsElement.
    /// </summary>
    public enum MusicSounds
    {
        None = -1,
        Epic,
        Fight,
        Boss,
        Fight2,
    }

    /// <summary>
    /// Prop fall and break sounds for PropsSoundsElement.
    /// </summary>
    public enum PropsSounds
    {
        None = -1,
        NewFall,
        CartBreak,
        GlassBreak,
        SpiritBreak,
        StoneBreak,
        BambooBreak,
        WoodBreak,
    }

    /// <summary>
    /// Ambient mode and lightning sounds for BackgroundSoundsElement.
    /// </summary>
    public enum BackgroundSounds
    {
        None = -1,
        WeaponMode,
        ThunderstormMode,
        ThunderLightning,
    }

    #endregion
}
