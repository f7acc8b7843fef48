/*
 * Controls a pooled enemy that walks toward the main character, keeps its spacing from other
 * enemies, attacks, throws projectiles, flips over the character and uses up a list of actions,
 * one each time the character interacts with it. Each unpaused frame, Update first lets
 * SlideBackOnBossFight take over. If it does not, the base update runs, then UpdateState picks a
 * UnitState and ApplyState and the timers follow; LateUpdate then keeps two bosses apart and
 * recomputes the time factor. The static ScanForNextEnemy links the enemies on each side of the
 * character into a nearest-first chain through NextEnemy and _prevEnemy, and UpdateState and
 * UpdatePosition use that chain to queue enemies behind one another. Membership in the shared
 * AllInteractiveObjects and ProjectileThrowers collections follows IsActive, and the pool
 * callbacks reset the per-instance state so that InitProfile and Start can run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FatalFight.Achievement;
using JetBrains.Annotations;
using MoreLinq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Health is fixed at one, so a single hit ends the enemy unless RemoveHealth holds back the damage
/// for a sub-boss. Most tuning values come from Profile.CommonProfile, so Profile must be assigned
/// through InitProfile before any of those properties are read.
/// </summary>
public class Enemy : Unit, IInteractiveObject
{
    /// <summary>
    /// Starts as an empty delegate so the CurrentState setter can raise it without a null check;
    /// OnStoringInPool puts back the empty delegate so handlers from a previous use are dropped.
    /// </summary>
    public event Action OnFlipComplete = () => { };

    /// <summary>
    /// Built by Profile.CreateSequence in InitProfile and read at CurrentActionIdx; each
    /// interaction or qualifying hurt moves on to the next entry.
    /// </summary>
    public List<EnemyActionBase> Actions;
    public EnemyProfile Profile;

    public bool AllowCreateHitHints = true;
    /// <summary>
    /// When false, UpdateState picks Idle instead of WalkToCharacter whenever the enemy is out of
    /// contact; OnStoringInPool sets it back to true.
    /// </summary>
    public bool AllowWalkToCharacter = true;
    /// <summary>
    /// Stays -1 unless DefenderMode is present, in which case ApplyState picks a random hit type
    /// for the throw.
    /// </summary>
    public int ThrowProjectileType = -1;

    /// <summary>
    /// The horizontal distance to the character from the previous frame; UpdateDistanceToCharacter
    /// compares against it to detect when the enemy is drifting away.
    /// </summary>
    private float _distanceToCharacter;
    /// <summary>
    /// The farther enemy on the same side whose NextEnemy is this one; ScanForNextEnemy sets it as
    /// the reverse of the NextEnemy link.
    /// </summary>
    private Enemy _prevEnemy;
    private float _distanceToNextEnemy;
    /// <summary>
    /// While positive, OnHitEvent refuses to land a hit and UpdateState will not start an attack;
    /// UpdateInstanceHitLocker counts it down.
    /// </summary>
    private float _instantHitLockTimer;
    /// <summary>
    /// The offset from the character captured when a boss-fight slide begins; Vector3.zero means no
    /// offset has been captured yet.
    /// </summary>
    private Vector3 _distanceToCharacterInSubBossFight;
    private float _timeFactor;
    /// <summary>
    /// Positive only after Disappear; UpdateDisappearTimer returns the object to the pool once it
    /// reaches zero.
    /// </summary>
    private float _disappearTimer;

    /// <summary>
    /// The countdown set by CallDestroy; it only runs while IsAwaitingForDestoy is true.
    /// </summary>
    public float DestroyTimer;

    /// <summary>
    /// The side the enemy should face; it is recomputed when a flip ends and whenever
    /// UpdateVelocity finds the actual Orientation different outside a flip.
    /// </summary>
    public UnitBase.Side MainOrientation;

    /// <summary>
    /// Set when a flip ends but the post-action wait is too long for an immediate time warp;
    /// UpdatePosition starts the warp later, once the enemy's time to attack falls inside the
    /// window.
    /// </summary>
    private bool _useWarpAfterFlip;
    private FxController.ParticleSystemContainer _weaponIcon;
    /// <summary>
    /// Accumulates time spent in one busy state; the CurrentState setter clears it on every real
    /// state change, so MaxLockTime is measured per state.
    /// </summary>
    private float _lockTime;
    public bool IsDeathComplete;
    public bool KilledByCriticalDeath;
    private bool _isActive;
    /// <summary>
    /// Keeps Start from running twice, because InitProfile can call it as well as Unity;
    /// OnGrabbedFromPool clears it.
    /// </summary>
    private bool _isStarted;

	/// <summary>
	/// May equal Actions.Count once every action is used, which IterateAction treats as "attack the
	/// enemy directly".
	/// </summary>
	public int CurrentActionIdx { get; private set; }
    /// <summary>
    /// The nearer enemy on the same side of the character; this enemy queues behind it.
    /// </summary>
    public Enemy NextEnemy { get; private set; }
    public bool DisappearAfterThrowProjectile { get; set; }
    public bool ReadyForThrowProjectile { get; set; }
    public bool IsProjectileThrown { get; private set; }
    public bool IsAwaitingForDestoy { get; private set; }
    /// <summary>
    /// True while the current action advances only after the enemy is hurt; Hurt then increments
    /// CurrentActionIdx instead of IterateAction doing so.
    /// </summary>
    private bool _awaitHurtIteration;
    /// <summary>
    /// True while a throw would overlap another projectile; ApplyState holds the throw until
    /// CheckProjectilesIntersection clears it.
    /// </summary>
    private bool _awaitingForThrowProjectile;
    /// <summary>
    /// Half the camera's screen width at the enemy's depth, cached in InitProfile for
    /// IsBeenVisibleOnTheScene.
    /// </summary>
    private float _screenHalfDist;
    private bool _isRushing;
    /// <summary>
    /// Records that TimedMode run velocity was applied last frame, so the frame after it ends can
    /// skip the acceleration ramp.
    /// </summary>
    private bool _prevTimedModeSpeedUp;
    /// <summary>
    /// The Time.time at which WalkToCharacter began, used for the ExcessWalkTime grace period in
    /// UpdateState.
    /// </summary>
    private float _walkStartTime;

    /// <summary>
    /// Added as a component in Hurt when a sub-boss fight starts. While it is set, the enemy
    /// ignores the chain in UpdateState, only takes damage on its last action, and walks instead of
    /// running.
    /// </summary>
    public SubBoss SubBossContoller { get; protected set; }
    public float SubbossFastMoveMultiplier { get; protected set; }
    public bool IsRushing
    {
        get { return _isRushing; }
        // Rushing enemies are left out of the chain, so any change rebuilds the links for all
        // enemies.
        set
        {
            _isRushing = value;
            ScanForNextEnemy();
        }
    }

    /// <summary>
    /// The number of actions left, clamped at zero; for example, 5 actions with CurrentActionIdx 2
    /// gives 3.
    /// </summary>
    public int AvaliableActionsCount
    {
        get { return Mathf.Max(Actions.Count - CurrentActionIdx, 0); }
    }

    public override int MaxHealth
    {
        get { return 1; }
        // Assignments are ignored, so Start's MaxHealth = 1 and any other write leave the value at
        // one.
        set { }
    }

    protected MainCharacter Character
    {
        get { return Global.Instance.Character; }
    }

    public override TrailProfile TrailMap
    {
        get { return Profile.CommonProfile.TrailMap; }
    }

    public override bool IsFlipTargetCrossed
    {
        get { return base.IsFlipTargetCrossed; }
        // Crossing the flip target rebuilds the chain, because a flipping enemy is only placed in
        // it after crossing, and tells the character which enemy flipped.
        protected set
        {
            base.IsFlipTargetCrossed = value;
            if (!value) return;
            ScanForNextEnemy();
            Character.OnEnemyFlipped(this);
        }
    }

    public override float ColliderRadius
    {
        get { return Profile.CommonProfile.ColliderRadius; }
    }

    public override float TimeToFlip
    {
        get { return Profile.CommonProfile.FlipDuration; }
    }

    /// <summary>
    /// True when the enemy appears in either of the character's chaining target lists;
    /// UpdatePosition only adds the enemy while this is false.
    /// </summary>
    public bool IsInCharactersChain
    {
        get { return Character.LeftChainingTargets.Contains(this) || Character.RightChainingTargets.Contains(this); }
    }

    /// <summary>
    /// Serves both as AttackSlideDuration and as the grace period after walking starts, before
    /// UpdateState may stop the enemy behind the enemy ahead.
    /// </summary>
    private const float ExcessWalkTime = .2f;

    public override Weapon CurrentWeapon
    {
        get { return base.CurrentWeapon; }
        // Holding a projectile weapon makes the enemy inactive, which routes it into
        // ProjectileThrowers. Once the enemy is dead or its projectile is thrown, IsActive is left
        // as it is. Losing the weapon also removes the weapon icon.
        protected set
        {
            base.CurrentWeapon = value;

            if (!IsDead && !IsProjectileThrown)
            {
                IsActive = CurrentWeapon == null || !CurrentWeapon.IsShotsProjectiles;
            }

            if (CurrentWeapon == null)
            {
                DestroyWeaponIcon();
            }
        }
    }

    public override float TimeFactor
    {
        get { return _timeFactor; }
    }

    public override float WalkVelocity
    {
        get { return Profile.CommonProfile.WalkVelocity; }
    }

    public override float PostActionWaitDuration
    {
        get { return Profile.CommonProfile.PostActionWaitDuration; }
    }

    public override float HurtStateDuration
    {
        get { return Profile.CommonProfile.PostActionWaitDuration; }
    }

    public override float AttackSlideDuration
    {
        get { return (ExcessWalkTime); }
    }

    public override float HurtSlideDuration
    {
        get { return Profile.CommonProfile.HurtSlideDuration; }
    }

    public override float HurtSlideDistance
    {
        get { return Profile.CommonProfile.HurtSlideDistance; }
    }

    public override float FlipDistance
    {
        get { return Profile.CommonProfile.FlipDistance; }
    }

    public override AnimationMapProfile AnimationMap
    {
        get { return Profile.CommonProfile.AnimationMap; }
    }

    public override UnitType Type
    {
        get { return Profile.EnemyType; }
    }

    public override bool IsSubboss
    {
        // True only for a SubBoss-type profile while DisableBoss is false.
        get { return !DisableBoss && Profile.EnemyType == UnitType.SubBoss; }
    }

    public override bool IsBeenVisibleOnTheScene
    {
        // Counts as visible within half a screen plus two collider radii of the character; with a
        // half width of 8 and a radius of 0.5, that is any horizontal distance under 9.
        get
        {
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) <
                   _screenHalfDist + ColliderRadius * 2;
        }
    }

    public override UnitState CurrentState
    {
        get { return base.CurrentState; }
        // Disappear is final: once it is set, every later assignment is ignored. Leaving Flip
        // faces the enemy to the character, raises OnFlipComplete, decides on the after-flip time
        // warp, and re-adds the enemy to AllInteractiveObjects.
        set
        {
            if (CurrentState == UnitState.Disappear) return;

            if (CurrentState == UnitState.Flip && value != UnitState.Flip)
            {
                MainOrientation = GetOrientationTo(Global.Instance.Character);
                RotateToSide(MainOrientation);
                OnFlipComplete();

                // If the post-action wait already fits inside the predicted warp time, the warp
                // starts now; otherwise it is deferred through _useWarpAfterFlip to
                // UpdatePosition.
                if (PostActionWaitDuration <= TimeWarpContoller.Instance.GetWarpedPredictTime(2))
                    TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemeyHitAfterFlip, false);
                else
                    _useWarpAfterFlip = true;
            }

            if (CurrentState != value)
            {
                _lockTime = 0;
            }

            if (CurrentState == UnitState.Flip && value != UnitState.Flip)
            {
                // This happens on every exit from Flip, without checking IsActive.
                Global.Instance.AllInteractiveObjects.Add(this);
            }

            base.CurrentState = value;

            // Entering Disappear deactivates the enemy, which also removes it from
            // AllInteractiveObjects.
            if (CurrentState == UnitState.Disappear)
            {
                IsActive = false;
            }

            if (CurrentState == UnitState.WalkToCharacter)
            {
                _walkStartTime = Time.time;
            }
        }
    }

    public bool IsActive
    {
        // Reads false while Profile is null, which is the case for a pooled enemy after
        // OnStoringInPool.
        get { return _isActive && Profile != null; }
        set
        {
            // An enemy holding a projectile weapon is registered as a thrower and forced inactive,
            // whatever value is assigned.
            if (CurrentWeapon != null && CurrentWeapon.IsShotsProjectiles)
            {
                Global.Instance.ProjectileThrowers.Add(this);
                _isActive = false;
            }
            else
            {
                _isActive = value;
            }

            // The getter is used here, so a null Profile removes the enemy from the list even when
            // true was assigned.
            if (IsActive)
                Global.Instance.AllInteractiveObjects.Add(this);
            else
                Global.Instance.AllInteractiveObjects.Remove(this);
        }
    }

    /// <summary>
    /// Runs once, because IsDead returns early. It clears the boss slot if this enemy held it and
    /// handles weapons, then runs the base death, deactivates, and stops any sub-boss fight. After
    /// raising the kill notifications, it repairs the chain: the enemy behind gets an instant hit
    /// lock so it cannot strike the moment it becomes the front enemy.
    /// </summary>
    public override void Die([CanBeNull] Unit killer, Scoring.HitType? hitType, Projectile projectile = null)
    {
        if (IsDead) return;
        var global = Global.Instance;

        if (global.CurrentBoss == this)
        {
            global.CurrentBoss = null;
        }

        // Weapons are removed on a projectile kill, or on any killer kill unless a buff lets
        // killed enemies drop their weapons.
        if (projectile != null || (killer != null && !AbstractBuff.KilledEnemiesDropWeaponsAll))
        {
            RemoveAllWeapons();
        }

        // On a non-projectile kill, a projectile-shooting back weapon goes to the character
        // instead of being dropped.
        if (projectile == null && BackWeapon != null && BackWeapon.IsShotsProjectiles)
        {
            // Runs on Global.Instance rather than on this enemy, so the hand-over does not depend
            // on this enemy's GameObject staying active.
            Global.Instance.StartCoroutine(GiveWeaponToCharacterCoroutine(BackWeapon));
            BackWeapon = null;
        }

        base.Die(killer, hitType, projectile);
        IsActive = false;

        if (SubBossContoller != null)
        {
            SubBossContoller.StopBossFight();
            SubBossContoller = null;
        }

        Global.Instance.Character.TryStartEnemyDeathTimewarp(this);
        // The projectile is reported as the source of the kill when there is one; otherwise the
        // character is.
        EventController.OnEnemyKilled(this, projectile == null ? (ISceneObject) Character : projectile,
            KilledByCriticalDeath, hitType);
        InteractiveObjectListener.OnInteractiveObjectKilled(this);
        AchievementController.Instance.OnEnemyKilled(killer, this, projectile);
        if (_prevEnemy != null && !_prevEnemy.IsDead)
        {
            _prevEnemy.StartInstantHitLocker();
            ScanForNextEnemy();
            _prevEnemy = null;
        }
        DestroyWeaponIcon();
        CombatSceneGuiMap.Instance.OnEnemyKilled(this);
    }

    /// <summary>
    /// Waits frame by frame while any CriticalDeathBuff exists, then briefly sets the Hit state so
    /// the character can take the weapon, and goes back to Idle.
    /// </summary>
    private IEnumerator GiveWeaponToCharacterCoroutine([NotNull] Weapon weapon)
    {
        while (AbstractBuff.AllBuffs.Exists(b => b is CriticalDeathBuff))
        {
            yield return null;
        }
        Character.CurAnimationState = MainAnimationState.Hit;
        weapon.AggregateTo(Character, true, true);
        Character.SetAnimation(MainAnimationState.Idle);
    }

    /// <summary>
    /// Unregisters the enemy and schedules its return to the pool. The delay comes from BossMode's
    /// event or regular death duration while BossMode is the current game mode, and from the
    /// profile's DeathRemoveTimer otherwise.
    /// </summary>
    public override void OnDeathComplete()
    {
        base.OnDeathComplete();
        IsDeathComplete = true;
        RemoveFromInteractiveObjects();

        var bos = GameModeController.Instance.CurrentGameMode as BossMode;
        if (bos != null)
        {
            CallDestroy(bos.IsEventWillFireOnDeath(this) ? bos.Profile.EventDeathDuration : bos.Profile.DeathDuration);
        }
        else
        {
            CallDestroy(Profile.CommonProfile.DeathRemoveTimer);
        }
    }

    /// <summary>
    /// Restores one health, runs the base start and activates the enemy. It then faces the
    /// character, turns an Idle enemy into a walking one, and rebuilds the chain.
    /// </summary>
    protected override void Start()
    {
        if (_isStarted) return;
        _isStarted = true;
        MaxHealth = 1;
        ResetHealth();

        base.Start();

        IsActive = true;
        OrientToCharacter();
        if (!LockState) SetWalkAnimation();
        // An enemy at or to the right of the character faces Left; for example, an enemy at x 5
        // with the character at x 2 faces Left.
        var side = Pos.x - Character.Pos.x >= 0 ? Side.Left : Side.Right;
        RotateToSide(side);

        if (CurrentState == UnitState.Idle)
        {
            CurrentState = UnitState.WalkToCharacter;
        }

        ScanForNextEnemy();
        InteractiveObjectListener.OnInteractiveObjectStarted(this);

        if (_isVisible)
        {
            SetVisible(true);
        }

        StartCoroutine(InitializeAnimationCoroutine());
    }

    /// <summary>
    /// Waits one frame, pushes the exchanged animation state to the Animator with culling off, then
    /// repeats the next frame and switches culling to CullUpdateTransforms. Each block catches and
    /// logs a NullReferenceException so the other block still runs.
    /// </summary>
    private IEnumerator InitializeAnimationCoroutine()
    {
        yield return null;
        var animator = GetComponent<Animator>();
        if (animator == null)
        {
            yield break;
        }
        try
        {
            animator.SetInteger(MainAnimationStateNameHash, ExchangedAnimationState);
            // Only the remainder modulo 100 of ExchangedAnimationType is written to the state type
            // parameter.
            animator.SetInteger(StateTypeNameHash, ExchangedAnimationType % 100);
            animator.SetTrigger(TriggerNameHash);
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
        catch (NullReferenceException e)
        {
            Debug.LogError("Enemy.InitializeAnimationCoroutine: null reference exception in block 1. \n" + e);
        }

        yield return null;

        animator = GetComponent<Animator>();
        if (animator == null)
        {
            yield break;
        }
        try
        {
            animator.SetInteger(MainAnimationStateNameHash, ExchangedAnimationState);
            animator.SetInteger(StateTypeNameHash, ExchangedAnimationType % 100);
            animator.SetTrigger(TriggerNameHash);
            animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }
        catch (NullReferenceException e)
        {
            Debug.LogError("Enemy.InitializeAnimationCoroutine: null reference exception in block 2. \n" + e);
        }
    }

    /// <summary>
    /// Collects living, active, non-rushing enemies, adding flipping ones only after they cross
    /// their flip target. It sorts them nearest-first by collider distance, then walks the list per
    /// side, so each enemy's NextEnemy is the nearer enemy on its side. For example, enemies A, B
    /// and C on the left at distances 1, 3 and 6 give B.NextEnemy = A and C.NextEnemy = B, while A
    /// has no NextEnemy.
    /// </summary>
    public static void ScanForNextEnemy()
    {
        var character = Global.Instance.Character;
        if (character == null) return;

        var enemies = new List<Enemy>(16);
        foreach (var i in Global.Instance.AllInteractiveObjects)
        {
            var e = i as Enemy;
            if (e == null)
                continue;

            if (e.IsDead || !e.IsActive || e.IsRushing)
                continue;

            if (e.CurrentState != UnitState.Flip || e.IsFlipTargetCrossed)
            {
                enemies.Add(e);
            }
        }

        enemies.Sort((e1, e2) => character.DistanceBetweenColliders(e1).CompareTo(character.DistanceBetweenColliders(e2)));

        Enemy prev = null;
        Enemy prevRight = null;
        foreach (var enemy in enemies)
        {
            var side = character.GetOrientationTo(enemy);
            
            // Links are cleared before reassignment, so the nearest enemy on each side ends with
            // no NextEnemy.
            enemy.NextEnemy = enemy._prevEnemy = null;
            if (side == Side.Left)
            {
                if (prev != null)
                {
                    prev._prevEnemy = enemy;
                    enemy.NextEnemy = prev;
                }
                prev = enemy;
            }
            if (side == Side.Right)
            {
                if (prevRight != null)
                {
                    prevRight._prevEnemy = enemy;
                    enemy.NextEnemy = prevRight;
                }
                prevRight = enemy;
            }
        }
    }

    public void StartInstantHitLocker()
    {
        StartInstantHitLocker(Profile.CommonProfile.InstantHitLockDuration);
    }

    private void StartInstantHitLocker(float lockTime)
    {
        _instantHitLockTimer = lockTime;
    }

    public void OrientToCharacter()
    {
        RotateToSide(MainOrientation);
    }

    /// <summary>
    /// When SlideBackOnBossFight returns true, the base update and all state logic are skipped for
    /// the frame. A pair of enemies pointing at each other through NextEnemy triggers a rebuild of
    /// the chain. State, distance and hit-lock updates run only while the enemy is alive, but the
    /// destroy countdown and the cached position update keep running after death.
    /// </summary>
    protected override void Update()
    {
        if (Character == null) return;

        var isPaused = Global.Instance.GamePause;
        if (!isPaused)
        {
            if (SlideBackOnBossFight()) return;
        }

        base.Update();

        if (!isPaused)
        {
            if (NextEnemy != null && !NextEnemy.IsDead && NextEnemy.NextEnemy == this)
            {
                ScanForNextEnemy();
            }

            if (!IsDead)
            {
                UpdateState();
                ApplyState();
                UpdateDistanceToCharacter();
                UpdateDisappearTimer();
                UpdateInstanceHitLocker();

                if (SubBossContoller != null)
                {
                    SubBossContoller.UpdateHits(DeltaTime);
                }

            }
            UpdateDestroyTimer();
            UpdateCachedPos();
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        UpdateDistanceBetweenBosses();
        UpdateTimeFactor();
    }

    /// <summary>
    /// Keeps two bosses on the chain at least their radii plus BossColliderRadiusAdd apart, pushing
    /// this one outward on its own side. For example, with radii 1 and 1, an add of 0.5 and the
    /// other boss at 2, a boss at 3 moves to 4.5.
    /// </summary>
    private void UpdateDistanceBetweenBosses()
    {
        if (CurrentState != UnitState.Flip && Type == UnitType.Boss && NextEnemy != null && !NextEnemy.IsDead && NextEnemy.Type == UnitType.Boss)
        {
            //обе опоры босса - растояния между боссами меньше некоторого
            var currentPos = Pos;
            var otherEnemyPos = NextEnemy.Pos.x;
            var minDist = ColliderRadius + NextEnemy.ColliderRadius + NextEnemy.Profile.CommonProfile.BossColliderRadiusAdd;

            if (Mathf.Abs(currentPos.x - otherEnemyPos) < minDist)
            {
                currentPos.x = otherEnemyPos + minDist*Mathf.Sign(currentPos.x - otherEnemyPos);
                Pos = currentPos;
            }
        }
    }

    /// <summary>
    /// Recomputed every LateUpdate. It is 0 while paused and 0.001 while another enemy is the
    /// current boss, unless this one is flipping or disappearing. It is the particle warp factor
    /// during Death, and otherwise the enemy time factor scaled by WeaponMode when that mode
    /// exists.
    /// </summary>
    private void UpdateTimeFactor()
    {
        var global = Global.Instance;
        if (global.GamePause)
        {
            _timeFactor = 0;
            return;
        }
        var currentBoss = global.CurrentBoss;
        if (currentBoss != null && currentBoss != this && CurrentState != UnitState.Flip && CurrentState != UnitState.Disappear)
        {
            _timeFactor = 0.001f;
            return;
        }

        if (CurrentState == UnitState.Death)
        {
            _timeFactor = TimeWarpContoller.Instance.ParticleTimeWarpFactor;
        }
        else
        {
            _timeFactor = TimeWarpContoller.Instance.EnemyFullTimeFactor;
            if (WeaponMode.Instance != null)
            _timeFactor *= WeaponMode.Instance.WeaponModeTimeFactor;
        }
    }

    private void UpdateInstanceHitLocker()
    {
        // Stops once the value reaches or passes zero, so it can end slightly negative.
        if (_instantHitLockTimer <= 0) return;
        _instantHitLockTimer -= DeltaTime;
    }

    /// <summary>
    /// Counts down only while positive; the frame it crosses zero, the enemy is unregistered,
    /// reported to the spawner and returned to the pool. The check then fails on later frames, so
    /// this happens once.
    /// </summary>
    private void UpdateDisappearTimer()
    {
        if (_disappearTimer <= 0) return;
        _disappearTimer -= DeltaTime;
        if (_disappearTimer > 0) return;

        InteractiveObjectListener.OnInteractiveObjectDestoyed(this);
        RemoveFromInteractiveObjects();
        EnemySpawner.Instance.OnObjectLeft(this);
        ObjectPool.FreeObject(gameObject);
    }

    /// <summary>
    /// Turns the enemy to face the character only on frames where the distance grew. Flip, Death
    /// and the post-action wait that follows a flip are skipped, so the enemy keeps its facing
    /// through them.
    /// </summary>
    private void UpdateDistanceToCharacter()
    {
        var character = Global.Instance.Character;
        var lastDist = _distanceToCharacter;
        _distanceToCharacter = Mathf.Abs(Pos.x - character.Pos.x);

        if (
            CurrentState == UnitState.Flip ||
            CurrentState == UnitState.Death ||
            (CurrentState == UnitState.PostAction && PrevState == UnitState.Flip)
            )
        {
            return;
        }

        //we are closer to the character than on previous frame
        if (_distanceToCharacter <= lastDist)
        {
            return;
        }

        //so rotate to character but only if cuurent side is different
        var direction = GetOrientationTo(character);
        if (direction != Orientation)
            RotateToSide(direction);
    }

    /// <summary>
    /// Decides whether this enemy must hold its throw. Its position is shifted against its facing
    /// by the distance its projectile covers in the hit time; for example, facing Right at x 10
    /// with hit time 0.5, flight velocity 4 and speed factor 1 gives 8. Throwers mid-throw in the
    /// same direction, and non-enemy-team projectiles flying this way, block the throw when
    /// collider radii plus OldShooterDistanceBetweenProjectiles overlap that point.
    /// </summary>
    private void CheckProjectilesIntersection()
    {
        _awaitingForThrowProjectile = false;

        if (CurrentWeapon == null ||
            !CurrentWeapon.IsShotsProjectiles ||
            !EventTimer.AnimationMap.ContainsKey(CurrentWeapon.Profile.Projectile.ThrowEvent))
        {
            return;
        }

        var hitTime = EventTimer.AnimationMap[CurrentWeapon.Profile.Projectile.ThrowEvent].HitTime;
        var factor = Orientation == Side.Left ? -CurrentWeapon.Profile.Projectile.EnemyFlightVelocity : CurrentWeapon.Profile.Projectile.EnemyFlightVelocity;

        //emulate current position during last frame
        var currentPos = Pos.x - hitTime * factor*TimeWarpContoller.Instance.EnemySpeedFactor;

        var radius = CurrentWeapon.Profile.Projectile.ColliderRadius;

        var interactiveObjects = Global.Instance.ProjectileThrowers.Where(
            x =>
                x != this &&
                x.CurrentWeapon != null &&
                x.CurrentWeapon.IsShotsProjectiles &&
                x.Orientation == Orientation &&
                (x.EventTimer.CurrentState == x.CurrentWeapon.Profile.Projectile.ThrowEvent ||
                 x.CurrentState == UnitState.ThrowProjectile || x.ReadyForThrowProjectile) &&
                x.EventTimer.CurrentState == x.CurrentWeapon.Profile.Projectile.ThrowEvent);

        var side = Orientation == Side.Left ? -1f : 1f;
        foreach (var x in interactiveObjects.Where(x => x.CurrentWeapon != null && x.CurrentWeapon.IsShotsProjectiles))
        {
            // A thrower waiting on a hurt iteration uses its remaining TimeToHit instead of the
            // full hit time of the throw event.
            var xHitTime = x._awaitHurtIteration
                ? x.EventTimer.TimeToHit
                : x.EventTimer.AnimationMap[x.CurrentWeapon.Profile.Projectile.ThrowEvent].HitTime;
            var xFactor = side * x.CurrentWeapon.Profile.Projectile.EnemyFlightVelocity*TimeWarpContoller.Instance.EnemySpeedFactor;
            var xStartPos = x.Pos.x - xHitTime * xFactor;

            if (Mathf.Abs(currentPos - xStartPos) - radius - x.CurrentWeapon.Profile.Projectile.ColliderRadius - Profile.CommonProfile.OldShooterDistanceBetweenProjectiles <= 0f)
            {
                _awaitingForThrowProjectile = true;
                return;
            }
        }

        foreach (IInteractiveObject i in Global.Instance.AllInteractiveObjects)
        {
            var projectile = i as Projectile;
            if (projectile == null || projectile.Team == Unit.Team.Enemy || projectile.FlightSide != Orientation)
                continue;
            if (Mathf.Abs(currentPos - projectile.Pos.x) - radius - projectile.ColliderRadius - Profile.CommonProfile.OldShooterDistanceBetweenProjectiles <= 0f)
            {
                _awaitingForThrowProjectile = true;
                break;
            }
        }
    }

    protected override void ApplyState()
    {
        // A throw waits in ThrowProjectile until no projectile would overlap it, then starts the
        // Hit animation.
        if (CurrentState == UnitState.ThrowProjectile)
        {
            if (ReadyForThrowProjectile)
            {
                CheckProjectilesIntersection();
                if (!_awaitingForThrowProjectile)
                {
                    ReadyForThrowProjectile = false;
                    if (DefenderMode.Instance == null)
                    {
                        SetAnimation(MainAnimationState.Hit);
                    }
                    else
                    {
                        // The result falls in 0 to HitTypeCount-1; for example, with HitTypeCount
                        // 3 the draw is 0 to 299 and the remainder is 0, 1 or 2.
                        ThrowProjectileType = Random.Range(0, HitTypeCount * 100) % HitTypeCount;
                        SetAnimation(MainAnimationState.Hit, ThrowProjectileType);
                    }
                }
            }
        }
        base.ApplyState();
    }

    /// <summary>
    /// Lands a hit only in Attack, with no instant hit lock and with buffs allowing enemy hits. The
    /// event timer and Opponent are reset before the character's death is rechecked. Damage is 1
    /// unarmed or 2 with a weapon.
    /// </summary>
    public override bool OnHitEvent()
    {
        if (CurrentState != UnitState.Attack || _instantHitLockTimer > 0 || AbstractBuff.LockEnemiesAny ||
            !AbstractBuff.EnemiesCanHitAll)
            return false;

        EventTimer.ResetTimer();
        Opponent = null;

        if (Character.IsDead || AbstractBuff.LockEnemiesAny) return false;

        var damage = CurrentWeapon == null ? 1 : 2;
        return Character.Hurt(this, damage, CurrentWeapon == null ? Scoring.HitType.Unarmed : Scoring.HitType.MeleeWeapon);
    }

    /// <summary>
    /// While a sub-boss controller exists, damage is ignored until the last action is current; with
    /// 4 actions, only index 3 takes damage.
    /// </summary>
    public override void RemoveHealth(int damage)
    {
        if (SubBossContoller != null)
        {
            if (CurrentActionIdx < Actions.Count - 1) return;
        }
        base.RemoveHealth(damage);
    }

    public override bool Hurt([NotNull] Unit damageDealer, int damage, Scoring.HitType? hitType, Projectile projectile = null)
    {
        // Turns to face where the hit came from: opposite the projectile's flight side, or
        // opposite the attacker's orientation for a melee hit.
        RotateToSide(InvertSide((projectile != null ? projectile.FlightSide : damageDealer.Orientation)));
        // A melee hit on a sub-boss outside a boss fight either kills it through
        // DeathStrikeBooster or is blocked. A blocked hit draws a melee back weapon and, if buffs
        // allow, makes this enemy the current boss with a SubBoss controller.
        if (projectile == null && IsSubboss && !Global.Instance.IsBossFight)
        {
            if (DeathStrikeBooster.Instance != null && DeathStrikeBooster.Instance.ShouldKillInstantly(this))
            {
                Die(damageDealer, hitType);
            }
            else
            {
                Block(damageDealer);
                if (CurrentWeapon == null && BackWeapon != null && !BackWeapon.IsShotsProjectiles)
                {
                    MoveBackWeaponToCurrent();
                }

                if (AbstractBuff.CanStartBossFightAll)
                {
                    Global.Instance.CurrentBoss = this;
                    SubBossContoller = gameObject.AddComponent<SubBoss>();
                }
            }
        }

        var hurted = base.Hurt(damageDealer, damage, hitType, projectile);

        if (CurrentState != UnitState.Flip && !IsDead)
        {
            InteractiveObjectListener.OnInteractiveObjectHurt(this);
        }

        if (hurted)
        {
            Character.CurrentScoring.OnProjectileUsed(projectile);
            TweenerStateManager.Instance.StartTweeners(
                damageDealer.Orientation == Side.Left
                    ? TweenerStateManager.TweenGroup.TimeWarpLeftEnemy
                    : TweenerStateManager.TweenGroup.TimeWarpRightEnemy);
        }
        // Actions marked IterateAfterHurt advance here rather than in IterateAction; the clamp
        // keeps an exhausted index on the last action, so 5 actions with index 5 read index 4.
        if (_awaitHurtIteration)
        {
            CurrentActionIdx = Mathf.Clamp(CurrentActionIdx, 0, Actions.Count - 1);
            var action = Actions[CurrentActionIdx];
            if (action.IterateAfterHurt)
            {
                CurrentActionIdx++;
                if (SubBossContoller != null)
                {
                    SubBossContoller.Interact();
                }
                if (HitHint != null)
                    HitHint.OnEnemyInteract();
            }
        }

        return hurted;
    }

    /// <summary>
    /// Starts the time warp only when the character's next attack on this enemy is due, with a
    /// non-negative time, inside the predicted window; a negative time skips the warp.
    /// </summary>
    public override void Block([NotNull] Unit opponent)
    {
        base.Block(opponent);

        TweenerStateManager.Instance.StartTweeners(opponent.Orientation == Side.Left ? TweenerStateManager.TweenGroup.TimeWarpLeftEnemy : TweenerStateManager.TweenGroup.TimeWarpRightEnemy);
        var timeToHit = Global.Instance.Character.GetTimeToAtack(this);
        if (timeToHit >= 0 && timeToHit <= TimeWarpContoller.Instance.GetWarpedPredictTime(1))
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyBlock, false);
    }

    public override void OnAnimationCompleteEvent()
    {
        // Outside a flip, the enemy returns to MainOrientation before the base completion logic
        // runs.
        if (CurrentState != UnitState.Flip) 
            OrientToCharacter();
        base.OnAnimationCompleteEvent();
    }

    public void RemoveFromInteractiveObjects()
    {
        Global.Instance.ProjectileThrowers.Remove(this);
        Global.Instance.AllInteractiveObjects.Remove(this);
    }

    /// <summary>
    /// Always reports the interaction as handled; an enemy with no actions simply accepts it.
    /// </summary>
    public bool Interact([NotNull] MainCharacter character)
    {
        if (Actions == null || Actions.Count == 0) return true;

        return IterateAction(character);
    }

    /// <summary>
    /// Resets the state to Idle unless the enemy is dying. When the actions are used up, or a
    /// sub-boss has no boss fight running, the character attacks directly. Otherwise the current
    /// action runs, and the index advances now unless the action waits for a hurt.
    /// </summary>
    private bool IterateAction([NotNull] MainCharacter character)
    {
        if (CurrentState != UnitState.Death)
            CurrentState = UnitState.Idle;

        if (CurrentActionIdx >= Actions.Count || (IsSubboss && Global.Instance.CurrentBoss == null))
        {
            character.Attack(this);
            return true;
        }

        var action = Actions[CurrentActionIdx];
        _awaitHurtIteration = action.IterateAfterHurt;
        action.DoAction(character, this);

        if (!_awaitHurtIteration)
        {
            CurrentActionIdx++;
            if (SubBossContoller != null)
            {
                SubBossContoller.Interact();
            }
            if (HitHint != null && HitHint.gameObject.activeInHierarchy)
                HitHint.OnEnemyInteract();
        }
        EventController.ProcessEnemyActionIteration(this, action);
        return true;
    }

    /// <summary>
    /// Resets the action index and rebuilds Actions, the hit range, the color and the hit hints
    /// from the new profile. Start runs only if callStart is true and Start has not run since the
    /// last pool grab.
    /// </summary>
    public void InitProfile(IObjectProfile profile, bool callStart)
    {
        Profile = (EnemyProfile) profile;
        _screenHalfDist = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2;
        CurrentActionIdx = 0;
        UnitHitRagne = Profile.CommonProfile.HitRange;
        Actions = Profile.CreateSequence();
        ChangeColor(Profile.EnemyColor);
        DestroyEnemyHitHints();

        if (AllowCreateHitHints)
        {
            CombatSceneGuiMap.Instance.CreateHitHints(this);
        }

        if (callStart)
        {
            Start();
        }
    }

    public override void InitProfile(IObjectProfile profile)
    {
        InitProfile(profile, true);
    }

    /// <summary>
    /// In BossMode, AllowColorize can veto the change by returning false, or substitute its own
    /// color when it reports canChange.
    /// </summary>
    private void ChangeColor(Color color)
    {
        var bos = GameModeController.Instance.CurrentGameMode as BossMode;
        Color col = color;
        bool canChange = false;
        if (bos != null && !bos.AllowColorize(this, out canChange, out col))
        {
            return;
        }

        if (canChange)
            color = col;

        MaterialHandler.Color = color;
    }

    /// <summary>
    /// Estimates the seconds until the enemy reaches the character. While walking, it is the
    /// collider gap over the current horizontal speed, or -1 below 0.01. While flipping, it is the
    /// remaining ActionTimer plus the gap from the flip point over walk speed, plus the post-action
    /// wait; for example, 0.3 + 4/2 + wait. In other states, it divides by WalkVelocity times
    /// WalkAnimationSpeed, floored at 0.01.
    /// </summary>
    public float RecalcTimeToAttack()
    {
        switch (CurrentState)
        {
            case UnitState.WalkToCharacter:
            {
                var c = Velocity;
                var velosity = Mathf.Abs(c.x);
                if (velosity < 0.01f)
                {
                    return -1;
                }
                return (Character.DistanceBetweenColliders(this) / velosity);
            }
        case UnitState.Flip:
            {
                var flipPoint = FlipPoint;
                var flipPointX = flipPoint.x;
                Vector3 chPos = Character.Pos;
                float flipDistanceX = Mathf.Max(Mathf.Abs(flipPointX - chPos.x) - Profile.CommonProfile.ColliderRadius - Character.ColliderRadius, 0);
                float velo = Profile.CommonProfile.WalkVelocity*TimeWarpContoller.Instance.EnemySpeedFactor;
                return Mathf.Max(ActionTimer, 0) + flipDistanceX / velo + Profile.CommonProfile.PostActionWaitDuration;
            }
            default:
            {
                var velo = WalkVelocity*Mathf.Max(WalkAnimationSpeed, 0.01f);
                return (Character.DistanceBetweenColliders(this) / velo);
            }
        }
    }

    /// <summary>
    /// Uses the profile walk speed under the current speed factor, ignoring the actual velocity; it
    /// returns -1 when that speed is not positive.
    /// </summary>
    public float NormalTimeToAttack
    {
        get
        {
            var velosity = Profile.CommonProfile.WalkVelocity*TimeWarpContoller.Instance.EnemySpeedFactor;
            if (velosity <= 0)
            {
                return -1;
            }
            return (Character.DistanceBetweenColliders(this) / velosity);
        }
    }

    /// <summary>
    /// Updates idle/walk state
    /// </summary>
    protected override void UpdateState()
    {
        // Under LockState, the base update is also skipped, so the state stays frozen.
        if (LockState)
        {
            return;
        }

        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
        {
            if (CurrentState != UnitState.Hurt && CurrentState != UnitState.Block && CurrentState != UnitState.Flip)
            {
                CurrentState = UnitState.Idle;
            }
            base.UpdateState();
            return;
        }

        // A non-boss enemy stuck in a busy state longer than MaxLockTime is forced back to Idle,
        // but not during a boss fight.
        if (this != Global.Instance.CurrentBoss)
        {
            if (CurrentState == UnitState.Attack ||
            CurrentState == UnitState.ThrowProjectile ||
            CurrentState == UnitState.Flip ||
            CurrentState == UnitState.Block ||
            CurrentState == UnitState.Jump ||
            CurrentState == UnitState.PostAction)
            {
                _lockTime += DeltaTime;
                if (_lockTime > Profile.CommonProfile.MaxLockTime && !Global.Instance.IsBossFight)
                {
                    _lockTime = 0;
                    if (CurrentState != UnitState.Idle)
                    {
                        CurrentState = UnitState.Idle;
                    }
                }
            }
        }

        // Busy states, and PostAction with time left, are left to the base update to run their
        // course.
        if (CurrentState == UnitState.Attack ||
            CurrentState == UnitState.ThrowProjectile ||
            CurrentState == UnitState.Disappear ||
            CurrentState == UnitState.Flip ||
            CurrentState == UnitState.Death ||
            CurrentState == UnitState.Stun ||
            CurrentState == UnitState.Block ||
            CurrentState == UnitState.Jump ||
            (CurrentState == UnitState.PostAction && PostActionTimer > 0))
        {

            base.UpdateState();
            return;
        }

        _lockTime = 0;

        var global = Global.Instance;
        UseFastStepBackVelocity = false;

        // From here the checks are ordered, and the first one that matches decides the state: game
        // over, locks, a hurting character and a sub-boss in contact all idle the enemy.
        if (global.IsGameOver || Character.IsDead)
        {
            CurrentState = UnitState.Idle;
            return;
        }

        if (AbstractBuff.LockEnemiesAny || global.IdleEnemies)
        {
            CurrentState = UnitState.Idle;
            return;
        }

        if (Character.IsHurting && CurrentState != UnitState.Flip)
        {
            CurrentState = UnitState.Idle;
            return;
        }

        if (SubBossContoller != null && DistanceBetweenColliders(Character) <= 0)
        {
            CurrentState = UnitState.Idle;
            return;
        }

        // A sub-boss ignores the chain, so for it there is never a live enemy ahead.
        var enemyIsAlive = NextEnemy != null && !NextEnemy.IsDead && SubBossContoller == null;
        var enemyDist = enemyIsAlive ? DistanceBetweenColliders(NextEnemy) : 0;
        if (enemyIsAlive && IsBetweenOf(Character, NextEnemy))
        {
            CurrentState = UnitState.StepBack;
            return;
        }


        // When overlapping the enemy ahead, the enemy steps back quickly at WalkVelocity against
        // its facing, so facing Left moves it toward +x.
        if (enemyIsAlive && DistanceBetweenColliders(NextEnemy) < 0)
        {
            UseFastStepBackVelocity = true;
            FastStepBackVelocity = new Vector3(
                Orientation == Side.Left ? WalkVelocity : -WalkVelocity,
                0);
            CurrentState = UnitState.StepBack;
            return;
        }

        // With no enemy ahead, an enemy overlapping the character while the character fights
        // someone else also steps back quickly.
        if (!enemyIsAlive && Character.Opponent != null &&
            !ReferenceEquals(Character.Opponent, this) && DistanceBetweenColliders(Character) < 0)
        {
            UseFastStepBackVelocity = true;
            FastStepBackVelocity = new Vector3(
                Orientation == Side.Left ? WalkVelocity : -WalkVelocity,
                0);
            CurrentState = UnitState.StepBack;
            return;
        }

        float characterDist = DistanceBetweenColliders(Character);
        var projectileThrow = ReadyForThrowProjectile && !IsProjectileThrown;
        var horDistance = Mathf.Abs(Pos.x - Character.Pos.x);

        bool allBuffsEmeyCanHit = AbstractBuff.ExecutedBuffs.TrueForAll(b => b.EnemiesCanHit);
        if (projectileThrow && horDistance <= Profile.CommonProfile.MinThrowProjectileDistance && allBuffsEmeyCanHit)
        {
            _awaitingForThrowProjectile = true;
            CurrentState = UnitState.ThrowProjectile;
            return;
        }

        // In contact, only the front enemy with no sub-boss controller, no blocking buff, no hit
        // lock and no other enemy already attacking the character may attack; it claims
        // CurrentAttackingEnemy.
        if (characterDist <= 0)
        {
            if (enemyIsAlive ||
                SubBossContoller != null ||
                !allBuffsEmeyCanHit ||
                (Character.CurrentAttackingEnemy != null && !ReferenceEquals(Character.CurrentAttackingEnemy, this)) ||
                _instantHitLockTimer > 0)
            {
                CurrentState = UnitState.Idle;
            }
            else
            {
                Character.CurrentAttackingEnemy = this;
                CurrentState = UnitState.Attack;
                RandomHit();
            }
        }
        else
        {
            // Stops behind the enemy ahead once one more step would touch it, after the
            // ExcessWalkTime grace; for example, a gap of 0.05 with WalkVelocity 2 and DeltaTime
            // 0.033 stops a walk older than 0.2 seconds.
            if (
                 (!AllowWalkToCharacter) ||
                 (enemyIsAlive && enemyDist > 0 && enemyDist - WalkVelocity * DeltaTime <= 0 &&
                  _walkStartTime + ExcessWalkTime < Time.time))
            {
                CurrentState = UnitState.Idle;
            }
            else
            {
                CurrentState = UnitState.WalkToCharacter;
            }
        }
    }

    /// <summary>
    /// Returns true when it has taken over the frame. When no boss is set or this is the boss, it
    /// clears the offset and returns false. Dead enemies are frozen, and enemies outside the
    /// boss-fight field are pinned to their stored offset. Inside the field, the offset grows at
    /// twice the walk speed, toward +x when facing Left, so the enemy moves with the character
    /// while drifting.
    /// </summary>
    private bool SlideBackOnBossFight()
    {
        var global = Global.Instance;
        var boss = global.CurrentBoss;
        if (boss == null || boss == this)
        {
            _distanceToCharacterInSubBossFight = Vector3.zero;
            return false;
        }

        if (IsDead) return true;
        if (CurrentState == UnitState.Flip || CurrentState == UnitState.Disappear) return false;

        if (!global.IsEnemiesInBossFightField)
        {
            if (_distanceToCharacterInSubBossFight != Vector3.zero)
            {
                Pos = Character.Pos + _distanceToCharacterInSubBossFight;
            }
            return true;
        }

        if (_distanceToCharacterInSubBossFight == Vector3.zero)
        {
            _distanceToCharacterInSubBossFight = Pos - Character.Pos;
        }

        var velo = 2*Profile.CommonProfile.WalkVelocity*TimeWarpContoller.Instance.EnemySpeedFactor*(Orientation == Side.Left ? 1 : -1);
        var delta = new Vector3(velo, 0, 0);
        _distanceToCharacterInSubBossFight += delta * DeltaTime;

        Pos = Character.Pos + _distanceToCharacterInSubBossFight;

        return true;
    }

    /// <summary>
    /// Produces one side per action type and switches sides after each Flip action; for example,
    /// types A, Flip, B starting on the Left give Left, Left, Right.
    /// </summary>
    public List<Side> CreateHitHintsSequence()
    {
        var types = Profile.EnemyActionTypes;
        var sequence = new List<Side>();
        var attackSide = Global.Instance.Character.GetOrientationTo(this);

        foreach (var type in types)
        {
            sequence.Add(attackSide);
            if (type.CurrentAction == EnemyActionType.ActionType.Flip)
            {
                attackSide = InvertSide(attackSide);
            }
        }

        return sequence;
    }

    public override void ApplySpawnEvent(SpawnEvent spawnEvent)
    {
        base.ApplySpawnEvent(spawnEvent);
        // Every spawned enemy vanishes after throwing; throwing readiness is granted only for bow
        // and throwing weapons.
        DisappearAfterThrowProjectile = true;
        ReadyForThrowProjectile = CurrentWeapon != null &&
                                  (CurrentWeapon.CurrentType == Weapon.WeaponType.Bow ||
                                   CurrentWeapon.CurrentType == Weapon.WeaponType.ThrowingBig ||
                                   CurrentWeapon.CurrentType == Weapon.WeaponType.ThrowingSmall);

        SubbossFastMoveMultiplier = spawnEvent.SubbossFastMoveMultiplier;
    }

    /// <summary>
    /// In ThrowProjectile, the animation hit event throws instead of striking, marking the throw
    /// first.
    /// </summary>
    public override void OnAnimationHitEvent()
    {
        if (CurrentState != UnitState.ThrowProjectile)
        {
            base.OnAnimationHitEvent();
            return;
        }

        IsProjectileThrown = true;
        ThrowProjectile(startHit: true);
    }

    /// <summary>
    /// makes enemy disappear with smoke cloud visual effect
    /// </summary>
    private void Disappear()
    {
        var smokeContainers = FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Smoke);
        foreach (var ps in smokeContainers)
        {
            // Smoke effects are reset to identity rotation so they do not inherit the enemy's
            // turn.
            ps.Effect.transform.rotation = Quaternion.identity;
        }
        SetAnimation(MainAnimationState.Buff, 8, false);
        // Locking animation changes keeps the buff animation from being replaced before the enemy
        // is freed.
        LockAnimationChange = true;

        CurrentState = UnitState.Disappear;
        _disappearTimer = Profile.CommonProfile.DisappearDuration;
        DestroyWeaponIcon();
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.SmokeCandle);
    }

    /// <summary>
    /// After a throw, an enemy flagged to disappear vanishes; otherwise it goes back to walking and
    /// is no longer ready to throw.
    /// </summary>
    protected override void ResetAnimator()
    {
        base.ResetAnimator();
        if (IsProjectileThrown && DisappearAfterThrowProjectile)
        {
            Disappear();
        }
        else
        {
            CurrentState = UnitState.WalkToCharacter;
            ReadyForThrowProjectile = false;
        }
    }

    /// <summary>
    /// A projectile-shooting weapon is used up by the throw. When the call comes from
    /// OnAnimationHitEvent, IsProjectileThrown is already true, so the CurrentWeapon setter leaves
    /// IsActive unchanged.
    /// </summary>
    protected override Projectile ThrowProjectile(bool startHit)
    {
        var proj = base.ThrowProjectile(startHit);
        if (proj == null) return null;

        if (CurrentWeapon != null && CurrentWeapon.IsShotsProjectiles)
        {
            CurrentWeapon.CallDestroy();
            CurrentWeapon = null;
            IsProjectileThrown = true;
        }
        return proj;
    }

    public override void DestroyEnemyHitHints()
    {
        DestroyEnemyHitHints(false);
    }

    public void DestroyEnemyHitHints(bool instant)
    {
        HitHint = null;
    }

    public override void SetEnemyHitHints(EnemyHitHint enemyHitHint)
    {
        HitHint = enemyHitHint;
    }

    /// <summary>
    /// A non-boss enemy is unregistered before the base kill. When the character is the killer, it
    /// earns one hit per remaining action; index 1 of 4 actions gives 3 hits.
    /// </summary>
    public override void DieInstantly(ISceneObject killer, Scoring.HitType? hitType)
    {
        if (Type != UnitType.Boss)
        {
            RemoveFromInteractiveObjects();
        }
        AchievementController.Instance.OnInstantKill(this);
        base.DieInstantly(killer, hitType);
        DestroyWeaponIcon();

        var character = killer as MainCharacter;
        if (character == null) return;
        for (int i = CurrentActionIdx; i < Actions.Count; i++)
            character.CurrentScoring.OnHitSuccess(CurrentWeapon != null ? Scoring.HitType.MeleeWeapon : Scoring.HitType.Unarmed);
    }

    /// <summary>
    /// Awards the remaining hits through Scoring.Instance, then holds Scoring.Instance.LockState
    /// true only while the inner DieInstantly runs.
    /// </summary>
    public void DieInstantly(Scoring.HitType? hitType, bool flawless = false)
    {
        for (int i = CurrentActionIdx; i < Actions.Count; i++)
            Scoring.Instance.OnHitSuccess(hitType, flawless);
        Scoring.Instance.LockState = true;
        DieInstantly(Character, hitType);
        Scoring.Instance.LockState = false;
    }

    public void CallDestroy()
    {
        CallDestroy(0);
    }

    /// <summary>
    /// A delay of 0 frees the object on the next unpaused Update, because the countdown subtracts
    /// DeltaTime before checking.
    /// </summary>
    public void CallDestroy(float delay)
    {
        DestroyWeaponIcon();
        IsAwaitingForDestoy = true;
        DestroyTimer = delay;
    }

    private void UpdateDestroyTimer()
    {
        // Once freed, the timer is negative and this check returns early, so the pool release
        // happens once per CallDestroy.
        if (!IsAwaitingForDestoy || DestroyTimer < 0) return;

        DestroyTimer -= DeltaTime;
        if (DestroyTimer > 0) return;

        InteractiveObjectListener.OnInteractiveObjectDestoyed(this);
        ObjectPool.FreeObject(gameObject);
    }

    public void InstantHitCharacter()
    {
        Attack(Character, doSlide: false);
    }

    public override void SetMaterial(UnitMaterialUtility.MaterialType materialType)
    {
        // The profile color is applied again after every material change.
        base.SetMaterial(materialType);
        ChangeColor(Profile.EnemyColor);
    }

    /// <summary>
    /// Only Top and Bottom flips blend. If the enemy behind will reach the character within the
    /// predicted window, a second warp starts; that enemy also gets a hit lock and the chain is
    /// rebuilt. _prevEnemy is then cleared in every case.
    /// </summary>
    public override void Flip(Unit opponent, FlipState flipState)
    {
        FlipBlendTimer = flipState == FlipState.Bottom || flipState == FlipState.Top
            ? Profile.CommonProfile.FlipBlendDuration
            : 0;

        TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyFlip, false);
        base.Flip(opponent, flipState);

        if (_prevEnemy != null && !_prevEnemy.IsDead)
        {
            var timeToAttackPrev = _prevEnemy.RecalcTimeToAttack();
            var predictTime = TimeWarpContoller.Instance.GetWarpedPredictTime(8);
            if (timeToAttackPrev <= predictTime)
            {
                TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.NextEnemyAfterFlipper, false);
            }


            _prevEnemy.StartInstantHitLocker();
            ScanForNextEnemy();
        }
        _prevEnemy = null;

    }

    public override void UpdatePosition()
    {
        base.UpdatePosition();
        if (IsDead) return;

        // Joins the character's chain once within the character's full hit range on its side, as
        // long as no buff locks enemies or input; the distance subtracts only this enemy's radius.
        if (!IsInCharactersChain && IsActive)
        {
            var stateIsOk = AbstractBuff.AllBuffs.All(x => !x.LockEnemies && !x.LockInput);
            if (stateIsOk)
            {
                var orientation = Character.GetOrientationTo(this);
                var attackDist = Character.GetFullHitRange(orientation);
                var curDist = Mathf.Abs(Character.Pos.x - Pos.x) - ColliderRadius;
                if (curDist <= attackDist)
                {
                    Character.AddObjectToChain(this);
                }
            }
        }

        // The deferred after-flip warp fires only when no live enemy is ahead and the time to
        // attack is known and within the window.
        if (_useWarpAfterFlip)
        {
            if (NextEnemy == null || NextEnemy.IsDead)
            {
                var timeToAttack = RecalcTimeToAttack();
                if (timeToAttack >= 0 && timeToAttack <= TimeWarpContoller.Instance.GetWarpedPredictTime(2))
                {
                    _useWarpAfterFlip = false;
                    TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemeyHitAfterFlip, false);
                }
            }
        }

        var spawner = EnemySpawner.Instance;
        if (Mathf.Abs(Pos.x - Character.Pos.x) >= spawner.SpawnRange)
            spawner.IsAnyEnemyBehindTheSpawnRange = true;

        // Overlap with the enemy ahead is resolved by snapping to exact contact; for example,
        // radii 0.5 and 0.5 with the next enemy at 3 move an enemy at 3.6 to 4.0.
        if (NextEnemy != null && !NextEnemy.IsDead && DistanceBetweenColliders(NextEnemy) < 0)
        {
            Pos = NextEnemy.Pos + new Vector3(Mathf.Sign(Pos.x - NextEnemy.Pos.x) * (ColliderRadius + NextEnemy.ColliderRadius), 0);
        }
    }

    /// <summary>
    /// Swaps the visual model in place. It detaches the object from the pool, remembers the weapon
    /// profiles and destroys the weapons. It then moves the new prefab's children and Animator
    /// settings onto this object and re-initializes the profile, effects, hit hints and material.
    /// Finally it spawns fresh weapons in hand and on the back.
    /// </summary>
    public void ReplacePrefab(EnemyProfile newProfile)
    {
        ObjectPool.ForgetObject(gameObject);
        var curWeap = CurrentWeapon;
        var backWeap = BackWeapon;
        var currProfile = CurrentWeapon == null ? null : CurrentWeapon.Profile;
        var backProfile = BackWeapon == null ? null : BackWeapon.Profile;

        if (curWeap != null)
        {
            curWeap.CallDestroy();
        }
        if (backWeap != null)
        {
            backWeap.CallDestroy();
        }

        CurrentWeapon = BackWeapon = null;

        var go = Instantiate(newProfile.EnemyPrefab, transform.position, transform.rotation);

        // The children are copied to an array first because re-parenting changes the transform's
        // child list during iteration.
        foreach (var o in transform.Cast<Transform>().ToArray())
        {
            o.parent = null;
            Destroy(o.gameObject);
        }

        foreach (var o in go.transform.Cast<Transform>().ToArray())
        {
            o.parent = transform;
        }

        var an = go.GetComponent<Animator>();
        // The old Animator is destroyed immediately, not at the end of the frame, before its
        // replacement is added.
        DestroyImmediate(UnitAnimator);
        UnitAnimator = gameObject.AddComponent<Animator>();

        UnitAnimator.avatar = an.avatar;
        UnitAnimator.runtimeAnimatorController = an.runtimeAnimatorController;

        Destroy(go);

        InitProfile(newProfile);
        DestroyImmediate(FxEventMap);
        FxEventMap = GetComponent<FxMap>();
        if (FxEventMap == null)
            FxEventMap = gameObject.AddComponent<FxMap>();

        SetAnimation(MainAnimationState.Idle, 0, true);
        CurrentState = UnitState.Idle;
        DestroyEnemyHitHints(true);
        CombatSceneGuiMap.Instance.CreateHitHints(this);
        FindWeaponAttachPoints();
        SetMaterial(UnitMaterialUtility.MaterialType.Origin);

        PrefabChanged();      

        if (currProfile != null)
        {
            Weapon.SpawnWeapon(currProfile, this, true);
        }

        if (backProfile != null)
        {
            Weapon.SpawnWeapon(backProfile, this, false);
        }

        MaterialHandler.CollectAllRenderers();
    }

    private void OnDisable()
    {
        // Returns early once Global.Instance is gone.
        if (Global.Instance == null) return;
        DestroyWeaponIcon();
        RemoveFromInteractiveObjects();
    }

    /// <summary>
    /// StepBack keeps the base velocity. In TimedMode, walking outside hit range uses the run
    /// velocity, and the first frame after that skips the acceleration ramp. When the enemy has
    /// crossed past MainOrientation or is within ColliderRadius of the character, a push is added
    /// on top, scaled by WalkAnimationSpeed: WalkVelocity during Flip, BossFightSlideBackVelocity
    /// otherwise.
    /// </summary>
    protected override void UpdateVelocity()
    {
        var currentX = Velocity.x;
        base.UpdateVelocity();

        if (CurrentState == UnitState.StepBack)
        {
            return;
        }

        var timeWarpCanceled = false;
        var tmd = TimedMode.Instance;
        if (tmd != null && CurrentState == UnitState.WalkToCharacter && IsActive && !Character.IsDead && !Character.IsInHitRangeWithoutChainingAndThrowing(this))
        {
            _prevTimedModeSpeedUp = true;
            Velocity = new Vector3(Orientation == Side.Left ? (-tmd.RunVelocity) : (tmd.RunVelocity), 0, 0);
        }
        else if (_prevTimedModeSpeedUp)
        {
            timeWarpCanceled = true;
            _prevTimedModeSpeedUp = false;
        }

        if (CurrentState != UnitState.Flip && MainOrientation != Orientation)
        {
            MainOrientation = GetOrientationTo(Character);
            OrientToCharacter();
        }
        if (!IsActive || (GetOrientationTo(Character) == MainOrientation && Mathf.Abs(Pos.x - Character.Pos.x) >= ColliderRadius))
        {
            return;
        }

        var velo = (CurrentState == UnitState.Flip
            ? new Vector3(Orientation == Side.Left ? WalkVelocity : -WalkVelocity, 0, 0)
            : new Vector3(
                Orientation == Side.Left
                    ? Profile.CommonProfile.BossFightSlideBackVelocity
                    : -Profile.CommonProfile.BossFightSlideBackVelocity, 0, 0));
        velo *= WalkAnimationSpeed;

        velo += Velocity;
        if (!timeWarpCanceled)
        {
            // The x speed ramps from the previous frame's value; for example, from 0 toward 5 with
            // acceleration 10 and DeltaTime 0.1, it reaches 1.
            velo.x = Mathf.MoveTowards(currentX, velo.x, Profile.CommonProfile.WalkAcceleration*DeltaTime);
        }
        Velocity = velo;
    }

    public override void BlockNextHit(Unit opponent)
    {
        base.BlockNextHit(opponent);
        CurrentState = UnitState.Block;
    }

    public override bool AggregateWeapon(Weapon weapon, bool putInHands = false)
    {
        var agregated = base.AggregateWeapon(weapon, putInHands);
        StartCoroutine(CreateWeaponIcon());
        return agregated;
    }

	/// <summary>
	/// Replaces any icon, waiting until AssTransform exists and rechecking afterwards in case
	/// another run already made one. It shows the held melee weapon, or else the back weapon when
	/// the hands hold no projectile weapon. The icon lasts until DestroyWeaponIcon removes it.
	/// </summary>
	private IEnumerator CreateWeaponIcon()
    {
        DestroyWeaponIcon();
        while (AssTransform == null)
        {
            yield return null;
        }

        if (_weaponIcon != null) yield break;

        if (!IsDead && ((CurrentWeapon != null && !CurrentWeapon.IsShotsProjectiles) || (BackWeapon != null && (CurrentWeapon == null || !CurrentWeapon.IsShotsProjectiles))))
        {
            var curWpn = CurrentWeapon != null && !CurrentWeapon.IsShotsProjectiles ? CurrentWeapon : BackWeapon;

            _weaponIcon = FxController.Instance.StartEffect(new FxMap.EffectAndTransformInfo
            {
                EffectPrefab = Profile.CommonProfile.WeaponIconPrefab,
                EffectTransform = AssTransform,
                InheritionDuration = 1e9f,
                InheritPosition = true,
                InheritRotation = false,
                Important = true
            }, this);

            _weaponIcon.Unlimited = true;
            _weaponIcon.Effect.transform.rotation = Quaternion.identity;

            _weaponIcon.Effect.GetComponent<EnemyWeaponIcon>().Icon.sprite =
                curWpn.Profile.WeaponChargesSprite;
        }
    }

    private void DestroyWeaponIcon()
    {
        if (_weaponIcon != null)
        {
            FxController.Instance.RemoveFx(_weaponIcon, allowSoftRemove: false);
            _weaponIcon = null;
        }
    }

    public override void SetAnimation(MainAnimationState mainState, int type = 0, bool instantUpdate = false)
    {
        if (SubBossContoller != null)
        {
            // A sub-boss never plays Run; the request is turned into Walk.
            if (mainState == MainAnimationState.Run) mainState = MainAnimationState.Walk;
        }
        base.SetAnimation(mainState, type, instantUpdate);
    }

    /// <summary>
    /// Forces an unfinished flip to end. ApplyState runs once; if the target is still not crossed,
    /// the enemy is placed 0.1 past the opponent in the flip direction, faces the character and
    /// goes Idle, which runs the flip-exit logic.
    /// </summary>
    public void CrossFlipTarget()
    {
        if (CurrentState != UnitState.Flip || FlipOpponent == null || IsFlipTargetCrossed) return;

        ApplyState();

        if (IsFlipTargetCrossed) return;

        Pos = FlipOpponent.Pos + new Vector3(0.1f*Mathf.Sign(FlipVelocity.x), 0);
        MainOrientation = GetOrientationTo(Character);
        OrientToCharacter();
        CurrentState = UnitState.Idle;
    }

    private void DestroyFeatures()
    {
        foreach (var f in GetComponents<AbstractEnemyFeature>())
        {
            Destroy(f);
        }
    }

    /// <summary>
    /// Clears registrations, the sub-boss controller, the hit hints, features, links, timers and
    /// flags so that a reused instance starts clean. It also releases the boss slot if this enemy
    /// held it.
    /// </summary>
    public override void OnStoringInPool()
    {
        RemoveFromInteractiveObjects();
        if (SubBossContoller != null)
        {
            Destroy(SubBossContoller);
            SubBossContoller = null;
        }
        DestroyEnemyHitHints(true);
        DestroyFeatures();

        IsActive = false;
        Actions = null;
        Profile = null;
        NextEnemy = null;
        _prevEnemy = null;
        OnFlipComplete = () => { };
        _awaitHurtIteration = false;
        _awaitingForThrowProjectile = false;
        _distanceToNextEnemy = 0;
        _instantHitLockTimer = 0;
        _disappearTimer = 0;
        IsAwaitingForDestoy = false;
        DestroyTimer = 0;
        _useWarpAfterFlip = false;
        _weaponIcon = null;
        _lockTime = 0;
        _isRushing = false;
        AllowWalkToCharacter = true;
        RunInsteadOfWalk = false;
        SkillTimeFactor = 1;
        if (Global.Instance.CurrentBoss == this)
        {
            Global.Instance.CurrentBoss = null;
        }

        base.OnStoringInPool();
    }

    public override void OnGrabbedFromPool()
    {
        // Clearing _isStarted lets Start run again after reuse.
        _isStarted = false;
        IsDeathComplete = false;
        KilledByCriticalDeath = false;
        base.OnGrabbedFromPool();
    }

    /// <summary>
    /// Copies the transform position into Pos from the inspector context menu.
    /// </summary>
    [ContextMenu("Load position")]
    private void ContextMenuLoadPosition()
    {
        Pos = transform.position;
    }

    private GameObject ChangeModel(GameObject prefab)
    {
        //destroy old skin
        foreach (var x in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            DestroyImmediate(x.gameObject);
        }

        //instantiate new skin
        var go = Instantiate(prefab);
        var skin = go.GetComponentInChildren<SkinnedMeshRenderer>();
        skin.transform.SetParent(transform);
        skin.transform.gameObject.layer = gameObject.layer;

        //original bones array contains bone transforms with original parents
        var bones = skin.bones;

        //search upper bone of the model
        var rootBone = skin.transform.parent.FindChild("rig_ass");
        skin.rootBone = rootBone;

        //get all the transforms from model including parents
        var allTransforms = new List<Transform>();
        GetAllChilds(rootBone, allTransforms);

        //replace null bones with equal transforms
        for (int i = 0; i < bones.Length; ++i)
        {
            var transform = allTransforms.Find(c => c.name == bones[i].name);
            if (transform == null)
            {
                Debug.LogError("can't find bone " + bones[i]);
            }
            bones[i] = transform;
        }

        skin.bones = bones;
        GetComponent<Animator>().Rebind();

        DestroyImmediate(go);
        return skin.gameObject;
    }

    private void GetAllChilds(Transform transf, List<Transform> cache)
    {
        cache.Add(transf);
        for (int i = 0; i < transf.childCount; i++)
        {
            GetAllChilds(transf.GetChild(i), cache);
        }
    }
}
