/*
 * Defines the shared contract for buff components and combines their flags across all buffs. Each
 * buff overrides the virtual flags to change the rules for input, camera, enemies and weapons. The
 * static properties fold those flags over two static lists, mostly the executed one. This class
 * only reads the two lists and never adds or removes entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class AbstractBuff : MonoBehaviour
{
    /// <summary>
    /// Buffs that are currently running. Most of the static aggregates below read only this list,
    /// and being static it is shared by every buff instance.
    /// </summary>
    public static List<AbstractBuff> ExecutedBuffs = new List<AbstractBuff>();
    /// <summary>
    /// Every registered buff, running or not. Of the aggregates here, only CalculateKilledUnitsAll
    /// and AnySequentalBuff read it.
    /// </summary>
    public static List<AbstractBuff> AllBuffs = new List<AbstractBuff>();

    public abstract BuffProfile BaseProfile { get; }

    public virtual bool LockInput { get { return false; } }
    public virtual bool LockCamera { get { return false; } }
    public virtual bool HasSpecialAnimation { get { return false; } }
    public virtual bool LockEnemies { get { return false; } }
    public virtual bool CalculateKilledUnits { get { return true; } }
    public virtual IBuffStarter BuffStarter { get; set; }
    public virtual bool IsCanKillFlippers { get { return false; } }
    public virtual bool KilledEnemiesDropWeapons { get { return true; } }
    public virtual bool EnemiesCanHit { get { return true; } }
    public virtual bool CanBeParallellyExecuted { get { return false; } }
    public virtual bool CanStartBossFight { get { return true; } }
    public virtual bool IsReadyToExecute { get { return true; } }
    public virtual bool LockOrientation { get { return false; } }
    public virtual bool DestroyOnMissOrHurt { get { return false; } }
    public virtual bool IsReadyToTimeWarp { get { return true; } }
    public virtual bool IsReadyToFovChange { get { return true; } }
    public virtual bool IsReadyToFadeBackground { get { return true; } }
    public virtual bool AllowCharacterThrowWeapon { get { return true; } }
    public virtual bool HideRangedWeapon { get { return false; } }

    /// <summary>
    /// Defaults to IsExecuted, so a buff counts as started once it runs unless a subclass reports a
    /// start of its own.
    /// </summary>
    public virtual bool IsStarted { get { return IsExecuted; } }

    public bool IsExecuted { get; protected set; }
    public bool IsTimeWarpStarted { get; protected set; }
    public bool IsCameraFovChanged { get; protected set; }
    public bool InstantStart { get; set; }
    public bool IsBackgroundFaded { get; set; }
    public bool IsStopped { get; protected set; }

    /// <summary>
    /// The Any properties use Exists, so they are false when no buff is executed, and a single
    /// executed buff with the flag set makes them true.
    /// </summary>
    public static bool HasSpecialAnimationAny { get { return ExecutedBuffs.Exists(b => b.HasSpecialAnimation); } }
    public static bool LockInputAny { get { return ExecutedBuffs.Exists(b => b.LockInput); } }
    public static bool LockCameraAny { get { return ExecutedBuffs.Exists(b => b.LockCamera); } }
    public static bool LockEnemiesAny { get { return ExecutedBuffs.Exists(b => b.LockEnemies); } }
    /// <summary>
    /// Unlike the other All properties, this one checks every buff in AllBuffs, not only the
    /// executed ones.
    /// </summary>
    public static bool CalculateKilledUnitsAll { get { return AllBuffs.TrueForAll(b => b.CalculateKilledUnits); } }
    public static bool IsCanKillFlippersAny { get { return ExecutedBuffs.Exists(b => b.IsCanKillFlippers); } }
    /// <summary>
    /// The All properties use TrueForAll, which is true on an empty list, so with nothing executed
    /// the permissive default holds and a single false from any executed buff vetoes it.
    /// </summary>
    public static bool KilledEnemiesDropWeaponsAll { get { return ExecutedBuffs.TrueForAll(b => b.KilledEnemiesDropWeapons); } }
    public static bool EnemiesCanHitAll { get { return ExecutedBuffs.TrueForAll(b => b.EnemiesCanHit); } }
    public static bool CanStartBossFightAll { get { return ExecutedBuffs.TrueForAll(b => b.CanStartBossFight); } }
    public static bool LockOrientationAny { get { return ExecutedBuffs.Exists(b => b.LockOrientation); } }
    public static bool AllowCharacterThrowWeaponAll { get { return ExecutedBuffs.TrueForAll(b => b.AllowCharacterThrowWeapon); } }
    /// <summary>
    /// Returns the first buff that cannot run in parallel, or null if there is none; the list order
    /// decides which buff wins.
    /// </summary>
    public static AbstractBuff AnySequentalBuff { get { return AllBuffs.FirstOrDefault(b => !b.CanBeParallellyExecuted); } }
    /// <summary>
    /// Same lookup as AnySequentalBuff, but only over executed buffs, so it is null while no
    /// sequential buff is running.
    /// </summary>
    public static AbstractBuff ExecutedSequentalBuff { get { return ExecutedBuffs.FirstOrDefault(b => !b.CanBeParallellyExecuted); } }

    public abstract void Execute();
    public abstract bool Init(BuffProfile buffProfile);
    public abstract bool AcceptAnimation(Unit.MainAnimationState animation);
    public abstract void OnWeaponAggregated(Weapon weapon);
    public abstract void OnWeaponDropped(Weapon weapon);
    public abstract void Stop();
    public abstract void CallDestroy();
}
