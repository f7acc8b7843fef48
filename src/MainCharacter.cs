/*
 * Acts as the player-controlled unit in a side-on combat scene: each left or right touch becomes
 * either an interaction with the nearest object on that side or a miss with a penalty. OnTouch
 * checks the locks, turns the character and calls InteractWithEnvironment, which picks a target
 * with GetInteractionObject (or the boss in a boss fight) and either calls its Interact or applies
 * the miss lockout, slide and scoring. Reach is the profile range plus weapon range plus a
 * decaying bonus, widened on each side by the chaining lists. Those lists are filled by
 * OnEnemyFlipped, ScanChainTargets and AddObjectToChain, and pruned by the listener callbacks, by
 * throws and by UpdateChainingRange. Update runs, in a fixed order, the timers, the chaining and
 * reach updates, special idle animations and the queued-buff check. Hurt and Die route damage
 * through timed mode, survival mode, reflection buffs, GUI, camera shake, time warps and quests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuffProfiles;
using Character;
using FatalFight.Achievement;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using JetBrains.Annotations;
using MoreLinq;
using QuestAndEvents;
using Rewired;
using UnityEngine;

/// <summary>
/// Receives killed, destroyed, hurt and started callbacks for interactive objects once Start
/// registers it, and takes touch input through OnTouch.
/// </summary>
public class MainCharacter : Unit, IInteractiveObjectListener, IInputListener
{
    /// <summary>
    /// One queued buff request, held in _readyBuffList until CheckNextBuff or nothing creates it;
    /// InstantStart is passed unchanged to CreateBuff.
    /// </summary>
    private class BuffStarterPair
    {
        public BuffProfile BuffProfile;
        public IBuffStarter BuffStarter;
        public bool InstantStart;
    }

    public CharacterProfile Profile;
    public Enemy CurrentAttackingEnemy;
    /// <summary>
    /// Counts down in UpdateStayInPosTimer; while it is positive, UpdateRotationToEnemies does not
    /// turn the character. A successful interaction sets it to zero.
    /// </summary>
    private float _stayInPosTimer;
    /// <summary>
    /// Starts at 10 and changes only through the MaxHealth setter.
    /// </summary>
    private int _maxHealth = 10;
    /// <summary>
    /// Extra reach added on top of the profile and weapon ranges. UpdateHitRange reduces it to zero
    /// over time unless a KiStrikesBuff is executing.
    /// </summary>
    public float AdditionalHitRange;
    /// <summary>
    /// Objects on each side that stretch the character's reach. UpdateChainingRange turns the
    /// farthest live one on each side into LeftChainingRange or RightChainingRange.
    /// </summary>
    public readonly List<IInteractiveObject> LeftChainingTargets = new List<IInteractiveObject>();
    public readonly List<IInteractiveObject> RightChainingTargets = new List<IInteractiveObject>();
    /// <summary>
    /// Seconds during which touches are ignored (IsMissed is true while it is positive). A miss or
    /// a hurt sets it, and the animation lock is released on the frame it reaches zero.
    /// </summary>
    private float _ignoreInputTimer;
    private Scoring _scoring;
    /// <summary>
    /// Grows by DeltaTime only in unpaused Update frames. LastHitTime is copied from this clock,
    /// not from Unity's time.
    /// </summary>
    private float _internalTimer;
    /// <summary>
    /// FIFO queue of buffs that could not start because a sequential buff was already running.
    /// </summary>
    private readonly List<BuffStarterPair> _readyBuffList = new List<BuffStarterPair>();
    private Unit _currentFlipper;
    /// <summary>
    /// Projectile references stored per flight side by ThrowProjectile; RandomHit clears both while
    /// the opponent is flipping.
    /// </summary>
    private Projectile _leftHitLockProjectile;
    private Projectile _rightHitLockProjectile;
    /// <summary>
    /// Countdown and flag driving the swap between special idle and plain idle in
    /// UpdateSpecialIdle.
    /// </summary>
    private float _specialIdleRefreshTimer;
    public bool _specialIdleSet;
    private List<FxController.ParticleSystemContainer> _specialIdleParticles;
    private Character.ModelCustomizer _modelCustomizer;
    /// <summary>
    /// Set by OnTouch when the player taps away from an opponent that is flipping. OnEnemyFlipped
    /// consumes it to turn both units and interact at once.
    /// </summary>
    private bool _hitCurrentFlipper;
    private bool _isWeaponHidden;

    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check even when
    /// nobody subscribes.
    /// </summary>
    public event Action<Enemy> PreHitEnemyEvent = (Enemy e) => { };
    public event Action MissEvent = () => { };
    public event Action HurtEvent = () => { };

    public event Action OnSetAnimation = () => { };

    public event Action<Side> OnTouchEvent = (Side s) => { };

    public float WeaponHitRange
    {
        // An unarmed character adds no weapon reach.
        get { return CurrentWeapon == null ? 0 : CurrentWeapon.HitRange; }
    }

    public bool HasWeapon
    {
        get { return CurrentWeapon != null; }
    }

    public bool IsMissed
    {
        // True while the miss or hurt lockout is running; OnTouch stops at this check.
        get { return _ignoreInputTimer > 0; }
    }

    public bool IsGuiMissed { get; private set; }

    public float HitRangeWithoutChaining
    {
        // Direct reach, for example 1.5 profile + 0.5 weapon + 0.2 bonus = 2.2. Unlike
        // IsInHitRangeWithoutChainingAndThrowing, it includes the range of projectile weapons.
        get { return HitRange + WeaponHitRange + AdditionalHitRange; }
    }

    public float FullRightHitRange
    {
        // The larger of direct reach and the right chain's range. With a direct reach of 2.2 and a
        // chain range of 5.01 the result is 5.01; with an empty chain (range 0) it stays 2.2.
        get { return Math.Max(HitRangeWithoutChaining, RightChainingRange); }
    }

    public float FullLeftHitRange
    {
        get { return Math.Max(HitRangeWithoutChaining, LeftChainingRange); }
    }

    public float LeftChainingRange { get; private set; }
    public float RightChainingRange { get; private set; }
    public Side DamageDeallerOrientation { get; private set; }
    public Side LastHitOrientation { get; private set; }

    public override int MaxHealth
    {
        get { return _maxHealth; }
        // Rebuilding the GUI health bar needs CombatSceneGuiMap.Instance to exist whenever
        // MaxHealth is assigned.
        set
        {
            _maxHealth = value;
            CombatSceneGuiMap.Instance.InitHealthBar();
        }
    }

    public override bool IsBeenVisibleOnTheScene
    {
        get { return true; }
    }

    public override float TimeFactor
    {
        // Drops to zero while the game is paused, which freezes anything scaled by this unit's
        // time factor.
        get { return Global.Instance.GamePause ? 0f : TimeWarpContoller.Instance.CharacterTimeWarpFactor; }
    }

    public override float WalkVelocity
    {
        get { return 0f; }
    }

    public override float PostActionWaitDuration
    {
        get { return Profile.PostActionWaitDuration; }
    }

    public override float HurtStateDuration
    {
        get { return Profile.HurtStateDuration; }
    }

    public override float AttackSlideDuration
    {
        get { return Profile.AttackSlideDuration; }
    }

    public override float HurtSlideDuration
    {
        get { return Profile.HurtSlideDuration; }
    }

    public override float HurtSlideDistance
    {
        get { return Profile.HurtSlideDistance; }
    }

    public Unit LastDamageDealler { get; private set; }

    public override float FlipDistance
    {
        // Horizontal gap to the flip opponent's centre, or 0 when there is none.
        get { return FlipOpponent == null ? 0 : Mathf.Abs(FlipOpponent.Pos.x - Pos.x); }
    }

    public override AnimationMapProfile AnimationMap
    {
        get { return Profile.AnimationMap; }
    }

    public bool IsHurting
    {
        // Covers the Hurt state and the PostAction state that follows directly after a Hurt.
        get { return CurrentState == UnitState.Hurt || (PrevState == UnitState.Hurt && CurrentState == UnitState.PostAction); }
    }

    public override UnitType Type
    {
        get { return UnitType.Character; }
    }

    public override float TimeToFlip
    {
        get { return Profile.FlipDuration; }
    }

    public float BossFightField
    {
        get { return Profile.BossFightField; }
    }

    public override float HitRange
    {
        get { return Profile.HitRange; }
    }

    public override float ColliderRadius
    {
        get { return Profile.ColliderRadius; }
    }

    public override float MissSlideDuration
    {
        get { return Profile.MissSlideDuration; }
    }

    public override float MissSlideDistance
    {
        get { return Profile.MissSlideDistance; }
    }

    public Scoring CurrentScoring
    {
        // Lazily fetched and cached. Because Scoring comes from GetComponent, the null test uses
        // Unity's overloaded comparison, so a destroyed component is looked up again.
        get { return _scoring != null ? _scoring : _scoring = GetComponent<Scoring>(); }
    }

    public bool HasBeenHurted { get; private set; }

    public bool IsSomebodyInChain
    {
        get { return LeftChainingTargets.Count != 0 || RightChainingTargets.Count != 0; }
    }

    public float LastHitTime { get; private set; }

    public override UnitState CurrentState
    {
        get { return base.CurrentState; }
        // Entering Death empties both chains, so a dead character keeps no extended reach;
        // AddObjectToChain also refuses while in Death.
        set
        {
            base.CurrentState = value;
            if (CurrentState == UnitState.Death)
            {
                LeftChainingTargets.Clear();
                RightChainingTargets.Clear();
            }
        }
    }

    public float FlawlessTime { get; private set; }

    public override TrailProfile TrailMap
    {
        get { return Profile.TrailMap; }
    }

    public FxExcalateComponent FxExcalate { get; private set; }

    public int LostHealth { get; private set; }

    [CanBeNull]
    public Unit CurrentFlipper
    {
        get { return _currentFlipper; }
        set { _currentFlipper = value; }
    }

    public bool IsWeaponHidden
    {
        get { return _isWeaponHidden; }
        // Hiding moves a held weapon to the empty back slot, then hides the held weapon; the back
        // weapon is hidden only when its profile has a TransformMapProfile. Showing puts the back
        // weapon into empty hands first. Assigning the current value returns early, so repeated
        // sets do nothing.
        set
        {
            if (_isWeaponHidden == value)
                return;
            _isWeaponHidden = value;
            if (_isWeaponHidden)
            {
                if (BackWeapon == null && CurrentWeapon != null)
                    MoveCurrentWeaponToBack();
                if (CurrentWeapon != null)
                    CurrentWeapon.SetVisible(false);
                if (BackWeapon != null && BackWeapon.Profile.TransformMapProfile != null)
                    BackWeapon.SetVisible(false);
            }
            else
            {
                if (CurrentWeapon == null && BackWeapon != null)
                    MoveBackWeaponToCurrent();
                if (CurrentWeapon != null)
                    CurrentWeapon.SetVisible(true);
                if (BackWeapon != null)
                    BackWeapon.SetVisible(true);
            }
        }
    }

    [CanBeNull]
    public override Weapon CurrentWeapon
    {
        get { return base.CurrentWeapon; }
        // Any change clears special idle particles. When a projectile weapon is removed, the chain
        // on the side of the last hit is cleared. The achievement controller is notified only when
        // a weapon is set.
        protected set
        {
            ResetSpecialIdleParticle();
            if (CurrentWeapon != null && value == null && CurrentWeapon.IsShotsProjectiles)
            {
                switch (LastHitOrientation)
                {
                    case Side.Left:
                        LeftChainingTargets.Clear();
                        break;
                    case Side.Right:
                        RightChainingTargets.Clear();
                        break;
                }
            }
            base.CurrentWeapon = value;
            if (value != null)
            {
                AchievementController.Instance.OnWeaponUp(CurrentWeapon);
            }
        }
    }

    public bool IsAnyInteractiveObjectInLongMissDistance
    {
        // True when any active object in front and in full hit range has a gap to its collider
        // edge of at most FarEnemyDistanceForShortMiss; for example, an object at x 4 with radius
        // 0.5 and the character at 0 gives 3.5. Passing true to IsNearInSide also crosses the flip
        // targets of the enemies it checks.
        get
        {
            return AllInteractiveObjects.Any(iobj =>
            {
                if (!IsNearInSide(iobj, true))
                    return false;
                if (!iobj.IsActive)
                    return false;
                var distance = Mathf.Abs(iobj.Pos.x - Pos.x) - iobj.ColliderRadius;
                return distance <= Profile.FarEnemyDistanceForShortMiss;
            });
        }
    }

    /// <summary>
    /// The shared set of interactive objects owned by Global; the other queries here read it live.
    /// </summary>
    public HashSet<IInteractiveObject> AllInteractiveObjects { get { return Global.Instance.AllInteractiveObjects; } }
    /// <summary>
    /// While a boss is set, only the boss is returned and its IsActive flag is not checked;
    /// otherwise every active object is returned. The result is lazy and is evaluated when
    /// enumerated.
    /// </summary>
    public IEnumerable<IInteractiveObject> AllActiveInteractiveObjects { get { Enemy boss = Global.Instance.CurrentBoss; IEnumerable<IInteractiveObject> activeObjects = boss == null ? AllInteractiveObjects.Where(x => x.IsActive) : new[] { (IInteractiveObject)boss }; return activeObjects; } }
    /// <summary>
    /// With a boss, returns the boss alone if it is in full hit range and nothing otherwise;
    /// without a boss, returns the active objects within full hit range.
    /// </summary>
    public IEnumerable<IInteractiveObject> AllInteractiveObjectsInHitFullRange { get { Enemy boss = Global.Instance.CurrentBoss; if (boss != null && IsInFullHitRange(boss)) return new[] { (IInteractiveObject)boss }; if (boss != null) return Enumerable.Empty<IInteractiveObject>(); IEnumerable<IInteractiveObject> activeObjects = AllActiveInteractiveObjects; IEnumerable<IInteractiveObject> objectsInRange = activeObjects.Where(x => IsInFullHitRange(x)); return objectsInRange; } }

    /// <summary>
    /// Projectiles outrank everything else whatever their distance; within the same kind the
    /// smaller centre-to-centre x distance wins, and ties keep the earlier one. For example, an
    /// enemy at 1 then a projectile at 3 gives the projectile, and a later enemy at 0.5 does not
    /// replace it. Dead or out-of-range objects are skipped; returns null when nothing qualifies.
    /// </summary>
    public IInteractiveObject GetInteractionObject(Side side, bool crossFlipTarget)
    {
        IInteractiveObject nearObject = null;
        foreach (var iobj in AllInteractiveObjects)
        {
            if (iobj.IsDead || !IsNearInSide(iobj, side, crossFlipTarget))
                continue;

            var projectileFly = iobj is Projectile;
            var projectileNear = nearObject is Projectile;
            var isCloser = nearObject == null || (Mathf.Abs(Pos.x - iobj.Pos.x) < Mathf.Abs(Pos.x - nearObject.Pos.x));
            var same = projectileFly == projectileNear;
            var projectileBecomesNear = projectileFly && !projectileNear;
            if ((nearObject == null) || projectileBecomesNear || (same && isCloser))
            {
                nearObject = iobj;
            }
        }
        return nearObject;
    }

    /// <summary>
    /// Priority order: a projectile in front first; otherwise the nearer of weapon and enemy, where
    /// the weapon wins only when strictly closer.
    /// </summary>
    private IInteractiveObject GetInteractionObjectSlow()
    {
        IInteractiveObject iobj = NearInteractiveObjectsInSide<Projectile>();
        if (iobj == null)
        {
            var nearWeapon = NearInteractiveObjectsInSide<Weapon>();
            var nearEnemy = NearInteractiveObjectsInSide<Enemy>();
            if (nearWeapon == null)
            {
                iobj = nearEnemy;
            }
            else if (nearEnemy == null)
            {
                iobj = nearWeapon;
            }
            else
            {
                var item = Mathf.Abs(Pos.x - nearWeapon.Pos.x) < Mathf.Abs(Pos.x - nearEnemy.Pos.x) ? (IInteractiveObject)nearWeapon : nearEnemy;
                iobj = item;
            }
        }
        return iobj;
    }

    /// <summary>
    /// Nearest object of type T in front, measured to its collider edge (|dx| minus radius). The
    /// empty check returns null before MinBy runs.
    /// </summary>
    private T NearInteractiveObjectsInSide<T>() where T : class, IInteractiveObject
    {
        var list = AllInteractiveObjects.Where(x => x is T && !x.IsDead && IsNearInSide(x, true)).ToList();
        if (list.Count == 0)
            return null;

        var nearest = list.MinBy(iobj => Mathf.Abs(iobj.Pos.x - Pos.x) - iobj.ColliderRadius);
        return nearest as T;
    }

    private void ResetFxExcalation()
    {
        if (FxExcalate != null)
            FxExcalate.Reset();
    }

    /// <summary>
    /// Inactive once the timer is at or below zero. For example, 0.05 left and a DeltaTime of 0.1
    /// gives -0.05, and the animation lock is released on that frame.
    /// </summary>
    private void UpdateIgnoreInputOnHurtTimer()
    {
        if (_ignoreInputTimer <= 0f)
            return;
        _ignoreInputTimer -= DeltaTime;
        if (_ignoreInputTimer > 0f)
            return;
        LockAnimationChange = false;
    }

    /// <summary>
    /// A null argument resets the combo sequence. Only units and projectiles advance it, and
    /// subbosses are ignored. The combo action is chosen from the side the object is on relative to
    /// this character.
    /// </summary>
    public void UseComboController(ISceneObject sceneObject)
    {
        if (sceneObject == null)
        {
            ComboController.Instance.ResetComboSequence();
            return;
        }
        Unit charm = sceneObject as Unit;
        Projectile baseMunition = sceneObject as Projectile;
        if (charm == null && baseMunition == null || charm != null && charm.IsSubboss)
            return;
        var side = GetOrientationTo(sceneObject);
        ComboController.Instance.Iterate(side == Side.Left ? ComboProfile.ComboAction.ActionType.LeftHit : ComboProfile.ComboAction.ActionType.RightHit);
    }

    /// <summary>
    /// A subboss argument returns before anything starts. With no sequential buff running, the head
    /// of the queue is created. Then every entry that can run in parallel is created, walking
    /// backwards so RemoveAt does not shift entries not yet visited. For example, queue [A
    /// sequential, B parallel, C sequential] with no sequential buff running starts A and B and
    /// leaves C.
    /// </summary>
    private void CheckNextBuff(ISceneObject sceneObject)
    {
        if (_readyBuffList.Count == 0)
            return;
        var charmUnit = sceneObject as Unit;
        if (charmUnit != null && charmUnit.IsSubboss)
            return;

        if (AbstractBuff.AnySequentalBuff == null)
        {
            var tuple = _readyBuffList[0];
            tuple.BuffProfile.CreateBuff(gameObject, tuple.BuffStarter, tuple.InstantStart);
            _readyBuffList.RemoveAt(0);
        }

        for (var i = _readyBuffList.Count - 1; i >= 0; i--)
        {
            var item = _readyBuffList[i];
            if (!item.BuffProfile.CanBeParallellyExecuted)
                continue;
            item.BuffProfile.CreateBuff(gameObject, item.BuffStarter, item.InstantStart);
            _readyBuffList.RemoveAt(i);
        }
    }

    private void InteractWithEnvironment()
    {
        ResetHurtSlide();
        // With the AllowCharacterThrowWeaponAll flag and a projectile weapon in hand, targeting is
        // skipped and RandomHit is used instead.
        if (AbstractBuff.AllowCharacterThrowWeaponAll && CurrentWeapon != null && CurrentWeapon.IsShotsProjectiles)
        {
            RandomHit();
            return;
        }
        IInteractiveObject nearObject = null;
        // In a boss fight only the boss is a candidate, and only when it is on the faced side;
        // range is not checked here.
        if (Global.Instance.IsBossFight)
        {
            Enemy boss = Global.Instance.CurrentBoss;
            nearObject = GetOrientationTo(boss) == Orientation ? boss : null;
        }
        else
        {
            nearObject = GetInteractionObject(Orientation, true);
        }

        // A null target is a miss. It is stored for the GUI until ResetAnimator clears it.
        IsGuiMissed = nearObject == null;
        if (IsGuiMissed)
        {
            ResetFxExcalation();
            CurrentScoring.OnMiss();
            TweenerStateManager.Instance.OnMiss();
            if (Global.Instance.CurrentBoss != null)
                Global.Instance.CurrentBoss.SubBossContoller.OnMiss();
            var bossMode = GameModeController.Instance.CurrentGameMode as BossMode;
            // The miss lockout is the profile value times the boss mode factor, for example 0.5 ×
            // 1.5 = 0.75 s; outside BossMode the factor is 1.
            _ignoreInputTimer = Profile.IgnoreInputOnMiss * (bossMode == null ? 1 : bossMode.Profile.InoreInputOnMissFactor);
            UseComboController(null);
            if (CurrentState != UnitState.Death)
            {
                // A miss slide is skipped in boss fights. With an object within the long miss
                // distance in front, the default slide distance is used; otherwise the profile's
                // ShortMissSlideDistance.
                if (Global.Instance.CurrentBoss == null)
                    SlideAndAttack(null, true, IsAnyInteractiveObjectInLongMissDistance ? null : (float?)Profile.ShortMissSlideDistance);
            }
            // From here, PreSetAnimation refuses animation changes until the ignore-input timer
            // reaches zero or Hurt, Die or Resurrect clears the lock.
            LockAnimationChange = true;
            MissEvent();
            AchievementController.Instance.OnCharacterMissed();
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.Miss);
        }
        else
        {
            var enemy = nearObject as Enemy;
            if (enemy != null)
            {
                PreHitEnemyEvent(enemy);
            }
            // Only an Interact call that returns true counts as a hit; it then zeroes the stay
            // timer and may start the GUI flawless timer.
            if ((nearObject != null) && nearObject.Interact(this))
            {
                _stayInPosTimer = 0f;
                if (IsObjectInFlawlessZone(nearObject))
                {
                    CombatSceneGuiMap.Instance.SetFlawlessTimer();
                }
            }
        }
    }

    /// <summary>
    /// While the opponent is flipping, both hit-lock projectile references are dropped before the
    /// base random hit.
    /// </summary>
    protected override void RandomHit()
    {
        if (IsOpponentFlipping)
        {
            _leftHitLockProjectile = _rightHitLockProjectile = null;
        }
        base.RandomHit();
    }

    /// <summary>
    /// Registers as a listener before base.Start. FxExcalate is added here, so it is null until
    /// Start has run. The FxPlane is detached, aligned, reparented and given a zero local position,
    /// which leaves it at the character's origin so it follows the character.
    /// </summary>
    protected override void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _modelCustomizer = GetComponent<Character.ModelCustomizer>();
        base.Start();
        if (Global.IsScriptsPrewarmed)
        {
            WarmingController.Instance.IsWarmingPlaying = true;
        }
        FxExcalate = gameObject.AddComponent<FxExcalateComponent>();
        var fxPlane = FindObjectOfType<FxPlane>();
        if (fxPlane != null)
        {
            fxPlane.transform.parent = null;
            fxPlane.transform.position = new Vector3(transform.position.x, fxPlane.transform.position.y, transform.position.z);
            fxPlane.transform.parent = transform;
            fxPlane.transform.localPosition = Vector3.zero;
        }
    }

    private bool IsNearInSide(IInteractiveObject x, bool crossFlipTarget)
    {
        return IsNearInSide(x, Orientation, crossFlipTarget);
    }

    /// <summary>
    /// Objects that are inactive, or units that cannot interact during a flip, are rejected first.
    /// With crossFlipTarget set, an enemy's flip target is crossed before the side and range tests,
    /// even if the object then fails them. The side test accepts dx ≤ 0 for Left and dx ≥ 0 for
    /// Right, so an object at exactly the character's x counts on both sides.
    /// </summary>
    private bool IsNearInSide(IInteractiveObject x, Side side, bool crossFlipTarget)
    {
        if (!x.IsActive)
        {
            return false;
        }
        var unit = x as Unit;
        if (unit != null && !unit.IsCanInteractOnFlip)
        {
            return false;
        }
        if (crossFlipTarget)
        {
            var enemy = x as Enemy;
            if (enemy != null && !enemy.IsFlipTargetCrossed)
                enemy.CrossFlipTarget();
        }

        var dx = x.Pos.x - Pos.x;
        var behind = side == Side.Left ? dx <= 0f : dx >= 0f;
        return behind && IsInFullHitRange(x);
    }

    /// <summary>
    /// Uses the full range of the side the object is on, plus its collider radius. For example, a
    /// right range of 2.2 and a radius of 0.5 give a reach of 2.7, so an enemy 2.6 to the right is
    /// in range.
    /// </summary>
    public bool IsInFullHitRange(IInteractiveObject x)
    {
        if (!x.IsActive)
        {
            return false;
        }
        var orientation = GetOrientationTo(x);
        var fullHitRange = GetFullHitRange(orientation) + x.ColliderRadius;
        var dx = Mathf.Abs(x.Pos.x - Pos.x);
        return dx <= fullHitRange;
    }

    /// <summary>
    /// Reach without chaining, where a weapon adds its range only if it does not shoot projectiles.
    /// </summary>
    public bool IsInHitRangeWithoutChainingAndThrowing(IInteractiveObject x)
    {
        if (!x.IsActive)
        {
            return false;
        }
        var hitRange = HitRange + AdditionalHitRange + x.ColliderRadius;
        if (CurrentWeapon != null && !CurrentWeapon.IsShotsProjectiles)
            hitRange += WeaponHitRange;
        var dx = Mathf.Abs(x.Pos.x - Pos.x);
        return dx <= hitRange;
    }

    /// <summary>
    /// Compares the centre distance with the given range; no collider radius is added.
    /// </summary>
    public bool IsInHitRange(IInteractiveObject x, float hitRange)
    {
        if (!x.IsActive)
        {
            return false;
        }
        var dx = Mathf.Abs(x.Pos.x - Pos.x);
        return dx <= hitRange;
    }

    public float GetFullHitRange(Side side)
    {
        return side == Side.Left ? FullLeftHitRange : FullRightHitRange;
    }

    /// <summary>
    /// base.Update runs even while paused; everything below it is skipped during a pause. Chaining
    /// range is refreshed before the reach bonus decays, and CheckNextBuff(null) runs every frame
    /// so queued buffs start as soon as the sequential one ends. A melee weapon's usage time
    /// advances only while no input lock is active.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (Global.Instance.GamePause)
            return;
        _internalTimer += DeltaTime;
        UpdateState();
        ApplyState();
        UpdateFlawlessTime();
        UpdateStayInPosTimer();
        UpdateRotationToEnemies();
        UpdateIgnoreInputOnHurtTimer();
        UpdateChainingRange();
        UpdateHitRange();
        UpdateSpecialIdle();
        CheckNextBuff(null);
        UpdateCachedPos();
        if (!AbstractBuff.LockInputAny && !TimeWarpContoller.Instance.LockInput && 
            CurrentWeapon != null && !CurrentWeapon.IsShotsProjectiles)
            CurrentWeapon.UpdateUsingTime();
    }

    protected override void UpdateAnimationTimeFactor()
    {
        // When a CriticalDeathBuff instance exists, its time factor drives the animator instead of
        // the character's own factor.
        UnitAnimator.speed = CriticalDeathBuff.Instance == null ? TimeFactor : CriticalDeathBuff.Instance.TimeFactor;
    }

    /// <summary>
    /// The first executed WeaponMasteryBuff covering the held weapon's type scales the profile
    /// value, for example 0.3 × 1.5 = 0.45, before EventController processes it. Without a weapon
    /// or a matching buff the factor is 1.
    /// </summary>
    private void UpdateFlawlessTime()
    {
        var weapon = CurrentWeapon;
        var mastery = weapon == null ? null : AbstractBuff.AllBuffs.OfType<WeaponMasteryBuff>().FirstOrDefault(b => b.WeaponTypes.Contains(weapon.CurrentType));
        var flawlessFactor = mastery == null ? 1 : mastery.FlawlessFactor;
        FlawlessTime = EventController.ProcessFlawlessDuration(Profile.FlawlessTime * flawlessFactor);
    }

    /// <summary>
    /// Runs only in Idle; any other state clears the particles and the timer. When the timer runs
    /// out, a random special idle plays for SpecialIdleDuration if none is set and the nearest live
    /// enemy or projectile (by centre distance) needs more than MinSpecialIdleFreeTime to attack.
    /// Otherwise plain idle returns, and the next check comes after MinSpecialIdleInterval if a
    /// special idle just ended with no threat near, or after 0.1 s. Without a weapon, the special
    /// idle is plain idle with no Fx event.
    /// </summary>
    private void UpdateSpecialIdle()
    {
        if (CurAnimationState != MainAnimationState.Idle)
        {
            ResetSpecialIdleParticle();
            return;
        }
        _specialIdleRefreshTimer -= DeltaTime;
        if (_specialIdleRefreshTimer <= 0f)
        {
            var iobjects = AllInteractiveObjects.Where(iobj => iobj != null && !iobj.IsDead && (iobj is Projectile || iobj is Enemy)).ToList();
            var nearest = iobjects.Count == 0 ? null : iobjects.MinBy(iobj => Mathf.Abs(iobj.Pos.x - Pos.x));
            var timeToFreeFromNearAttack = nearest == null || nearest.RecalcTimeToAttack() > Profile.MinSpecialIdleFreeTime;
            var exchangedState = CurrentWeapon != null ? CurrentWeapon.Exchanger.MainState : (int)MainAnimationState.Idle;
            if (!_specialIdleSet && timeToFreeFromNearAttack)
            {
                _specialIdleRefreshTimer = Profile.SpecialIdleDuration;
                var specialIdle = CurrentWeapon != null ? CurrentWeapon.Exchanger.GetRandomSpecialIdle() : new WeaponAnimationExchangeProfile.SpecialIdle { Type = IdleType.idle, Event = FxEventMapProfile.FxEvent.None};
                UnitAnimator.SetInteger(MainAnimationStateNameHash, exchangedState);
                UnitAnimator.SetInteger(StateTypeNameHash, (int)specialIdle.Type);
                _specialIdleParticles = OnFxEvent(specialIdle.Event, true);
                _specialIdleSet = true;
            }
            else
            {
                UnitAnimator.SetInteger(MainAnimationStateNameHash, exchangedState);
                UnitAnimator.SetInteger(StateTypeNameHash, (int)IdleType.idle);
                _specialIdleRefreshTimer = timeToFreeFromNearAttack && _specialIdleSet ? Profile.MinSpecialIdleInterval : 0.1f;
                _specialIdleSet = false;
            }
        }
    }

    /// <summary>
    /// Zeroing the timer makes the next Idle frame choose again immediately.
    /// </summary>
    private void ResetSpecialIdleParticle()
    {
        if (FxController.Instance != null && _specialIdleParticles != null)
        {
            foreach (var particle in _specialIdleParticles)
            {
                FxController.Instance.RemoveFx(particle, true);
            }
            _specialIdleParticles = null;
        }
        _specialIdleRefreshTimer = 0f;
        _specialIdleSet = false;
    }

    /// <summary>
    /// The bonus falls linearly, for example 1.0 at a velocity of 2 with a DeltaTime of 0.1 gives
    /// 0.8, and it is clamped at 0. It stays put while a KiStrikesBuff is executing.
    /// </summary>
    private void UpdateHitRange()
    {
        if (AdditionalHitRange > 0f)
        {
            if (AbstractBuff.ExecutedBuffs.Exists(b => b is KiStrikesBuff) == false)
            {
                AdditionalHitRange -= Profile.HitRangeDicreaseVelocity * DeltaTime;
                AdditionalHitRange = Mathf.Max(AdditionalHitRange, 0);
            }
        }
    }

    /// <summary>
    /// A second call while already dead does nothing. The animation lock is released before
    /// base.Die. The buffs are stopped from a snapshot array, so the collection can change during
    /// the loop without breaking enumeration; buffs that are already stopped are left alone.
    /// </summary>
    public override void Die(Unit killer, Scoring.HitType? hitType, Projectile projectile = null)
    {
        if (CurrentState == UnitState.Death)
            return;
        LockAnimationChange = false;
        base.Die(killer, hitType, projectile);
        foreach (var buff in AbstractBuff.AllBuffs.ToArray())
        {
            if (buff.IsStopped)
                continue;
            buff.Stop();
            buff.CallDestroy();
        }
        TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CharacterDeath, true, true);
        Global.Instance.OnCharacterKilled();
    }

    /// <summary>
    /// Also releases the animation lock, so the character is not stuck in a miss animation after
    /// coming back.
    /// </summary>
    public void Resurrect(int health)
    {
        Resurrect();
        ResetHealth(health);
        LockAnimationChange = false;
        if (TimedMode.Instance != null)
            TimedMode.Instance.OnCharacterResurrected();
    }

    protected override void ApplyState()
    {
        if(WarmingController.Instance.IsWarmingPlaying)
            return;
        base.ApplyState();
    }

    /// <summary>
    /// Hits from the character itself and hits with non-positive damage are never reflected;
    /// otherwise a LesserDeflectionBuff component on this object decides.
    /// </summary>
    private bool ReflectHit(ISceneObject damageDealer, int damage)
    {
        var unit = damageDealer as Unit;
        if (damageDealer == this || damage <= 0)
            return false;
        var buff = GetComponent<LesserDeflectionBuff>();
        if (buff != null)
            return buff.ReflectHit(damageDealer, damage);
        return false;
    }

    public override bool Hurt(Unit damageDealer, int damage, Scoring.HitType? hitType, Projectile projectile = null)
    {
        // While enemies are locked, the hit has no effect at all: no state change, and the method
        // returns false.
        if (AbstractBuff.LockEnemiesAny) return false;
        // Because && binds tighter than ||, damage becomes zero either when flipping during a boss
        // fight or when EventController refuses the hit; the hurt reaction below still runs.
        if (Global.Instance.CurrentBoss != null && CurrentState == UnitState.Flip || !EventController.AllowHitCharacter(projectile == null ? (IInteractiveObject)damageDealer : (IInteractiveObject)projectile))
        {
            damage = 0;
        }
        LockAnimationChange = false;
        if (damageDealer != null)
        {
            DamageDeallerOrientation = damageDealer.Orientation;
        }
        if (damageDealer == CurrentAttackingEnemy)
        {
            CurrentAttackingEnemy = null;
        }
        var wasHurted = false;
        // Reflection is only tried when a source exists. A reflected hit skips the whole damage
        // block, but the character still enters the Hurt state below.
        if ((damageDealer == null && projectile == null) || !ReflectHit(projectile ?? (ISceneObject)damageDealer, damage))
        {
            ResetFxExcalation();
            // An expired timer makes the hit lethal by setting damage to the current health; while
            // the timer runs, health is restored with ResetHealth after the base call.
            var timedMode = TimedMode.Instance;
            if (timedMode != null)
            {
                timedMode.OnCharacterHurt(damage);
                if (timedMode.IsTimerExpired)
                    damage = Health;
            }
            if (damage != 0 && SurvivalController.Instance != null)
                damage = SurvivalController.Instance.ProcessDamage(damage);
            var oldHealth = Health;
            // Counts as hurt if the base method says so or if health changed.
            wasHurted = base.Hurt(damageDealer, damage, hitType, projectile) || oldHealth != Health;
            if (timedMode != null && !timedMode.IsTimerExpired)
                ResetHealth();
            if (wasHurted)
            {
                LostHealth += damage;
                EventController.ProcessCharacterHurt(damage);
                TimeWarpContoller.Instance.OnCharacterHurt();
                ItemBuffController.Instance.OnHurt();
                // A lethal hit returns at the next check, so the later hurt block never runs for
                // it; this block and the one below handle the lethal case.
                if (Health <= 0)
                {
                    _modelCustomizer.OnCharacterHurt();
                    QuestSystem.IncProgress(QuestType.LostHealth, string.Empty, 1);
                }
            }
            if (Health <= 0)
            {
                CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.CharacterDeath);
                HurtEvent();
                ResetFxExcalation();
                CurrentScoring.OnHurt();
                return wasHurted;
            }
            if (wasHurted)
            {
                CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.CharacterHurt);
            }
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CharacterHurt);
        }
        // Turns toward the projectile while it still exists, otherwise toward the dealer, but
        // never during a boss fight.
        ISceneObject sceneObject = projectile != null && !projectile.IsDestroyed ? (ISceneObject)projectile : damageDealer;
        if (sceneObject != null && !sceneObject.IsDestroyed && !Global.Instance.IsBossFight)
        {
            Side side = GetOrientationTo(sceneObject);
            RotateToSide(side);
        }
        // The input lockout and the Hurt state are applied even for zero or reflected damage.
        _ignoreInputTimer = Profile.IgnoreInputOnHurtDuration;
        CurrentState = UnitState.Hurt;
        if (!wasHurted)
        {
            EventTimer.StartTimer(MainAnimationState.Hurt);
        }
        if (wasHurted)
        {
            LastDamageDealler = damageDealer;
            ItemBuffController.Instance.OnHurt();
            _modelCustomizer.OnCharacterHurt();
            ResetFxExcalation();
            HasBeenHurted = true;
            CurrentScoring.OnHurt();
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.EnemyCounter);
            if (damageDealer != null && !damageDealer.IsDestroyed)
            {
                // For example, the character at x 0 and the dealer at x 3 give -3, which selects
                // LeftHitCross.
                TweenerStateManager.Instance.StartTweeners(Pos.x - damageDealer.Pos.x < 0f ? TweenerStateManager.TweenGroup.LeftHitCross : TweenerStateManager.TweenGroup.RightHitCross);
            }
            CombatSceneGuiMap.Instance.OnCharacterHurt();
            HurtEvent();
            QuestSystem.IncProgress(QuestType.LostHealth, string.Empty, 1);
        }
        return wasHurted;
    }

    private void UpdateStayInPosTimer()
    {
        if (_stayInPosTimer <= 0f)
            return;
        _stayInPosTimer -= DeltaTime;
        if (_stayInPosTimer > 0f)
        {
            _stayInPosTimer -= DeltaTime;
            return;
        }
        // When the timer expires, only Attack or Block falls back to Idle with an animator reset;
        // other states are left unchanged.
        if (CurrentState != UnitState.Attack && CurrentState != UnitState.Block)
            return;
        CurrentState = UnitState.Idle;
        base.ResetAnimator();
    }

    public override void InitProfile(IObjectProfile profile)
    {
        // A profile that is not a CharacterProfile leaves Profile null.
        Profile = profile as CharacterProfile;
        ResetHealth();
    }

    public bool IsObjectInFlawlessZone(ISceneObject sceneObject)
    {
        if (sceneObject == null)
            return false;
        return CurrentScoring.IsObjectInFlawlessZone(sceneObject);
    }

    public void OnEnemyIncome(Unit enemy)
    {
        // Turns toward the new enemy only when nothing else is already in full hit range; the
        // comparison is by reference.
        var other = AllInteractiveObjectsInHitFullRange.Any(x => !(x == enemy));
        if (other) return;

        var side = GetOrientationTo(enemy);
        RotateToSide(side);
    }

    public override void RotateToSide(Side orientation)
    {
        // An orientation-locking buff blocks every turn made through this override, including the
        // ones in Hurt and OnTouch.
        if (AbstractBuff.LockOrientationAny)
        {
            return;
        }
        base.RotateToSide(orientation);
    }

    /// <summary>
    /// Acts only while idle, not stunned and not held by the stay timer. The candidates are all
    /// active interactive objects within MinReactionDistance on each side. If exactly one side has
    /// any, the character turns there. If both sides have one in hit range, it keeps its facing; if
    /// only one side does, it turns to that side. Otherwise it faces the nearer side, and ties go
    /// right. For example, left at 3 and right at 4 with a reach of 2.2 turns left. With no
    /// candidates, 99999 is the distance for each side.
    /// </summary>
    private void UpdateRotationToEnemies()
    {
        if (_stayInPosTimer > 0 || IsStun || CurAnimationState != MainAnimationState.Idle)
        {
            return;
        }

        var enemies = AllActiveInteractiveObjects.ToList();
        if (enemies.Count == 0)
            return;

        var leftEnemies = enemies.Where(x => GetOrientationTo(x) == Side.Left && Mathf.Abs(x.Pos.x - Pos.x) < Profile.MinReactionDistance).ToList();
        var rightEnemies = enemies.Where(x => GetOrientationTo(x) == Side.Right && Mathf.Abs(x.Pos.x - Pos.x) < Profile.MinReactionDistance).ToList();
        var anyLeft = leftEnemies.Count != 0;
        var anyRight = rightEnemies.Count != 0;
        if (anyLeft != anyRight == true)
        {
            RotateToSide(anyLeft ? Side.Left : Side.Right);
            return;
        }

        var leftHitRange = FullLeftHitRange;
        var rightHitRange = FullRightHitRange;
        var leftObjectsInHitRange = leftEnemies.Where(x => Mathf.Abs(x.Pos.x - Pos.x) <= leftHitRange);
        var rightObjectsInHitRange = rightEnemies.Where(x => Mathf.Abs(x.Pos.x - Pos.x) <= rightHitRange);
        var anyInRangeLeft = leftObjectsInHitRange.Any();
        var anyInRangeRight = rightObjectsInHitRange.Any();
        if (anyInRangeLeft && anyInRangeRight)
        {
            return;
        }
        if (anyInRangeLeft != anyInRangeRight)
        {
            RotateToSide(anyInRangeLeft ? Side.Left : Side.Right);
            return;
        }
        var dLeft = anyLeft ? leftEnemies.Min(x => Math.Abs(x.Pos.x - Pos.x)) : 99999f;
        var dRight = anyRight ? rightEnemies.Min(x => Math.Abs(x.Pos.x - Pos.x)) : 99999f;
        var dMin = Mathf.Min(dLeft, dRight);
        if (dMin < Profile.MinReactionDistance)
        {
            var side = dLeft < dRight ? Side.Left : Side.Right;
            RotateToSide(side);
        }
    }

    public override void Hit(ISceneObject opponent)
    {
        // The facing is recorded before base.Hit; the CurrentWeapon setter later uses it to pick
        // which chain to clear.
        LastHitOrientation = Orientation;
        StartHitTheEnemyTimeWarp(opponent);
        base.Hit(opponent);
    }

    public void SetLastHitTimer()
    {
        LastHitTime = _internalTimer;
    }

    public override void Attack(ISceneObject opponent, bool doSlide = true)
    {
        // Scoring sees every attack start, including misses; a null opponent marks a GUI miss
        // instead of updating LastHitTime.
        CurrentScoring.OnStartHit(opponent);
        if (opponent != null)
        {
            SetLastHitTimer();
        }
        else
        {
            IsGuiMissed = true;
        }
        base.Attack(opponent, doSlide);
        UseComboController(opponent);
    }

    public override bool SlideAndAttack(ISceneObject opponent, bool doSlide = true, float? customSlideDistance = null)
    {
        // The long-attack effect is checked only for slides toward a real opponent.
        if (doSlide && opponent != null)
        {
            CheckForLongAttack(opponent);
        }
        return base.SlideAndAttack(opponent, doSlide, customSlideDistance);
    }

    private void CheckForLongAttack(ISceneObject opponent)
    {
        // Compares with direct reach (chains excluded). For example, a collider gap of 2.0 plus an
        // own radius of 0.4 gives 2.4, and 2.4 ≥ 2.2 starts the motion effect.
        var hitRange = HitRange + WeaponHitRange + AdditionalHitRange;
        var dist = DistanceBetweenColliders(opponent) + ColliderRadius;
        if (dist >= hitRange)
        {
            MotionEffectController.Instance.StartMotionEffect(gameObject);
        }
    }

    private void StartHitTheEnemyTimeWarp(ISceneObject opponent)
    {
        // No warp while a live boss is present or for a null opponent; a blocking enemy gets the
        // block warp, anything else the death warp.
        var glb = Global.Instance;
        var boss = glb.CurrentBoss;
        if (boss != null && !boss.IsDead)
            return;
        if (opponent == null)
            return;

        var enemyOpponent = opponent as Enemy;
        if (enemyOpponent != null && enemyOpponent.OpponentForBlock != null)
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyBlock);
        }
        else
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyDeath);
        }
    }

    protected override void ResetAnimator()
    {
        // Under a special-animation buff, the reset is skipped entirely, and IsGuiMissed stays as
        // it was.
        if (AbstractBuff.HasSpecialAnimationAny)
            return;
        base.ResetAnimator();
        IsGuiMissed = false;
    }

    public override bool AggregateWeapon(Weapon weapon, bool putInHands = false)
    {
        // During warming the weapon is never put into the hands. If the base refuses the weapon,
        // nothing below runs.
        if(WarmingController.Instance.IsWarmingPlaying)
            putInHands = false;
        if (!base.AggregateWeapon(weapon, putInHands))
            return false;
        SetLastHitTimer();
        CurrentScoring.OnGetWeapon(weapon);
        foreach (var buff in AbstractBuff.ExecutedBuffs)
        {
            buff.OnWeaponAggregated(weapon);
        }
        EventTimer.ResetTimer();
        if (weapon.IsShotsProjectiles)
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CharacterThrowProjectile);
        }
        else
        {
            // For a melee weapon, the grab warp starts only if the soonest threat attacks within
            // the warped predict time for 5.
            var timeToAtack = GetTimeToAtack(this);
            if (timeToAtack <= TimeWarpContoller.Instance.GetWarpedPredictTime(5))
            {
                TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.GrabWeapon);
            }
        }
        CombatSceneGuiMap.Instance.ShowWeaponCharges();
        QuestSystem.IncProgress(QuestType.GetTypeWeapon, weapon.Profile.name, 1);
        return true;
    }

    public override void DropWeapon(Weapon weapon = null, bool destroy = false)
    {
        // Without Global, neither the buffs nor the base drop run. Buffs are notified only when a
        // specific weapon is passed.
        if (Global.Instance == null)
            return;
        foreach (var buff in AbstractBuff.ExecutedBuffs)
        {
            if (weapon != null && buff != null)
                buff.OnWeaponDropped(weapon);
        }
        base.DropWeapon(weapon, destroy);
    }

    public override bool OnHitEvent()
    {
        // Weapon and opponent are captured before base.OnHitEvent, so scoring uses the values from
        // the moment of the hit event.
        var weapon = CurrentWeapon;
        var opponent = Opponent;
        var retValue = base.OnHitEvent();
        if (opponent != null)
        {
            CurrentScoring.OnHitSuccess(weapon == null ? Scoring.HitType.Unarmed : Scoring.HitType.MeleeWeapon);
        }
        return retValue;
    }

    /// <summary>
    /// The soonest attack time among active enemies and projectiles other than the ignored object,
    /// for example 0.8 from 1.2 and 0.8; it is 99999 when there are none.
    /// </summary>
    public float GetTimeToAtack(ISceneObject ignoredObject)
    {
        var instances =
            Global.Instance.AllInteractiveObjects.Where(
                x => (x is Enemy || x is Projectile) && x.IsActive && x != this && x != ignoredObject);
        float minTime = 99999;
        foreach (var interactiveObject in instances)
        {
            var time = interactiveObject.RecalcTimeToAttack();
            if (time < minTime)
            {
                minTime = time;
            }
        }
        return minTime;
    }

    public override void UpdatePosition()
    {
        var pos = Pos;
        base.UpdatePosition();
        var newPos = Pos;
        // GUI hit range is refreshed only on moves of at least 0.001 on x, or on every call while
        // warming.
        if (Mathf.Abs(pos.x - newPos.x) >= 0.001f || WarmingController.Instance.IsWarmingPlaying)
        {
            CombatSceneGuiMap.Instance.UpdateHitRange();
        }
    }

    public override void SetAnimation(MainAnimationState mainState, int type = 0, bool instantUpdate = false)
    {
        // OnSetAnimation is raised only when PreSetAnimation allowed the change.
        if (!PreSetAnimation(mainState)) return;
        base.SetAnimation(mainState, type, instantUpdate);
        OnSetAnimation();
    }

    public override bool SetAnimationNonExchanged(MainAnimationState mainState, int exchangedState, int type, bool instantUpdate = false,
        bool startTimer = true)
    {
        if (!PreSetAnimation(mainState))
            return false;
        var retValue = base.SetAnimationNonExchanged(mainState, exchangedState, type, instantUpdate, startTimer);
        OnSetAnimation();
        return retValue;
    }

    /// <summary>
    /// Refuses while the animation is locked, when there is no animator, or when a
    /// special-animation buff rejects the state. When it accepts, it first puts the back weapon
    /// into empty hands unless weapons are hidden.
    /// </summary>
    private bool PreSetAnimation(MainAnimationState mainState)
    {
        if (LockAnimationChange || UnitAnimator == null || (AbstractBuff.HasSpecialAnimationAny &&
                                                            AbstractBuff.ExecutedBuffs.Exists(b => !b.AcceptAnimation(mainState))))
        {
            return false;
        }
        if (CurrentWeapon == null && BackWeapon != null && !IsWeaponHidden)
            MoveBackWeaponToCurrent();
        return true;
    }

    public void AddReadyBuff(BuffProfile buffProfile, IBuffStarter buffStarter, bool instantStart = false)
    {
        // With no sequential buff running, the buff is created at once; otherwise it waits in the
        // queue for CheckNextBuff.
        if (AbstractBuff.AnySequentalBuff == null)
        {
            var buff = buffProfile.CreateBuff(gameObject, buffStarter, instantStart);
            return;
        }
        var pair = new BuffStarterPair
        {
            BuffProfile = buffProfile,
            BuffStarter = buffStarter,
            InstantStart = instantStart
        };
        _readyBuffList.Add(pair);
    }

    public void TryStartEnemyDeathTimewarp(ISceneObject ignoredObject)
    {
        var timeToAttack = GetTimeToAtack(ignoredObject);
        // Starts only when the next threat attacks within the warped predict time for 3; negative
        // times are excluded.
        if (timeToAttack >= 0 && timeToAttack <= TimeWarpContoller.Instance.GetWarpedPredictTime(3))
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyDeath);
        }
    }

    /// <summary>
    /// Throws first. Unless a CriticalDeathBuff exists, hit resolution is skipped while the attack
    /// slide still moves faster than 0.01 on x.
    /// </summary>
    public override void OnAnimationHitEvent()
    {
        ThrowProjectile(false);
        var isCriticalDeathActive = AbstractBuff.AllBuffs.Exists(b => b is CriticalDeathBuff);
        if (!isCriticalDeathActive)
        {
            var absHitSlideVelocity = Mathf.Abs(AttackSlideVelocity.x);
            if (absHitSlideVelocity > 0.01f)
                return;
        }

        base.OnAnimationHitEvent();
    }

    /// <summary>
    /// Clears every reference to the dead object and removes it from the chains, then rescans for
    /// new chain targets, which can spend wasted warp time. Outside boss fights, an enemy kill also
    /// lets queued buffs start.
    /// </summary>
    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (CurrentAttackingEnemy == interactiveObject)
            CurrentAttackingEnemy = null;
        if (CurrentFlipper == interactiveObject)
            CurrentFlipper = null;
        if (Opponent == interactiveObject)
            Opponent = null;
        RemoveChainedObject(interactiveObject);
        FxExcalate.OnInteractiveObjectHurt(interactiveObject);
        RemoveChainedObject(interactiveObject);
        ScanChainTargets();
        if (Global.Instance.IsBossFight)
            return;
        var enemy = interactiveObject as Enemy;
        if (enemy != null)
            CheckNextBuff(enemy);
    }

    /// <summary>
    /// Unlike the killed callback, this leaves Opponent untouched and does not rescan chains.
    /// </summary>
    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
        if (CurrentAttackingEnemy == interactiveObject)
            CurrentAttackingEnemy = null;
        if (CurrentFlipper == interactiveObject)
            CurrentFlipper = null;        
        RemoveChainedObject(interactiveObject);
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        if (CurrentAttackingEnemy == interactiveObject)
            CurrentAttackingEnemy = null;
        if (CurrentFlipper == interactiveObject)
            CurrentFlipper = null;        
        FxExcalate.OnInteractiveObjectHurt(interactiveObject);
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Unregistration is skipped when Global is already gone.
    /// </summary>
    private void OnDestroy()
    {
        if (Global.Instance == null)
            return;
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        Global.Instance.RemoveInputListener(this);
    }

    protected override Projectile ThrowProjectile(bool startHit)
    {
        // A starting hit throws nothing. After a real throw, every enemy starts its instant hit
        // locker, and the chain on the projectile's flight side is broken; any side other than
        // Left counts as right.
        if(startHit)
            return null;
        var projectileCopy = base.ThrowProjectile(false);
        if (projectileCopy == null)
            return null;
        foreach (var iobj in AllInteractiveObjects)
        {
            var enemy = iobj as Enemy;
            if (enemy != null)
                enemy.StartInstantHitLocker();
        }
        if (projectileCopy.FlightSide == Side.Left)
        {
            _leftHitLockProjectile = projectileCopy;
            BreakLeftChain();
        }
        else
        {
            _rightHitLockProjectile = projectileCopy;
            BreakRightChain();
        }
        return projectileCopy;
    }

    /// <summary>
    /// Queued buffs are never created; their starters are told they completed. Buff components are
    /// stopped and then destroyed, which Unity carries out at the end of the frame.
    /// </summary>
    public void RemoveAllBuffs()
    {
        foreach (var readyBuff in _readyBuffList) 
        {
            if (readyBuff.BuffStarter != null)
                readyBuff.BuffStarter.OnBuffComplete();
        }
        _readyBuffList.Clear();
        foreach (var ge in GetComponents<AbstractBuff>())
        {
            ge.Stop();
            Destroy(ge);
        }
    }

    /// <summary>
    /// A living flipper moves into the chain of the side it now stands on. If it was the current
    /// flipper and the player tapped away during the flip, both units turn around and the
    /// interaction happens at once.
    /// </summary>
    public void OnEnemyFlipped(Unit flipper)
    {
        var interactiveObject = flipper as IInteractiveObject;
        if (interactiveObject == null)
            return;
        RemoveChainedObject(interactiveObject);
        var orientationTo = GetOrientationTo(interactiveObject);
        if (!flipper.IsDead)
        {
            switch (orientationTo)
            {
                case Side.Left:
                    LeftChainingTargets.Add(interactiveObject);
                    break;
                case Side.Right:
                    RightChainingTargets.Add(interactiveObject);
                    break;
            }
        }
        UpdateChainingRange();
        if (CurrentFlipper == flipper)
        {
            CurrentFlipper = null;
            if (_hitCurrentFlipper)
            {
                _hitCurrentFlipper = false;
                RotateToSide(InvertSide(Orientation));
                flipper.RotateToSide(InvertSide(flipper.Orientation));
                interactiveObject.Interact(this);
            }
        }
    }

    public void RemoveChainedObject(IInteractiveObject interactiveObject)
    {
        LeftChainingTargets.Remove(interactiveObject);
        RightChainingTargets.Remove(interactiveObject);
        UpdateChainingRange();
    }

    /// <summary>
    /// Adds unchained enemies to the chain while wasted warp time lasts. The distance limit is 80%
    /// of half the scene width, for example 8 for a width of 20. Each added enemy costs its
    /// NormalTimeToAttack from both the local sum and the controller. An enemy that costs more than
    /// the remaining budget is skipped, but a cheaper later one may still fit: with a budget of 2.0
    /// and costs 1.5, 1.0 and 0.4, the first and third are added, leaving 0.1.
    /// </summary>
    public void ScanChainTargets()
    {
        var timeSum = TimeWarpContoller.Instance.WastedTime;
        if (timeSum < 0)
            return;
        var chainDistance = CombatCamera.Instance.SceneWidth / 2f * 0.8f;
        var enemies =
            Global.Instance.AllInteractiveObjects.OfType<Enemy>()
                .Where(
                    x =>
                        !x.IsDead && x.IsActive && x.NextEnemy == null && DistanceBetweenColliders(x) <= chainDistance &&
                        !x.IsInCharactersChain);
        foreach (var enemy in enemies)
        {
            var timeToAttack = enemy.NormalTimeToAttack;
            if (timeToAttack > timeSum)
                continue;
            AddObjectToChain(enemy);
            timeSum -= timeToAttack;
            TimeWarpContoller.Instance.WastedTime -= timeToAttack;
        }
    }

    /// <summary>
    /// Refused while dead. The object is taken out of the opposite list and added to the one for
    /// its current side.
    /// </summary>
    public void AddObjectToChain(IInteractiveObject interactiveObject)
    {
        if (CurrentState == UnitState.Death)
            return;
        switch (GetOrientationTo(interactiveObject))
        {
            case Side.Left:
                RightChainingTargets.Remove(interactiveObject);
                LeftChainingTargets.Add(interactiveObject);
                break;
            case Side.Right:
                LeftChainingTargets.Remove(interactiveObject);
                RightChainingTargets.Add(interactiveObject);
                break;
        }
        UpdateChainingRange();
    }

    public void BreakChain()
    {
        BreakLeftChain();
        BreakRightChain();
    }

    public void BreakLeftChain()
    {
        LeftChainingTargets.Clear();
    }

    public void BreakRightChain()
    {
        RightChainingTargets.Clear();
    }

    /// <summary>
    /// Both ranges start at zero, so empty chains fall back to direct reach. Null, dead, or objects
    /// more than half the scene width away are pruned first. Each side's range is the farthest
    /// collider edge plus 0.01; for example, a target at distance 6 with radius 0.5 gives 5.51.
    /// </summary>
    public void UpdateChainingRange()
    {
        LeftChainingRange = 0;
        RightChainingRange = 0;
        var pos = Pos.x;
        LeftChainingTargets.RemoveAll(iobj => iobj == null || iobj.IsDead || Mathf.Abs(iobj.Pos.x - Pos.x) > CombatCamera.Instance.SceneWidth / 2f);
        RightChainingTargets.RemoveAll(iobj => iobj == null || iobj.IsDead || Mathf.Abs(iobj.Pos.x - Pos.x) > CombatCamera.Instance.SceneWidth / 2f);
        foreach (var chainingTarget in LeftChainingTargets)
        {
            if (chainingTarget == null || chainingTarget.IsDead)
                continue;
            var chainingRange = Mathf.Abs(pos - chainingTarget.Pos.x) - chainingTarget.ColliderRadius + 0.01f;
            if (chainingRange > LeftChainingRange)
            {
                LeftChainingRange = chainingRange;
            }
        }
        foreach (var rightChainingTarget in RightChainingTargets)
        {
            if (rightChainingTarget == null || rightChainingTarget.IsDead)
                return;
            var chainingRange = Mathf.Abs(pos - rightChainingTarget.Pos.x) - rightChainingTarget.ColliderRadius + 0.01f;
            if (chainingRange > RightChainingRange)
            {
                RightChainingRange = chainingRange;
            }
        }
    }

    public override void MoveBackWeaponToCurrent()
    {
        base.MoveBackWeaponToCurrent();
    }

    /// <summary>
    /// Editor helper that copies the transform position into Pos.
    /// </summary>
    [ContextMenu("Load position")]
    private void ContextMenuLoadPosition()
    {
        Pos = transform.position;
    }

    public override void RemoveHealth(int amount)
    {
        base.RemoveHealth(amount);
        CombatSceneGuiMap.Instance.UpdateCharacterHealth();
    }

    public override void AddHealth(int amount)
    {
        // Healing a dead character is ignored; in timed mode the healed amount is also reported.
        if (IsDead)
        {
            return;
        }
        base.AddHealth(amount);
        if (TimedMode.Instance != null)
            TimedMode.Instance.OnCharacterHealed(amount);
        CombatSceneGuiMap.Instance.UpdateCharacterHealth();
        
    }

    public override void ResetHealth(int health)
    {
        base.ResetHealth(health);
        CombatSceneGuiMap.Instance.UpdateCharacterHealth();
    }

    [ContextMenu("Rebind animator")]
    private void ContextMenuFixAnimator()
    {
        UnitAnimator.Rebind();
    }

    /// <summary>
    /// Guards run in order: tutorial side locks, death, input locks. OnTouchEvent and the time warp
    /// touch still fire when the miss lockout or an expired timer then stops the touch. When
    /// attacking the current flipper and tapping the side away from it, the counter-hit is
    /// registered and the attack slide timer reset, with no turn; OnEnemyFlipped completes it.
    /// Otherwise the character turns to the tapped side and interacts.
    /// </summary>
    public void OnTouch(Side side)
    {
        if(GameTuturialController.Instance != null)
        {
            if ((side == Side.Right && GameTuturialController.Instance.IsRightTouchLocked) ||
                (side == Side.Left && GameTuturialController.Instance.IsLeftTouchLocked))
                return;
        }
        if (IsDead)
            return;
        if (AbstractBuff.LockInputAny || TimeWarpContoller.Instance.LockInput || Global.Instance.LockInput)
            return;
        OnTouchEvent(side);
        TimeWarpContoller.Instance.OnTouch();
        if (IsMissed)
            return;
        var timedMode = TimedMode.Instance;
        if (timedMode != null && timedMode.IsTimerExpired)
            return;
        Vibrator.Vibrate();
        if (Opponent != null && Opponent == CurrentFlipper && CurrentFlipper != null && GetOrientationTo(CurrentFlipper) != side)
        {
            if(GameTuturialController.Instance == null || !GameTuturialController.Instance.DisableFlipperHitPrediction)
            {
                _hitCurrentFlipper = true;
                AttackSlideTimer = AttackSlideDuration;
                return;
            }
        }
        RotateToSide(side);
        InteractWithEnvironment();
    }
}
