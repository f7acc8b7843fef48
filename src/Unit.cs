/*
 * Abstract base for combat units. It keeps a logical state (UnitState) and an animation state,
 * moves the unit each frame from a state-based velocity plus timed attack and hurt slides, and
 * settles hits, blocks, hurts, deaths and flips between units. Every animation request goes
 * through SetAnimation, where the current weapon may remap the state and type, and then through
 * SetAnimationNonExchanged, which writes Animator parameters, shows a hit trail and starts the
 * AnimationEventTimer. OnHitEvent and OnAnimationCompleteEvent then move the state machine on.
 * Weapons sit in two slots, hand (CurrentWeapon) and spine (BackWeapon), parented to
 * WeaponAttachPoint children. Init must run before PrefabChanged because it creates the FxMap, and
 * the pool callbacks reset the shared state so an instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestAndEvents;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class Unit : UnitBase, ISceneObject
{
    #region Enums

    /// <summary>
    /// Values are cast to int and sent as the Animator state type for the Death main state. Die
    /// picks one at random by index over the member count, and maps bottom, middle and all other
    /// values onto a HurtType.
    /// </summary>
    public enum DeathType
    {
        death_bottom,
        death_bottom_fly,
        death_top,
        death_top_fly,
        death_middle,
        death_middle_fly,
        death_top_roll,
    }

    public enum IdleType
    {
        idle,
        idle_with_spin = 11,
    }

    /// <summary>
    /// Cast to int and written to the Animator "MainState" parameter, after any weapon remapping.
    /// Null is only the starting value of _curAnimationState, so the first SetAnimation call never
    /// looks like a repeat.
    /// </summary>
    public enum MainAnimationState
    {
        Null = -1,
        Idle,
        Hit,
        Flip,
        Block,
        Jump,
        Death,
        Walk,
        Hurt,
        StepBack,
        ThrowProjectile,
        Buff,
        Run,
        Warming,
        GroundHit,
        CriticalDeath,
        CriticalHit,
        UseBow,
        IntermediateAnimation,
        Other,
        StandUp,
        CatchProjectile,
        ThrowHeavyProjectile,
    }

    /// <summary>
    /// Flip uses flip_jump_01 or flip_jump_02 (chosen at random) for top flips and 0 for bottom
    /// flips.
    /// </summary>
    public enum FlipType
    {
        slide,
        pose01_hit_fly_01,
        pose02_hit_fly_01,
        pose03_hit_fly_01,
        pose04_hit_fly_01,
        flip_jump_01,
        flip_jump_02,
    }

    /// <summary>
    /// SetRandomHitAnimation chooses among all members at random, so adding a member widens that
    /// choice.
    /// </summary>
    public enum HitHeight
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>
    /// The member order differs from HitHeight, so these values cannot be cast across.
    /// SetRandomHitAnimation maps Bottom to a Top hit and Top to a Bottom hit explicitly.
    /// </summary>
    public enum FlipState
    {
        Bottom,
        Top,
        Middle
    }

    public enum Team
    {
        Character,
        Enemy,
    }

    /// <summary>
    /// Death is terminal for the CurrentState setter. Once set, only Resurrect and OnStoringInPool
    /// leave it, because they write the backing field directly.
    /// </summary>
    public enum UnitState
    {
        WaitForWalk,
        WalkToCharacter,
        StepBack,
        Attack,
        PostAction,
        Block,
        Idle,
        Death,
        Stun,
        Flip,
        Hurt,
        ThrowProjectile,
        Disappear,
        Jump,
        SpecialBuff,
        Buff,
        Warming,
        StandUp,
    }

    public enum IntermediateDeathAnimationType
    {
        damage_slow_top,
        damage_slow_middle,
        damage_slow_bottom,
    }

    /// <summary>
    /// Its member count is the range for random block choices in Block, SimpleBlock and
    /// GetBlockType.
    /// </summary>
    public enum BlockType
    {
        pose01_block_middle_bottom,
        pose01_block_top_middle,
    }

    public enum UnitType
    {
        Ninja,
        SubBoss,
        Boss,
        Character,
        BossPrefab
    }

    public enum WarmingType
    {
        intro_1,
        intro_2,
        intro_3,
        win_1,
        win_2,
    }

    /// <summary>
    /// OnHurtAnimtion turns each value into the matching HurtBottom, HurtMiddle or HurtTop FX
    /// event.
    /// </summary>
    public enum HurtType
    {
        damage_bottom,
        damage_middle,
        damage_top,
    }

    public enum OtherAnimationsType
    {
        resurrection,
        dressed,
        show_finger = 3
    }

    public enum SpecialDeathType
    {
        death_shuriken = 7,
        death_arrow_shot = 8
    }
    
    public enum CriticalHitType
    {
        // katana
        katana_middle_bottom_cut,
        katana_top_cut,
        katana_bottom_cut,
        katana_middle_top_cut,
        katana_top_pierce,
        katana_middle_pierce,
        katana_bottom_pierce,
        // club
        tetsubo_middle,
        tetsubo_bottom,
        // naginata
        naginata_middle_pierce,
        naginata_top_pierce,
        naginata_bottom_pierce,
        naginata_top_cut,
        naginata_middle_top_cut,
        naginata_middle_bottom_cut,
        naginata_bottom_cut,
    }

    public enum BuffState
    {
        WhirlWind,
        WingsOfThePhoenix,
        WinterChill,
        FrostRay,
        Weakness,
        EarthQuake,
        Tornado,
        CorpseThrow,
        SmokeBomb,
        Zombie,
        Hellfire,
    }

    /// <summary>
    /// Values under 100 are the shared hit types. Weapon-specific values sit in higher hundreds,
    /// and the code reduces them with % 100, for example 212 % 100 = 12, which is
    /// pose01_hit_top_06. HitTypeCount counts only the values under 100.
    /// </summary>
    public enum HitType
    {
        // общие
        pose01_hit_top_01,
        pose01_hit_top_02 = 2,
        pose01_hit_top_03 = 4,
        pose01_hit_top_04 = 7,
        pose01_hit_top_05 = 10,
        pose01_hit_top_06 = 12,

        pose01_hit_top_07 = 13, // normal
        pose01_hit_top_08 = 14, // back_flip
        pose01_hit_top_09 = 15, // roll

        pose01_hit_middle_01 = 1,
        pose01_hit_middle_02 = 3,
        pose01_hit_middle_03 = 8,
        pose01_hit_middle_04 = 9,

        pose01_hit_middle_05 = 16, // normal
        pose01_hit_middle_06 = 17, // kick

        pose01_hit_bottom_01 = 5,
        pose01_hit_bottom_02 = 6,
        pose01_hit_bottom_03 = 18, // normal
        pose01_hit_bottom_04 = 19, // inverse_kick

        // меч
        katana_hit_top_01 = 103,
        katana_hit_top_02 = 104,
        katana_hit_top_03 = 112,
        katana_hit_middle_01 = 105,
        katana_hit_middle_02 = 106,
        katana_hit_middle_03 = 113,
        katana_hit_middle_04 = 114,
        katana_hit_bottom_01 = 108,
        katana_hit_bottom_02 = 107,
        katana_hit_bottom_03 = 115,
        katana_hit_top_middle_bottom_01 = 116,
        katana_hit_top_middle_01 = 117,

        // нагината
        naginata_hit_top_01 = 203,
        naginata_hit_top_02 = 204,
        naginata_hit_top_03 = 212,
        naginata_hit_top_04 = 213,
        naginata_hit_middle_01 = 205,
        naginata_hit_middle_02 = 206,
        naginata_hit_middle_03 = 214,
        naginata_hit_middle_04 = 215,
        naginata_hit_bottom_01 = 208,
        naginata_hit_bottom_02 = 207,
        naginata_hit_top_middle_01 = 216,
        naginata_hit_middle_bottom_01 = 217,

        // дубина
        tetsubo_hit_top_01 = 303,
        tetsubo_hit_top_02 = 312,
        tetsubo_hit_top_03 = 313,
        tetsubo_hit_middle_01 = 305,
        tetsubo_hit_middle_02 = 314,
        tetsubo_hit_middle_03 = 315,
        tetsubo_hit_bottom_01 = 308,
        tetsubo_hit_bottom_02 = 316,
        tetsubo_hit_top_middle_bottom_01 = 317,

        // кунаи
        throwing_top = 403,
        throwing_middle = 404,
        throwing_bot = 405,

        // лук
        bow_shot = 501,
    }

    public enum JumpType
    {
        jump_down,
        jump_up,
        jump_down_reverse
    }
     
    #endregion

    #region Consts and static readonly

    /// <summary>
    /// Counts the HitType members whose value is below 100, which is 19 for the members listed.
    /// SetRandomHitAnimation uses it as the exclusive upper bound for a fallback hit type.
    /// </summary>
    public static readonly int HitTypeCount = Enum.GetValues(typeof(HitType)).Cast<int>().Count(a => a < 100);

    #endregion
    
    #region Fields and Properties

    /// <summary>
    /// Hashed once per instance. The names must match the parameters of the Animator controller, or
    /// the SetInteger, SetFloat and SetTrigger calls have no effect.
    /// </summary>
    public readonly int MainAnimationStateNameHash = Animator.StringToHash("MainState");
    public readonly int StateTypeNameHash = Animator.StringToHash("StateType");
    public readonly int WalkSpeedNameHash = Animator.StringToHash("WalkSpeed");
    public readonly int TriggerNameHash = Animator.StringToHash("Trigger");


    public abstract float PostActionWaitDuration { get; }
    public abstract float HurtStateDuration { get; }
    public abstract float AttackSlideDuration { get; }
    public abstract float HurtSlideDuration { get; }
    public abstract float HurtSlideDistance { get; }
    public abstract float FlipDistance { get; }
    public abstract bool IsBeenVisibleOnTheScene { get; }
    public abstract float TimeToFlip { get; }

    public abstract void InitProfile(IObjectProfile profile);

    /// <summary>
    /// The unit being flipped over. Flip sets it; the PostAction branch of UpdateState clears it
    /// after a flip, and OnStoringInPool clears it too. The CurrentState setter and ApplyState
    /// compare positions against it.
    /// </summary>
    protected Unit FlipOpponent;

    /// <summary>
    /// Added to Velocity only while HurtSlideTimer is positive. SlideOnHurt sets both.
    /// </summary>
    public Vector3 HurtSlideVelocity { get; protected set; }
    /// <summary>
    /// Added to Velocity while an Opponent is set or AttackSlideTimer is positive. Clearing
    /// Opponent resets it to zero.
    /// </summary>
    public Vector3 AttackSlideVelocity { get; protected set; }
    public float AttackSlideTimer { get; protected set; }
    public float HurtSlideTimer { get; protected set; }
    /// <summary>
    /// Set once ApplyState sees that the unit no longer faces its FlipOpponent, which means it has
    /// passed over it.
    /// </summary>
    public virtual bool IsFlipTargetCrossed { get; protected set; }
    /// <summary>
    /// Counts down in the PostAction branch of UpdateState. At zero or below the unit returns to
    /// Idle.
    /// </summary>
    public float PostActionTimer { get; set; }

    /// <summary>
    /// The logical main state last requested, before any weapon remapping. SetAnimationNonExchanged
    /// compares it with CurStateType to skip repeat requests.
    /// </summary>
    public Unit.MainAnimationState CurAnimationState
    {
        get { return _curAnimationState; }
        set { _curAnimationState = value; }
    }

    /// <summary>
    /// While true, SetAnimationNonExchanged returns false and leaves the Animator untouched.
    /// </summary>
    public bool LockAnimationChange { get; set; }
    public abstract UnitType Type { get; }

    public IEnumerable<HitPointFx> HitPointEffects
    {
        get { return _hitPointEffects; }
    }

    public abstract TrailProfile TrailMap { get; }
    public float SpawTime { get; set; }
    public WeaponAttachPoint[] WeaponAttachPoints { get; protected set; }
    public Unit OpponentForBlock { get; protected set; }
    public HitReactionMapProfileDictionary HitReactionMap { get; set; }
    /// <summary>
    /// Base hit type of the last chosen hit (hitState % 100). Opponents read it in Block, Hurt and
    /// Die to pick their reaction from the hit reaction map.
    /// </summary>
    public Unit.HitType LastHitType { get; private set; }
    /// <summary>
    /// Full hit value before the % 100 reduction. Block tries this value first, then LastHitType.
    /// </summary>
    public Unit.HitType LastExchangedHitType { get; private set; }
    public Unit.FlipState CurrentFlipState { get; private set; }

    public virtual Vector3 Velocity { get; protected set; }

    public FxMap FxEventMap { get; set; }
    /// <summary>
    /// Landing point computed in Flip: start x plus the signed FlipDistance, with the opponent's y
    /// and z. A repeated Flip from Idle right after a flip snaps the unit here.
    /// </summary>
    public Vector3 FlipPoint { get; private set; }

    public UnitBase.Side StartFlipSide { get; private set; }
    public Transform AssTransform { get; private set; }

    public Projectile LastHurtedProjectile { get; protected set; }

    /// <summary>
    /// Default value returned by HitRange. Subclasses may override HitRange itself.
    /// </summary>
    protected float UnitHitRagne = 0.5f;

    public virtual bool IsSubboss
    {
        get { return false; }
    }

    public virtual float MissSlideDistance
    {
        get { return 0f; }
    }

    public virtual float MissSlideDuration
    {
        get { return 0; }
    }

    /// <summary>
    /// Also true for destroyed or inactive objects, so dead and pooled units are both excluded from
    /// the movement update.
    /// </summary>
    public override bool IsDead
    {
        get
        {
            return CurrentState == UnitState.Death || IsDestroyed;
        }
    }

    public abstract float WalkVelocity { get; }
    public abstract AnimationMapProfile AnimationMap { get; }

    public float FlipJumpHeight
    {
        // Gives 0 without an EventTimer, and a height of 0 turns off the jump arc set up in Flip.
        get { return EventTimer == null ? 0 : EventTimer.FlipJumpHeight; }
    }

    /// <summary>
    /// Time.deltaTime scaled by TimeFactor, refreshed at the start of every Update. All slide,
    /// action and post-action timers here count down with it.
    /// </summary>
    public float DeltaTime { get; protected set; }

    public bool IsStun
    {
        get { return (CurrentState == UnitState.Stun); }
    }

    public abstract int MaxHealth { get; set; }
    public abstract float TimeFactor { get; }
    public abstract float ColliderRadius { get; }

    public virtual float HitRange
    {
        get { return UnitHitRagne; }
    }

    public Vector3 AssPos { get; protected set; }

    /// <summary>
    /// A hidden or destroyed unit counts as invisible. SetVisible writes _isVisible.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return _isVisible && !IsDestroyed;
        }
    }

    /// <summary>
    /// Only subclasses write it; SetEnemyHitHints is an empty hook here.
    /// </summary>
    public EnemyHitHint HitHint { get; protected set; }

    /// <summary>
    /// Can be null
    /// </summary>
    [CanBeNull]
    public Weapon BackWeapon
    {
        get { return _backWeapon; }
        // Setting null only empties the slot. A non-null weapon is told it is now the back weapon
        // each time it is assigned.
        set
        {
            _backWeapon = value;
            if (_backWeapon != null)
            {
                _backWeapon.OnSetAsBackWeapon();
            }
        }
    }

    /// <summary>
    /// Can be null
    /// </summary>
    [CanBeNull]
    public virtual Weapon CurrentWeapon
    {
        get { return _currentWeapon; }
        // Any change hides the active trail. Only a change to a different non-null weapon replays
        // an animation, so the weapon's animation remapping applies at once: a random hit in boss
        // fights, Idle for the main character, Walk otherwise. Because _currentWeapon is assigned
        // first, that animation already uses the new weapon. Every non-null assignment, including
        // the same weapon again, calls OnSetAsCurrentWeapon.
        protected set
        {
            if (CurrentWeapon != value)
            {
                HideTrail();
            }
            // Evaluated before the field is overwritten, so it records whether a different,
            // non-null weapon is arriving.
            var changed = _currentWeapon != value && value != null;
            _currentWeapon = value;
        
            if (changed)
            {
                if (Global.Instance.IsBossFight)
                {
                    bool useWeapon, attackingFlipper;
                    SetRandomHitAnimation(out useWeapon, out attackingFlipper);
                }
                else
                {
                    SetAnimation(Global.Instance.Character == this ? MainAnimationState.Idle : MainAnimationState.Walk, 0, true);
                }
            }
            if (_currentWeapon != null)
            {
                _currentWeapon.OnSetAsCurrentWeapon();
            }
        }
    }

    /// <summary>
    /// False only while in Flip with no FlipOpponent. In every other case it returns true.
    /// </summary>
    public bool IsCanInteractOnFlip
    {
        get
        {
            if (CurrentState != UnitState.Flip)
            {
                return true;
            }
            if (FlipOpponent == null)
            {
                return (CurrentState != UnitState.Flip);
            }
            return true;
        }
    }

    public UnitState PrevState
    {
        get { return _prevState; }
        // The side effects run when a Flip or Attack value leaves the previous-state slot,
        // replaced by a different value. The unit then stops being the main character's
        // CurrentFlipper, and its motion effect is stopped. This reads Global.Instance.Character,
        // which must exist.
        private set
        {
            if (_prevState != value)
            {
                if ((_prevState == UnitState.Flip || _prevState == UnitState.Attack))
                {
                    if (Global.Instance.Character.CurrentFlipper == this)
                    {
                        Global.Instance.Character.CurrentFlipper = null;
                    }
                    MotionEffectController.Instance.StopMotionEffect(gameObject);
                }
            }

            _prevState = value;
        }
    }

    public virtual UnitState CurrentState
    {
        get { return _currentState; }
        // Death is terminal. After it is set, every later assignment returns early, including
        // assignments to Death again.
        set
        {
            if (_currentState == UnitState.Death)
            {
                return;
            }

            // Leaving or re-entering Flip while short of the opponent places the unit just past
            // it. The check compares the sign of FlipVelocity.x with the unit's side of the
            // opponent. Example: flipping right with the opponent at x = 2 and the unit at 1.5,
            // the signs differ (+1 and -1), so x becomes 2.05.
            if (CurrentState == UnitState.Flip && FlipOpponent != null)
            {
                if (!Mathf.Approximately(Mathf.Sign(FlipVelocity.x), Mathf.Sign(Pos.x - FlipOpponent.Pos.x)))
                {
                    Pos = Pos.WithX(FlipOpponent.Pos.x + 0.05f * Mathf.Sign(FlipVelocity.x));
                }
            }

            // Puts the unit back at the ground height given by StartCharacterPosition.y when a
            // flip sequence ends. That is the case when Flip goes to anything but PostAction, or
            // when the PostAction that followed a Flip goes to anything but Flip.
            if (CurrentState == UnitState.Flip && value != UnitState.PostAction ||
                CurrentState == UnitState.PostAction && PrevState == UnitState.Flip && value != UnitState.Flip)
            {
                Pos = new Vector3(Pos.x, Global.Instance.StartCharacterPosition.y, Pos.z);
            }
            // Written through the PrevState setter so its flipper and motion effect cleanup runs
            // before the new state is stored.
            PrevState = _currentState;
            _currentState = value;
        }
    }

    /// <summary>
    /// Can be null
    /// </summary>
    public virtual ISceneObject Opponent
    {
        get { return _opponent; }
        // Clearing the opponent also zeroes AttackSlideVelocity, so an unfinished attack slide
        // stops adding to Velocity.
        protected set
        {
            _opponent = value;
            if (_opponent == null)
            {
                AttackSlideVelocity = default(Vector3);
            }
        }
    }

    /// <summary>
    /// Changed only by RemoveHealth (floored at 0), AddHealth (capped at MaxHealth), ResetHealth
    /// and Die in this class.
    /// </summary>
    public int Health { get; private set; }


    public bool IsOnScreen
    {
        // Horizontal test against the main character's x. Example: SceneWidth 10 and
        // ColliderRadius 0.5 mean the unit counts as on screen within 5.5 units.
        get { return Mathf.Abs(Pos.x - Global.Instance.Character.Pos.x) < CombatCamera.Instance.SceneWidth / 2 + ColliderRadius; }
    }

    public override bool IsDestroyed
    {
        // this == null uses Unity's overloaded equality, so an object that Unity has destroyed
        // also reports true. An inactive GameObject reports true as well.
        get { return this == null || gameObject.activeSelf == false; }
    }

    private float _walkAnimationSpeed = 1;
    public float WalkAnimationSpeed
    {
        get
        {
            return _walkAnimationSpeed;
        }
        // SurvivalController may rewrite the value first. The Animator receives it clamped to 0.1
        // to 10, but the stored value is not clamped and multiplies walk and step-back velocity in
        // UpdateVelocity. Example: 20 gives an Animator speed of 10 but 20 times the movement.
        set
        {
            if (SurvivalController.Instance != null)
            {
                value = SurvivalController.Instance.ProcessEnemySpeed(value);
            }

            if (UnitAnimator != null)
            {
                UnitAnimator.SetFloat(WalkSpeedNameHash, Mathf.Clamp(value, 0.1f, 10f));
            }

            _walkAnimationSpeed = value;
        }
    }

    /// <summary>
    /// Another name for WalkAnimationSpeed, so it goes through the same processing and clamping.
    /// </summary>
    public float SkillTimeFactor 
    {
        get { return WalkAnimationSpeed; }
        set { WalkAnimationSpeed = value; }
    }

    /// <summary>
    /// Passed straight to the Body component that Awake looks up or adds, so it must not be used
    /// before Awake.
    /// </summary>
    public bool PlayDustOnDeath
    {
        get { return _body.EnableDust; }
        set { _body.EnableDust = value; }
    }

    public bool LeaveBloodPool
    {
        get { return _body.EnableBloodPool; }
        set { _body.EnableBloodPool = value; }
    }

    public bool IsOpponentFlipping
    {
        get
        {
            var unit = Opponent as Unit;
            return unit != null && unit.CurrentState == UnitState.Flip;
        }
    }

    #endregion

    #region Private fields

    private MainAnimationState _curAnimationState = MainAnimationState.Null;
    private Weapon _currentWeapon;
    /// <summary>
    /// Built lazily on the first trail that has a TrailMap, keyed by buff profile. ToDictionary
    /// throws if CollorExchanges lists the same Buff twice.
    /// </summary>
    private Dictionary<BuffProfile, TrailProfile.ColorExchange> _trailColorExchanges;
    /// <summary>
    /// OnGrabbedFromPool sets it to true in WeaponMode. SetWalkAnimation then uses Run and moves
    /// the held weapon to the back.
    /// </summary>
    public bool RunInsteadOfWalk;

    private Weapon _backWeapon;
    private readonly HashSet<HitPointFx> _hitPointEffects = new HashSet<HitPointFx>();
    /// <summary>
    /// While positive during Flip, Velocity stays zero and UpdateState adds the frame back to
    /// ActionTimer, which pauses the flip clock.
    /// </summary>
    protected float FlipBlendTimer;
    /// <summary>
    /// Countdown shared by flips (TimeToFlip, or 0.6 for the current boss) and stuns. UpdateState
    /// lowers it each frame and keeps it at zero or above.
    /// </summary>
    protected float ActionTimer;
    private UnitState _currentState;
    private UnitState _prevState;

    public bool DisableBoss;
    /// <summary>
    /// Type value of the last applied animation. It starts at -1 so the first request is never
    /// treated as a repeat.
    /// </summary>
    public int CurStateType = -1;

    protected Vector3 FastStepBackVelocity;
    public bool UseFastStepBackVelocity;

    protected Vector3 FlipVelocity;

    public Animator UnitAnimator;

    /// <summary>
    /// Gravity-like acceleration computed in Flip for a top flip. FlipJumpVerticalSpeed is the
    /// matching launch speed.
    /// </summary>
    private float _flipJumpAcceleration;

    public float FlipJumpVerticalSpeed;

    private ISceneObject _opponent;
    private TrailProfile.TrailInfo _lastTrailInfo;
    private FxController.ParticleSystemContainer _trail;
    /// <summary>
    /// The values actually sent to the Animator after remapping. ExchangedAnimationType includes
    /// the exchanger's AnimationTypeAdd, and SetRandomHitAnimation compares against it to avoid
    /// playing the same hit twice in a row.
    /// </summary>
    public int ExchangedAnimationState;
    public int ExchangedAnimationType;
    /// <summary>
    /// Height of the last applied hit. The random height choice never repeats it, and it only
    /// changes when a remapped hit animation is really applied.
    /// </summary>
    private Unit.HitHeight _lastHitHeight;
    /// <summary>
    /// When true, Hurt skips the damage dealer's CommonHit FX once. Hurt resets it on every call.
    /// </summary>
    private bool _blockHurtEffects;
    private Body _body;
    public MaterialHandler MaterialHandler;
    /// <summary>
    /// True when the last hit had no trail or a trail not tagged "CuttingTrail". RandomHit uses it
    /// to choose a stab sound over a slash sound.
    /// </summary>
    private bool _isLastHitPiercing;

    public bool LockState;
    /// <summary>
    /// Makes Init run only once, whether Start or OnUninitializedObjectCreated calls it first.
    /// </summary>
    private bool _isInitialized;

    #endregion

    #region Life cycle

    protected Unit()
    {
        
    }

    /// <summary>
    /// Body and AnimationEventTimer are added when missing. An Animator component is required,
    /// because the next lines use it without a null check.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        MaterialHandler = GetComponent<MaterialHandler>();
        _body = gameObject.GetComponent<Body>();
        if (_body == null)
        {
            _body = gameObject.AddComponent<Body>();
        }
        UnitAnimator = GetComponent<Animator>();
        UnitAnimator.logWarnings = false;

        EventTimer = GetComponent<AnimationEventTimer>();
        if (EventTimer == null)
        {
            EventTimer = gameObject.AddComponent<AnimationEventTimer>();
        }
    }

    /// <summary>
    /// Init must come before PrefabChanged, which reads the FxMap that Init creates. If a weapon is
    /// already held, the current animation is sent again with instantUpdate so the weapon's
    /// remapping applies.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Init();

        if (CurrentWeapon != null)
        {
            SetAnimation(CurAnimationState, CurStateType, true);
        }

        PrefabChanged();
    }

    public AnimationEventTimer EventTimer;
    protected bool _isVisible = true;

    #endregion

    #region Private methods

    private void Init()
    {
        if (_isInitialized)
        {
            return;
        }
        _isInitialized = true;

        // Every unit shares the global hit reaction map, which GetHurtType, GetBlockType and
        // GetDeathType read.
        HitReactionMap = Global.Instance.HitReactionMap;

        FindWeaponAttachPoints();
        // force in prefab
        transform.rotation = Quaternion.Euler(0, 90, 0);
        FxEventMap = GetComponent<FxMap>();
        if (FxEventMap == null)
        {
            FxEventMap = gameObject.AddComponent<FxMap>();
        }
    }

    protected void PrefabChanged()
    {
        AssTransform = FxEventMap.FxPointMap.ContainsKey(FxEventMapProfile.FxPoint.Ass)
            ? FxEventMap.FxPointMap[FxEventMapProfile.FxPoint.Ass].FirstOrDefault()
            : null;

        // Reads Body again with GetComponent, so this also works when Awake had to add the
        // component.
        var unitBody = GetComponent<Body>();
        if (unitBody != null)
        {
            unitBody.PrefabChanged();
        }
    }

    public void ResetHurtSlide()
    {
        HurtSlideTimer = 0;
    }

    protected override void Update()
    {
        // DeltaTime and the Animator speed are refreshed even while paused. Movement and slide
        // timers run only when not paused and not dead. The event timer still runs for dead units,
        // so death animation events still fire.
        base.Update();
        DeltaTime = TimeFactor * Time.deltaTime;
        UpdateAnimationTimeFactor();
        if (Global.Instance.GamePause == false)
        {
            if (!IsDead)
            {
                // Velocity is computed before the position is moved, and the slide timers count
                // down after it, so a slide still moves the unit in its last frame.
                UpdateVelocity();
                UpdatePosition();
                UpdateHurtSlide();
                UpdateAttackSlide();
            }
            EventTimer.CustomUpdate();
        }
    }

    protected override void UpdateCachedPos()
    {
        base.UpdateCachedPos();

        // Position used for effects anchored at the Ass point, falling back to the root position.
        AssPos = AssTransform != null ? AssTransform.position : Pos;
    }

    protected virtual void UpdateVelocity()
    {
        // The state sets the base velocity; attack and hurt slides are added on top. Example:
        // WalkVelocity 2, WalkAnimationSpeed 1.5, facing left gives x = -3. In Flip the unit moves
        // only after FlipBlendTimer has run out and while ActionTimer has time left.
        switch (CurrentState)
        {
            case UnitState.WaitForWalk:
                Velocity = Vector3.zero;
                break;

            case UnitState.WalkToCharacter:
                Velocity = new Vector3(Orientation == Side.Left ? -WalkVelocity : WalkVelocity, 0, 0);
                Velocity *= WalkAnimationSpeed;
                break;

            case UnitState.Flip:
                Velocity = (ActionTimer > 0 && FlipBlendTimer <= 0) ? FlipVelocity : Vector3.zero;
                break;

            case UnitState.StepBack:
                Velocity = UseFastStepBackVelocity
                    ? FastStepBackVelocity
                    : new Vector3(Orientation == Side.Left ? WalkVelocity : -WalkVelocity, 0, 0);
                Velocity *= WalkAnimationSpeed;
                break;

            default:
                Velocity = Vector3.zero;
                break;
        }

        // Attack slide velocity applies while an opponent is set or the slide timer is still
        // positive. A slide with no opponent therefore still moves, for example after Slide or a
        // miss.
        if (Opponent != null || AttackSlideTimer > 0)
        {
            Velocity += AttackSlideVelocity;
        }
        if (HurtSlideTimer > 0)
        {
            Velocity += HurtSlideVelocity;
        }
    }

    public virtual void RotateToSide(Side orientation)
    {
        Orientation = orientation;
        // Mirrors the model through its z scale. With the fixed 90° yaw set in Init, local z
        // points along world x.
        transform.localScale = new Vector3(1f, 1f, orientation == Side.Left ? -1f : 1f);
    }

    public virtual void OrientTo(ISceneObject sceneObject)
    {
        RotateToSide(GetOrientationTo(sceneObject));
    }

    protected virtual void ResetAnimator()
    {
        SetAnimation(MainAnimationState.Idle, 0);
    }

    protected virtual void RandomHit()
    {
        // Lets the current weapon expire first. CurrentWeapon is checked again afterwards because
        // the call may change the slot.
        if (CurrentWeapon != null)
        {
            CurrentWeapon.DropWeaponByExpirition(false);
        }

        // A bow held during PostAction is forced through Idle and a hit-idle clip started at 0.1
        // normalized time, so the following Hit request plays from a known pose.
        if (CurrentWeapon != null && CurrentWeapon.Profile.name.ToUpper().Contains("BOW") &&
            CurrentState == UnitState.PostAction)
        {
            SetAnimation(MainAnimationState.Idle, 0, false);
            UnitAnimator.Play("pose05_hit_idle", -1, 0.1f);
            SetAnimation(MainAnimationState.Hit, 0, false);
        }

        var opponentSceneObject = Opponent as Unit;
        var opponenrProjectile = Opponent as Projectile;

        bool useWeapon, attackingFlipper;
        // The animation is chosen before StartHit so that useWeapon and attackingFlipper are
        // known. Hits on a flipping opponent play no sound.
        SetRandomHitAnimation(out useWeapon, out attackingFlipper);
        StartHit(useWeapon);
        if (attackingFlipper)
        {
            return;
        }

        if (!CriticalDeathController.Instance.AllowSound(this))
        {
            return;
        }

        var enemyWeaponType = CurrentWeapon == null ? Weapon.WeaponType.Unarmed : CurrentWeapon.CurrentType;

        // For melee, the opponent defaults to the main character when none is set. Only a unit
        // other than the main character, or one with a unit opponent, plays sounds here.
        if (opponenrProjectile == null)
        {
            if (Global.Instance.Character != this || opponentSceneObject != null)
            {
                if (opponentSceneObject == null)
                {
                    opponentSceneObject = Global.Instance.Character;
                }
                
                var enemy = opponentSceneObject as Enemy;
                var blockSoundPlayed = false;

                // isLastHit looks at the opponent's action list: true when the opponent's current
                // action is its last one.
                var isLastHit = enemy != null && enemy.Actions.Count == enemy.CurrentActionIdx + 1;
                // If the opponent is the main character, is dead and not a subboss, or is on its
                // last action, no block sound is tried and only the attack sound below plays.
                var isAfterFlipAttack = opponentSceneObject == Global.Instance.Character
                    || opponentSceneObject.IsDead && !opponentSceneObject.IsSubboss || isLastHit;

                if (!isAfterFlipAttack)
                {
                    // "enemyWeaponType" is this unit's weapon and "mainCharacterWeaponType" is the
                    // opponent's. Example: katana (MeleeCutting) against tetsubo (MeleeBlunt)
                    // plays BladeToShaft. Pairs not covered, such as throwing weapons, play no
                    // block sound.
                    var mainCharacterWeaponType = opponentSceneObject.CurrentWeapon == null ? Weapon.WeaponType.Unarmed : opponentSceneObject.CurrentWeapon.CurrentType;

                    if ((enemyWeaponType == Weapon.WeaponType.MeleeCutting || enemyWeaponType == Weapon.WeaponType.MeleePiercing)
                        && (mainCharacterWeaponType == Weapon.WeaponType.MeleeCutting || mainCharacterWeaponType == Weapon.WeaponType.MeleePiercing))
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.BladeToBlade);
                        blockSoundPlayed = true;
                    }
                    else if (
                        ((enemyWeaponType == Weapon.WeaponType.MeleeCutting || enemyWeaponType == Weapon.WeaponType.MeleePiercing) && mainCharacterWeaponType == Weapon.WeaponType.MeleeBlunt)
                        || ((mainCharacterWeaponType == Weapon.WeaponType.MeleeCutting || mainCharacterWeaponType == Weapon.WeaponType.MeleePiercing) && enemyWeaponType == Weapon.WeaponType.MeleeBlunt))
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.BladeToShaft);
                        blockSoundPlayed = true;
                    }
                    else if (enemyWeaponType == Weapon.WeaponType.Unarmed && mainCharacterWeaponType == Weapon.WeaponType.Unarmed)
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.HandToHand);
                        blockSoundPlayed = true;
                    }
                    else if (enemyWeaponType == Weapon.WeaponType.MeleeBlunt && mainCharacterWeaponType == Weapon.WeaponType.MeleeBlunt)
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.ShaftToShaft);
                        blockSoundPlayed = true;
                    }
                    else if (
                        (enemyWeaponType == Weapon.WeaponType.Unarmed && (mainCharacterWeaponType == Weapon.WeaponType.MeleeCutting || mainCharacterWeaponType == Weapon.WeaponType.MeleePiercing))
                        || (mainCharacterWeaponType == Weapon.WeaponType.Unarmed && (enemyWeaponType == Weapon.WeaponType.MeleeCutting || enemyWeaponType == Weapon.WeaponType.MeleePiercing)))
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.HandToBlade);
                        blockSoundPlayed = true;
                    }
                    else if (
                        (enemyWeaponType == Weapon.WeaponType.Unarmed && mainCharacterWeaponType == Weapon.WeaponType.MeleeBlunt)
                        || (mainCharacterWeaponType == Weapon.WeaponType.Unarmed && enemyWeaponType == Weapon.WeaponType.MeleeBlunt))
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)SoundControllerProfile.BlockSounds.HandToShaft);
                        blockSoundPlayed = true;
                    }
                }

                // Fallback attack sound by this unit's own weapon: punch when unarmed, tetsubo for
                // blunt, stab or slash for cutting and piercing, chosen from the last trail.
                if (!blockSoundPlayed)
                {
                    if (CurrentWeapon == null)
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.Punch);
                    }
                    else if (CurrentWeapon.CurrentType == Weapon.WeaponType.MeleeBlunt)
                    {
                        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.Tetsubo);
                    }
                    else if (CurrentWeapon.CurrentType == Weapon.WeaponType.MeleeCutting || CurrentWeapon.CurrentType == Weapon.WeaponType.MeleePiercing)
                    {
                        if (_isLastHitPiercing)
                        {
                            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.Stab);
                        }
                        else
                        {
                            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.Slash);
                        }
                    }
                }
            }
        }
        else
        {
            // touched by projectile
            if (opponenrProjectile != null && opponenrProjectile.Profile.BeatSoundEvent != SoundControllerProfile.BlockSounds.None)
            {
                SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)opponenrProjectile.Profile.BeatSoundEvent);
                if (enemyWeaponType == Weapon.WeaponType.Unarmed)
                {
                    SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.PunchProjectile);
                }
                else if (enemyWeaponType == Weapon.WeaponType.MeleeBlunt)
                {
                    SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.TetsuboProjectile);
                }
                else if (enemyWeaponType == Weapon.WeaponType.MeleeCutting || enemyWeaponType == Weapon.WeaponType.MeleePiercing)
                {
                    SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, _isLastHitPiercing ? (int)SoundControllerProfile.AtackSounds.StabProjectile : (int)SoundControllerProfile.AtackSounds.SlashProjectile);
                }
            }
        }
    }

    protected void SetRandomHitAnimation()
    {
        bool useWeapon, attackingFlipper;
        SetRandomHitAnimation(out useWeapon, out attackingFlipper);
    }

    /// <summary>
    /// Picks a hit animation and sets LastHitType and LastExchangedHitType. useWeapon is false and
    /// attackingFlipper is true when the opponent is a flipping unit.
    /// </summary>
    protected void SetRandomHitAnimation(out bool useWeapon, out bool attackingFlipper)
    {
        var hitState = CurStateType;
        useWeapon = true;
        var opponentSceneObject = Opponent as Unit;
        var opponenrProjectile = Opponent as Projectile;

        attackingFlipper = false;
        HitHeight hitHeight = HitHeight.Top;
        // Against a flipper the hit aims at the other end of its body. A Bottom flip is hit at the
        // Top, Middle at Middle, and Top at the Bottom.
        if (IsOpponentFlipping && opponentSceneObject != null)
        {
            attackingFlipper = true;
            useWeapon = false;
            switch (opponentSceneObject.CurrentFlipState)
            {
                case FlipState.Bottom:
                    hitHeight = HitHeight.Top;
                    break;
                case FlipState.Middle:
                    hitHeight = HitHeight.Middle;
                    break;
                case FlipState.Top:
                    hitHeight = HitHeight.Bottom;
                    break;
            }
        }

        if (useWeapon && CurrentWeapon != null)
        {
            // A ThrowingBig weapon skips the hit selection entirely and leaves LastHitType
            // unchanged.
            if (CurrentWeapon.CurrentType == Weapon.WeaponType.ThrowingBig)
            {
                SetAnimation(MainAnimationState.ThrowHeavyProjectile, 0);
                return;
            }
        }

        var mainState = CurrentWeapon == null ? (int)MainAnimationState.Hit : CurrentWeapon.Exchanger.MainState;
        var wasExchanged = false;

        // Uses the held weapon's exchanger, or else the unarmed exchanger from the Enemy or
        // MainCharacter profile. Without one, the random fallback below is used.
        var hitReactionClub = (CurrentWeapon == null ? null : CurrentWeapon.Exchanger.Profile);
        if (hitReactionClub == null)
        {
            var enemy = this as Enemy;
            var mainCharacter = this as MainCharacter;
            if (enemy != null)
            {
                hitReactionClub = enemy.Profile.CommonProfile.UnarmedExchanger;
            }
            if (mainCharacter != null)
            {
                hitReactionClub = mainCharacter.Profile.UnarmedExchanger;
            }
        }

        if (hitReactionClub != null)
        {
            if (!attackingFlipper)
            {
                // Outside DefenderMode, or for non-projectile opponents, the height is random but
                // never the same as the last applied height. With three heights this takes few
                // loop passes. In DefenderMode the projectile's own height is matched.
                if (DefenderMode.Instance == null || opponenrProjectile == null)
                {
                    var heightTypes = Enum.GetValues(typeof(HitHeight)).Cast<HitHeight>().ToList();
                    do
                    {
                        hitHeight = heightTypes[UnityEngine.Random.Range(0, heightTypes.Count)];
                    } while (hitHeight == _lastHitHeight);
                }
                else
                {
                    hitHeight = opponenrProjectile.CurrentHeightType;
                }
            }

            // Up to 5 attempts, each starting from the same inputs, to get a hit whose type plus
            // AnimationTypeAdd differs from the last one sent to the Animator. After the fifth
            // attempt a repeat is accepted.
            var tryIdx = 0;
            var previousMainState = mainState;
            var prevoiuseHitState = hitState;
            do
            {
                mainState = previousMainState;
                hitState = prevoiuseHitState;
                wasExchanged = hitReactionClub.GetRandomHitAnimationType(hitHeight, ref mainState, ref hitState);
                tryIdx++;
            } while (hitState + hitReactionClub.AnimationTypeAdd == ExchangedAnimationType && tryIdx < 5);
        }

        // Example: hitState 212 stores 212 as LastExchangedHitType and 12 (pose01_hit_top_06) as
        // LastHitType.
        LastExchangedHitType = (HitType)hitState;
        LastHitType = (HitType)(hitState % 100);

        // Without an exchange, a random shared hit type goes through SetAnimation so the weapon
        // can still remap it. Otherwise the exchanger's main state is sent directly, and the
        // height is remembered only if the Animator actually changed.
        if (!wasExchanged)
        {
            SetAnimation(MainAnimationState.Hit, UnityEngine.Random.Range(0, HitTypeCount));
        }
        else
        {
            if (SetAnimationNonExchanged(MainAnimationState.Hit, mainState, hitState))
            {
                _lastHitHeight = hitHeight;
            }
        }
    }

    /// <summary>
    /// Applies only to the main character without a projectile weapon. It places the character on
    /// the side the opponent faces. Example: opponent at x 5 facing Right, distance 1.2, gives x
    /// 6.2.
    /// </summary>
    public void TeleportToOpponent(Unit unitOpponent, float distance)
    {
        if (this == Global.Instance.Character && unitOpponent != null)
        {
            if (CurrentWeapon == null || CurrentWeapon.IsShotsProjectiles == false)
            {
                Pos = Pos.WithX(unitOpponent.Pos.x + distance *
                                (unitOpponent.Orientation == Side.Right ? 1 : -1));
                Velocity = Vector3.zero;
                AttackSlideVelocity = Vector3.zero;
            }
        }
    }

    protected virtual void StartHit(bool useWeaponIfExist = true)
    {
        CurrentState = UnitState.Attack;

        if (useWeaponIfExist)
        {
            ThrowProjectile(true);
        }
    }

    /// <summary>
    /// Can be null:
    /// </summary>
    protected virtual Projectile ThrowProjectile(bool startHit)
    {
        if (CurrentWeapon == null || CurrentWeapon.IsShotsProjectiles == false)
        {
            return null;
        }

        if (CurrentWeapon.IsShotsProjectiles)
        {
            if (CurrentWeapon.CurrentType == Weapon.WeaponType.ThrowingBig)
            {
                SetAnimation(MainAnimationState.ThrowHeavyProjectile, 0);
            }
        }
        return CurrentWeapon.ThrowProjectile(startHit);
    }

    /// <summary>
    /// Does something only in Attack. An Enemy first turns to face the opponent. A unit opponent
    /// takes 1 damage from the main character or from unarmed units and 2 from armed non-main
    /// units. A projectile opponent is destroyed and counts as a hit. The opponent is always
    /// cleared, which also stops the attack slide.
    /// </summary>
    public virtual bool OnHitEvent()
    {
        if (CurrentState != UnitState.Attack)
        {
            return false;
        }
        var result = false;

        if (Opponent != null)
        {
            var enemy = this as Enemy;
            if (enemy != null)
            {
                enemy.MainOrientation = enemy.GetOrientationTo(Opponent);
                enemy.RotateToSide(enemy.MainOrientation);
            }

            // With startHit false a projectile weapon fires at the moment of impact. Melee and
            // unarmed units get null back and nothing happens.
            ThrowProjectile(false);
            var opponentUnit = Opponent as Unit;
            var opponentProjectile = Opponent as Projectile;
            if (opponentUnit != null)
            {
                var hitType = CurrentWeapon == null ? Scoring.HitType.Unarmed : Scoring.HitType.MeleeWeapon;

                var damage = this is MainCharacter || CurrentWeapon == null ? 1 : 2;
                result = opponentUnit.Hurt(this, damage, hitType);
            }
            else if (opponentProjectile != null)
            {
                opponentProjectile.CallDestroy();
                result = true;
            }
        }

        Opponent = null;
        return result;
    }

    /// <summary>
    /// Called when an animation finishes. Attack, Block, ThrowProjectile and Jump wait
    /// PostActionWaitDuration in PostAction, Hurt waits HurtStateDuration, Flip is left to
    /// UpdateState, and other states go back to Idle.
    /// </summary>
    public virtual void OnAnimationCompleteEvent()
    {
        switch (CurrentState)
        {
            case UnitState.PostAction:
                if (PrevState != UnitState.Flip)
                {
                    ResetAnimator();
                }

                break;

            case UnitState.Flip:
                break;
            
            case UnitState.Attack:
            case UnitState.Block:
            case UnitState.ThrowProjectile:
            case UnitState.Jump:
                CurrentState = UnitState.PostAction;
                PostActionTimer = PostActionWaitDuration;
                break;

            case UnitState.Hurt:
                CurrentState = UnitState.PostAction;
                PostActionTimer = HurtStateDuration;
                break;

            default:
                ResetAnimator();
                break;
        }
    }

    protected virtual void OnAnimationComplete()
    {
    }

    public virtual void OnDeathComplete()
    {
    }

    #endregion

    #region Public methods

    public virtual void Hit(ISceneObject opponent)
    {
        Opponent = opponent;
        RandomHit();
    }

    /// <summary>
    /// The block pose comes from the hit reaction map for the opponent's full hit type, then for
    /// its base type. If neither is mapped, a random pose is used. The opponent also plays its
    /// Block FX.
    /// </summary>
    public virtual void Block(Unit opponent)
    {
        CurrentState = UnitState.Block;
        var blockType = 0;
        if (opponent == null)
        {
            blockType = UnityEngine.Random.Range(0, Enum.GetValues(typeof(BlockType)).Length);
        }
        else
        {
            BlockType blockTypeFromOpponent;
            var blockFromOpponent = GetBlockType(opponent.LastExchangedHitType, out blockTypeFromOpponent)
                || GetBlockType(opponent.LastHitType, out blockTypeFromOpponent);

            blockType = (int)(blockFromOpponent ? blockTypeFromOpponent : (BlockType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(BlockType)).Length));
        }
        SetAnimation(MainAnimationState.Block, blockType);

        if (opponent != null)
        {
            opponent.OnFxEvent(FxEventMapProfile.FxEvent.Block);
        }
    }

    /// <summary>
    /// Same pose choice as Block, but it plays no FX on the opponent.
    /// </summary>
    public void SimpleBlock(Unit opponent)
    {
        CurrentState = UnitState.Block;
        var blockType = 0;
        if (opponent == null)
        {
            blockType = UnityEngine.Random.Range(0, Enum.GetValues(typeof(BlockType)).Length);
        }
        else
        {
            BlockType blockTypeFromOpponent;
            var blockFromOpponent = GetBlockType(opponent.LastExchangedHitType, out blockTypeFromOpponent)
                || GetBlockType(opponent.LastHitType, out blockTypeFromOpponent);

            blockType = (int)(blockFromOpponent ? blockTypeFromOpponent : (BlockType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(BlockType)).Length));
        }
        SetAnimation(MainAnimationState.Block, blockType);
    }

    /// <summary>
    /// Runs once: a unit already in Death returns at once. It turns to the projectile or the
    /// killer, except for the main character in a boss fight.
    /// </summary>
    public virtual void Die(Unit killer, Scoring.HitType? hitType, Projectile projectile = null)
    {
        if (CurrentState == UnitState.Death)
        {
            return;
        }
        if (Global.Instance.Character != this || Global.Instance.IsBossFight == false)
        {
            if (projectile != null)
            {
                RotateToSide(GetOrientationTo(projectile));
            }
            else if (killer != null)
            {
                RotateToSide(GetOrientationTo(killer));
            }
        }
        if (CriticalDeathController.Instance.AllowSound(this))
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, IsSubboss || GameModeController.Instance.CurrentGameMode is BossMode ? (int)SoundControllerProfile.DamageSounds.DeathSubboss : (int)SoundControllerProfile.DamageSounds.Death);
        }
        LastHurtedProjectile = projectile;
        // Death is set before animations and weapons are handled. From here on, other CurrentState
        // assignments have no effect.
        CurrentState = UnitState.Death;
        HurtSlideTimer = 0;
        Health = 0;

        DeathType deathType;
        var bossMode = GameModeController.Instance.CurrentGameMode as BossMode;

        // Priority of the death type: the boss mode's allowed list for enemies, then the
        // projectile's death types, then the killer's last hit through the reaction map, then
        // random. Example for random: 523 % 7 = 5, which is death_middle_fly.
        if (this is Enemy && bossMode != null)
        {
            deathType = bossMode.Profile.AllowedDeathTypes[UnityEngine.Random.Range(0, bossMode.Profile.AllowedDeathTypes.Count)];
        }
        else if (projectile != null && projectile.Profile.DeathTypes.Count != 0)
        {
            deathType = (DeathType)projectile.Profile.DeathTypes[UnityEngine.Random.Range(0, projectile.Profile.DeathTypes.Count)];
        }
        else if (killer != null)
        {
            deathType = GetDeathType(killer.LastHitType);
        }
        else
        {
            deathType = (DeathType)(UnityEngine.Random.Range(0, 1000) % Enum.GetValues(typeof(DeathType)).Length);
        }

        HurtType hurtType;
        switch (deathType)
        {
            case DeathType.death_bottom:
            case DeathType.death_bottom_fly:
                hurtType = HurtType.damage_bottom;
                break;

            case DeathType.death_middle:
            case DeathType.death_middle_fly:
                hurtType = HurtType.damage_middle;
                break;

            default:
                hurtType = HurtType.damage_top;
                break;
        }

        OnHurtAnimtion(hurtType);
        SetAnimation(MainAnimationState.Death, (int)deathType, false);

        // Non-main units lose all weapons when killed by a projectile, or by a killer while
        // KilledEnemiesDropWeaponsAll is false. Otherwise they drop them. The main character only
        // hides its weapons.
        if (Global.Instance.Character != this)
        {
            if (projectile != null || killer != null && !AbstractBuff.KilledEnemiesDropWeaponsAll)
            {
                RemoveAllWeapons();
            }
            else
            {
                DropWeapon();
            }
        }
        else
        {
            if (CurrentWeapon != null)
            {
                CurrentWeapon.SetVisible(false);
            }
            if (BackWeapon != null)
            {
                BackWeapon.SetVisible(false);
            }
        }

        var me = this as Enemy;

        if (me != null)
        {
            QuestSystem.IncProgress(QuestType.Kill);
            QuestSystem.IncProgress(QuestType.KillType, me.Profile.name);

            if (me.Profile.EnemyType == UnitType.SubBoss)
            {
                QuestSystem.IncProgress(QuestType.KillSubBoss);
            }

            // The kill counts as a weapon kill when a projectile has a parent weapon profile, or
            // when the main character holds a weapon. The last quest key joins the enemy and
            // weapon profile names.
            var weaponProfile = projectile != null ? projectile.ParentWeaponProfile : Global.Instance.Character.CurrentWeapon == null ? null : Global.Instance.Character.CurrentWeapon.Profile;
            if (weaponProfile != null)
            {
                QuestSystem.IncProgress(QuestType.KillByWeapon);
                QuestSystem.IncProgress(QuestType.KillTypeByWeapon, me.Profile.name);

                QuestSystem.IncProgress(QuestType.KillByWeaponType, weaponProfile.name);
                QuestSystem.IncProgress(QuestType.KillTypeByWeaponType, me.Profile.name + weaponProfile.name);
            }
        }
    }

    /// <summary>
    /// Starts a flip over the opponent toward a landing point FlipDistance away on the far side.
    /// CurrentState becomes Flip before the animation request, so SetAnimationNonExchanged starts
    /// the flip timer.
    /// </summary>
    public virtual void Flip(Unit opponent, FlipState flipState)
    {
        OrientTo(opponent);
        ResetHitTimers();

        FlipOpponent = opponent;
        // A new flip that starts from Idle right after a flip first snaps the unit to the previous
        // landing point.
        if (CurrentState == UnitState.Idle && PrevState == UnitState.Flip)
        {
            SetAnimation(MainAnimationState.Idle, 0, true);
            Pos = FlipPoint;
        }
        IsFlipTargetCrossed = false;
        CurrentFlipState = flipState;

        var mainCharacter = opponent as MainCharacter;
        if (mainCharacter != null)
        {
            mainCharacter.CurrentFlipper = this;
        }
        // Sets up a jump arc for top flips. a = 8h/T² and v0 = √(2ha) = 4h/T, so the peak comes at
        // T/2. Example: h = 1 and T = 0.5 give a = 32 and v0 = 4.
        if (flipState == FlipState.Top && FlipJumpHeight > 0)
        {
            _flipJumpAcceleration = 8 * FlipJumpHeight / (TimeToFlip * TimeToFlip);
            FlipJumpVerticalSpeed = Mathf.Sqrt(2 * FlipJumpHeight * _flipJumpAcceleration);
        }

        StartFlipSide = GetOrientationTo(opponent);

        var flipDistance = StartFlipSide == UnitBase.Side.Left ? -FlipDistance : FlipDistance;
        FlipPoint = new Vector3(Pos.x + flipDistance, opponent.Pos.y, opponent.Pos.z);
        ActionTimer = TimeToFlip;
        // The speed is derived from TimeToFlip. For the current boss only the flip's duration is
        // replaced by 0.6.
        FlipVelocity = new Vector3(flipDistance / TimeToFlip, 0f, 0f);
        CurrentState = UnitState.Flip;

        if (Global.Instance.CurrentBoss == this)
        {
            ActionTimer = 0.6f;
        }
        
        // Middle flips use the Walk animation, not a Flip animation.
        switch (CurrentFlipState)
        {
            case FlipState.Top:
                var flipType = (UnityEngine.Random.Range(0, 1000) % 2) == 0 ? (int)FlipType.flip_jump_01 : (int)FlipType.flip_jump_02; 
                SetAnimation(MainAnimationState.Flip, flipType, true);
                break;
            case FlipState.Bottom:
                SetAnimation(MainAnimationState.Flip, 0, true);
                break;
            default:
                SetAnimation(MainAnimationState.Walk, 0, true);
                break;
        }
    }

    /// <summary>
    /// Returns whether a hurt animation played, or true when the unit died. Flipping units ignore
    /// the hit and return false. The unit's own pending attack is cancelled by clearing Opponent.
    /// </summary>
    public virtual bool Hurt(Unit damageDealer, int damage, Scoring.HitType? hitType, Projectile projectile = null)
    {
        if (CurrentState == UnitState.Flip)
        {
            return false;
        }

        Opponent = null;
        LastHurtedProjectile = projectile;
        // A melee dealer marked with BlockNextHit is blocked once, which also switches to Block.
        // For other dealers the dealer plays its CommonHit FX.
        if (projectile == null && damageDealer != null && damageDealer == OpponentForBlock)
        {
            Block(damageDealer);
        }
        else if (!_blockHurtEffects && damageDealer != null)
        {
            damageDealer.OnFxEvent(FxEventMapProfile.FxEvent.CommonHit);
        }

        _blockHurtEffects = false;
        SlideOnHurt(damageDealer);

        // A unit in Block takes no damage, except the main character, which always loses health.
        // OpponentForBlock is then cleared, so the block mark covers only one hit.
        if (Global.Instance.Character == this || CurrentState != UnitState.Block)
        {
            RemoveHealth(damage);
        }
        OpponentForBlock = null;

        if (Health <= 0)
        {
            Die(damageDealer, hitType, projectile);
            OnKilledFx();
            return true;
        }

        // Blocked hits and zero damage play no hurt animation. The hurt type comes from the
        // dealer's LastHitType, or is random without a dealer.
        var playHurtAnimation = damage != 0 && !(CurrentState == UnitState.Block);
        if (playHurtAnimation)
        {
            var hurtType = (int) (damageDealer != null ? GetHurtType(damageDealer.LastHitType) : (HurtType)(UnityEngine.Random.Range(0, 1000) % Enum.GetValues(typeof(HurtType)).Length));
            SetAnimation(MainAnimationState.Hurt, hurtType, true);

            OnHurtAnimtion((HurtType) hurtType);
        }

        if (Global.Instance.Character == this)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, 0);
        }

        return playHurtAnimation;
    }

    private void OnKilledFx()
    {
        OnFxEvent(FxEventMapProfile.FxEvent.Killed);
    }

    /// <summary>
    /// Returns true only when the Animator was updated. Locked or missing animators, and repeats of
    /// the same main state and type, return false. Hurt requests always replay.
    /// </summary>
    public virtual bool SetAnimationNonExchanged(MainAnimationState mainState, int exchangedState, int type, bool instantUpdate = false, bool startTimer = true)
    {
        if (LockAnimationChange || UnitAnimator == null)
        {
            return false;
        }
        instantUpdate |= mainState == MainAnimationState.Hurt;
        if (!instantUpdate && CurAnimationState == mainState && CurStateType == type)
        {
            return false;
        }
        // Stores the logical state but sends exchangedState to the Animator. Callers therefore
        // compare against what they asked for, not against the remapped value.
        CurAnimationState = mainState;
        CurStateType = type;

        // TRAILS
        var trailPrefab = GetHitTrailPrefab((int)mainState, type);
        // Only Hit states get a trail; other states hide any trail. When there is no trail, the
        // hit counts as piercing for sound choice.
        ShowTrail(trailPrefab);
        _isLastHitPiercing = trailPrefab == null || trailPrefab.tag != "CuttingTrail";

        ExchangedAnimationState = exchangedState;
        ExchangedAnimationType = type + (CurrentWeapon == null || CurrentWeapon.Exchanger == null ? 0 : CurrentWeapon.Exchanger.AnimationTypeAdd);
        UnitAnimator.SetInteger(MainAnimationStateNameHash, exchangedState);
        UnitAnimator.SetInteger(StateTypeNameHash, type);

        UnitAnimator.SetTrigger(TriggerNameHash);

        if (mainState == MainAnimationState.Death && type == (int)DeathType.death_top_roll && CriticalDeathController.Instance.AllowSound(this))
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, (int)SoundControllerProfile.DamageSounds.DeathBodyFallHeavy);
        }

        // The held weapon is hidden during Flip and Hurt animations and shown during all others.
        if (CurrentWeapon != null)
        {
            var hideWeapon = mainState == MainAnimationState.Flip || mainState == MainAnimationState.Hurt;
            CurrentWeapon.SetVisible(!hideWeapon);
        }

        if (startTimer)
        {
            // Which timer starts: the flip timer while a flip has time left, the projectile's
            // throw event for hits with a projectile weapon, and otherwise the main state's own
            // timer. An Idle request also sets the Idle state.
            if (CurrentState == UnitState.Flip && ActionTimer > 0)
            {
                EventTimer.StartTimer(MainAnimationState.Flip);
            }
            else if (CurrentWeapon != null && mainState == MainAnimationState.Hit && CurrentWeapon.IsShotsProjectiles)
            {
                EventTimer.StartTimer(CurrentWeapon.Profile.Projectile.ThrowEvent);
            }
            else
            {
                if (mainState == MainAnimationState.Idle)
                {
                    CurrentState = UnitState.Idle;
                }
                EventTimer.StartTimer(mainState);
            }
        }

        return true;
    }

    /// <param name="mainState"> Animation will be played again if parameters are different from existed </param>
    public virtual void SetAnimation(MainAnimationState mainState, int type = 0, bool instantUpdate = false)
    {
        var state = (int) mainState;
        if (CurrentWeapon != null)
        {
            var exchanged = CurrentWeapon.GetAnimationExchange(ref state, ref type);
            type = type % 100;
        }

        SetAnimationNonExchanged(mainState, state, type, instantUpdate);
    }

    /// <summary>
    /// Non-Hit states never get a trail. Range(0, 100·n) % n picks one of n prefabs; for n = 3 a
    /// roll of 250 gives index 1.
    /// </summary>
    private GameObject GetHitTrailPrefab(int state, int type)
    {
        if (state != (int)MainAnimationState.Hit)
        {
            return null;
        }
        
        var trailInfo = GetTrailInfo(type);
        if (trailInfo == null || trailInfo.Trails.Count == 0)
        {
            return null;
        }

        var trailsCount = trailInfo.Trails.Count;
        var randomTrailIndex = UnityEngine.Random.Range(0, 100 * trailsCount) % trailsCount;
        return trailInfo.Trails[randomTrailIndex];
    }

    /// <summary>
    /// Walks the trail map in order. A later matching entry replaces an earlier one, and an entry
    /// that needs an active buff and lists the held weapon stops the search. The result is also
    /// cached in _lastTrailInfo for colours and FX swaps.
    /// </summary>
    private TrailProfile.TrailInfo GetTrailInfo(int type)
    {
        var trailMap = TrailMap;
        if (trailMap == null)
        {
            _lastTrailInfo = null;
            return null;
        }

        TrailProfile.TrailInfo firstTrailSuite = null;
        var weaponProfile = CurrentWeapon == null ? null : CurrentWeapon.Profile;
        foreach (var newTrail in trailMap.Trails)
        {
            // A suite matches the weapon when the unit is unarmed and the suite lists no weapons,
            // or when the suite lists the held weapon's profile.
            var isFirstSuite = weaponProfile == null && newTrail.WeaponTypes.Count == 0 || newTrail.WeaponTypes.Contains(weaponProfile);

            // Generic suites, those with no weapon list, are also candidates as long as the
            // current pick needs no buff. A buff-bound pick can only be replaced by a suite that
            // needs the same buff.
            var isFirstSuiteAppropriateToSet = isFirstSuite || (firstTrailSuite == null || firstTrailSuite.RequiredBuff == null) && newTrail.WeaponTypes.Count == 0;
            if (isFirstSuiteAppropriateToSet)
            {
                if (firstTrailSuite == null || firstTrailSuite.RequiredBuff == null || firstTrailSuite.RequiredBuff == newTrail.RequiredBuff)
                {
                    // Hit types in the suite are compared modulo 100, so weapon-specific entries
                    // match the shared type that was passed in.
                    if (newTrail.HitTypes.Exists(t => ((int) t%100) == type))
                    {
                        if (newTrail.RequiredBuff == null || AbstractBuff.AllBuffs.Exists(b => b.BaseProfile == newTrail.RequiredBuff))
                        {
                            firstTrailSuite = newTrail;

                            if (newTrail.RequiredBuff != null && isFirstSuite)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        _lastTrailInfo = firstTrailSuite;

        return firstTrailSuite;
    }

    private void HideTrail()
    {
        if (_trail != null)
        {
            FxController.Instance.RemoveFx(_trail, false);
            _trail = null;
        }
    }

    /// <summary>
    /// Any earlier trail is removed first. The new one is attached at WeaponGeometry when armed or
    /// when the prefab is a particle system, and at UnarmedGeometryTrail otherwise.
    /// </summary>
    private void ShowTrail(GameObject trailPrefab)
    {
        HideTrail();
        if (trailPrefab == null || FxEventMap == null)
        {
            return;
        }

        Transform trailTransform = CurrentWeapon != null || trailPrefab.GetComponent<ParticleSystem>() != null ? FxEventMap.GetTransformByType(FxEventMapProfile.FxPoint.WeaponGeometry) : FxEventMap.GetTransformByType(FxEventMapProfile.FxPoint.UnarmedGeometryTrail);
        if (trailTransform == null)
        {
            return;
        }

        var collectedExclameScale = 1F;

        // Scale grows with the main character's trail escalation index and is capped. Example:
        // index 2, ExcalationScaleAdd 0.25, MaxExcalationScale 1.4 gives 1.5, capped to 1.4.
        var exclationComponent = Global.Instance.Character.FxExcalate;
        if (exclationComponent != null)
        {
            collectedExclameScale = collectedExclameScale +
                exclationComponent.GetExclalationIndex(FxExcalateComponent.ExcalationType.Trail) * TrailMap.ExcalationScaleAdd;
            collectedExclameScale = Mathf.Min(collectedExclameScale, TrailMap.MaxExcalationScale);
        }


        var trailFxInfo = new FxMap.EffectAndTransformInfo
        {
            EffectPrefab = trailPrefab, 
            EffectTransform = trailTransform, 
            InheritRotation = true,
            InheritPosition = true,
            InheritionDuration = 0.1f,
            WarpTarget = TimeWarp.WarpTarget.Effects,
            Important = true
        };

        _trail = FxController.Instance.StartEffect(trailFxInfo, this);

        if (_trail == null)
        {
            return;
        }
        
        // Mesh trails, those without particle systems, get reset rotation, the Dynamics layer and
        // a 3 second timer.
        var isMeshTrail = _trail.Effect.GetComponentInChildren<ParticleSystem>() == null;

        if (isMeshTrail)
        {
            _trail.Effect.transform.localRotation = Quaternion.identity;
            _trail.Effect.SetRendererLayerRecursive(LayerMask.NameToLayer("Dynamics"));
            _trail.Timer = 3f;
        }

        _trail.Effect.transform.localScale = Vector3.one * collectedExclameScale;

        if (TrailMap != null)
        {
            if (_trailColorExchanges == null)
            {
                _trailColorExchanges = TrailMap.CollorExchanges.ToDictionary(ce => ce.Buff);
            }
            // The first running buff that has a colour exchange decides the colours. Otherwise the
            // suite chosen in GetTrailInfo decides, which always precedes this call through
            // GetHitTrailPrefab.
            TrailProfile.ColorExchange colorExchangeBuff = null;
            foreach (var executedBuff in AbstractBuff.ExecutedBuffs)
            {
                if (_trailColorExchanges.ContainsKey(executedBuff.BaseProfile))
                {
                    colorExchangeBuff = _trailColorExchanges[executedBuff.BaseProfile];
                    break;
                }
            }

            var tint = colorExchangeBuff == null ? (_lastTrailInfo.UseCustomColors ? _lastTrailInfo.CustomTintColor : TrailMap.DefaultTintColor) : colorExchangeBuff.TintColor;
            var core = colorExchangeBuff == null ? (_lastTrailInfo.UseCustomColors ? _lastTrailInfo.CustomCoreColor : TrailMap.DefaultCoreColor) : colorExchangeBuff.CoreColor;

            var tintGo = _trail.Effect.transform.FindChild("tint") ?? _trail.Effect.transform; // sword
            var coreGo = _trail.Effect.transform.FindChild("core");
            var tintRenderer = tintGo == null ? null : tintGo.GetComponent<MeshRenderer>();
            var coreRenderer = coreGo == null ? null : coreGo.GetComponent<MeshRenderer>();
            if (tintRenderer != null)
            {
                // Writing to sharedMaterial changes the material asset, so every renderer that
                // shares it changes colour too.
                tintRenderer.sharedMaterial.SetColor("_StaticColor", tint);
            }
            if (coreRenderer != null)
            {
                coreRenderer.sharedMaterial.SetColor("_StaticColor", core);
            }
        }
    }

    /// <summary>
    /// Per-state timers. The final line lowers ActionTimer every frame and keeps it at zero or
    /// above.
    /// </summary>
    protected virtual void UpdateState()
    {
        switch (CurrentState)
        {
            case UnitState.Flip:
                // During the blend the frame is added back before the final subtraction, so the
                // flip clock does not run.
                if (FlipBlendTimer > 0)
                {
                    ActionTimer += DeltaTime;
                    FlipBlendTimer -= DeltaTime;
                }

                // When the flip's time is up, the unit goes to Idle animation and then PostAction,
                // and faces the unit it passed.
                if (ActionTimer <= 0)
                {
                    SetAnimation(MainAnimationState.Idle);
                    CurrentState = UnitState.PostAction;
                    PostActionTimer = PostActionWaitDuration;
                    OrientTo(FlipOpponent);
                }
                break;

            case UnitState.Stun:
                if (ActionTimer <= 0)
                {
                    CurrentState = UnitState.WalkToCharacter;
                }
                break;

            case UnitState.PostAction:
                PostActionTimer -= DeltaTime;

                if (PostActionTimer <= 0)
                {
                    CurrentState = UnitState.Idle;
                    ResetAnimator();
                }

                // After a flip, a FlipOpponent still targeting this unit drops its opponent, this
                // unit drops its own, and the flip link is cleared.
                if (PrevState == UnitState.Flip)
                {
                    if (FlipOpponent != null && FlipOpponent.Opponent == this)
                    {
                        FlipOpponent.ResetOpponent();
                        Opponent = null;
                    }
                    FlipOpponent = null;
                }
                break;

            // Block ends here only in TimedMode once the timer has expired. Otherwise
            // OnAnimationCompleteEvent ends it.
            case UnitState.Block:
                if (TimedMode.Instance != null)
                {
                    if (TimedMode.Instance.IsTimerExpired)
                    {
                        CurrentState = UnitState.Idle;
                        ResetAnimator();
                    }
                }
                break;
        }

        ActionTimer = Mathf.Max(0, ActionTimer - DeltaTime);
    }

    /// <summary>
    /// Requests the animation that matches the state. Identical repeats are skipped in
    /// SetAnimationNonExchanged, so calling this every frame does not restart clips.
    /// </summary>
    protected virtual void ApplyState()
    {
        switch (CurrentState)
        {
            case UnitState.Flip:
                if (FlipOpponent != null && !IsFlipTargetCrossed && Orientation != GetOrientationTo(FlipOpponent))
                {
                    IsFlipTargetCrossed = true;
                }
                break;

            case UnitState.StepBack:
                SetAnimation(MainAnimationState.StepBack, 0);
                break;
            
            case UnitState.WalkToCharacter:
                SetWalkAnimation();
                break;

            case UnitState.Stun:
                SetAnimation(MainAnimationState.Hurt);
                break;

            case UnitState.Disappear:
                SetAnimation(MainAnimationState.Idle);
                break;

            case UnitState.Idle:
                // Idle does not interrupt catch and heavy-throw animations.
                if (CurAnimationState != MainAnimationState.Idle && CurAnimationState != MainAnimationState.CatchProjectile
                        && CurAnimationState != MainAnimationState.ThrowHeavyProjectile)
                {
                    SetAnimation(MainAnimationState.Idle);
                }
                break;
            
            case UnitState.StandUp:
                if (CurAnimationState != MainAnimationState.StandUp)
                {
                    SetAnimation(MainAnimationState.StandUp);
                }
                break;
        }
    }

    /// <summary>
    /// A new stun replaces the remaining time; it is not added to it. The state is assigned only
    /// once so PrevState is not overwritten by Stun.
    /// </summary>
    public virtual void Stun(float time)
    {
        if (CurrentState != UnitState.Stun)
        {
            CurrentState = UnitState.Stun;
        }
        ActionTimer = time;
    }

    /// <summary>
    /// When the attack slide runs out, the opponent is cleared, and that also zeroes
    /// AttackSlideVelocity.
    /// </summary>
    private void UpdateAttackSlide()
    {
        if (AttackSlideTimer > 0)
        {
            AttackSlideTimer -= DeltaTime;
            if (AttackSlideTimer <= 0)
            {
                Opponent = null;
            }
        }
    }

    /// <summary>
    /// Counts down until the timer first drops below zero, then stops. UpdateVelocity adds hurt
    /// slide velocity only while it is positive.
    /// </summary>
    private void UpdateHurtSlide()
    {
        if (HurtSlideTimer < 0)
        {
            return;
        }
        HurtSlideTimer -= DeltaTime;
    }

    /// <summary>
    /// Returns false when the hit lands at once, true when a slide toward the target or a miss
    /// slide starts. With doSlide false the main character is placed at hit distance, and
    /// AttackSlideTimer -1 means no slide time.
    /// </summary>
    public virtual bool SlideAndAttack(ISceneObject opponent, bool doSlide = true, float? customSlideDistance = null)
    {
        var opponentAsUnit = opponent as Unit;
        if (!doSlide)
        {
            TeleportToOpponent(opponentAsUnit, Global.Instance.Character.Profile.HitDistance);
        }
        CurrentState = UnitState.Attack;
        AttackSlideTimer = doSlide ? AttackSlideDuration : -1f;

        var slideDuration = opponent == null ? MissSlideDuration : AttackSlideDuration;
        slideDuration = Mathf.Max(slideDuration, 0.00001f);
        var distance = 0f;
        this.AttackSlideVelocity = default(Vector3);
        if (opponent != null)
        {
            var xDistance = Mathf.Abs(Pos.x - opponent.Pos.x);
            // Only a flipping unit opponent is chased by sliding. Every other target counts as
            // distance 0 and is hit at once.
            if (opponentAsUnit == null || opponentAsUnit.CurrentState != UnitState.Flip)
            {
                xDistance = 0f;
            }

            // An immediate hit runs the hit animation and damage now, then slides to a stop at
            // both collider radii plus 0.2.
            if (xDistance <= 0f)
            {
                this.Hit(opponent);
                this.OnHitEvent();
                Opponent = null;
                Slide(opponent, ColliderRadius + opponent.ColliderRadius + 0.2f);
                return false;
            }

            // Signed toward the target. Example: self at x 0, flipper at x 3, AttackSlideDuration
            // 0.2 gives velocity 15.
            distance = Pos.x - opponent.Pos.x > 0 ? -xDistance : xDistance;
        }
        else
        {
            distance = this.Orientation == Side.Left ? -MissSlideDistance : MissSlideDistance;
        }

        this.RandomHit();
        // A custom distance keeps the chosen direction and replaces only the length.
        if (customSlideDistance != null)
        {
            distance = Mathf.Sign(distance) * customSlideDistance.Value;
        }
        AttackSlideVelocity = doSlide ? new Vector3(distance / slideDuration, 0f, 0f) : default(Vector3);
        return true;
    }

    /// <summary>
    /// Slides so the unit stops stopDistance short of the target. Example: self at 0, target at 5,
    /// stopDistance 1.2 gives a distance of 3.8. Without allowSlideBack, a target already within
    /// stopDistance leaves the state untouched.
    /// </summary>
    public virtual void Slide(ISceneObject target, float stopDistance, bool allowSlideBack = false)
    {
        if (target == null)
        {
            return;
        }
        var myPos = Pos.x;
        var targerPos = target.Pos.x;
        if (!allowSlideBack && Mathf.Abs(targerPos - myPos) < stopDistance)
        {
            return;
        }
        CurrentState = UnitState.Attack;
        AttackSlideTimer = AttackSlideDuration;

        // The duration floor of 0.00001 keeps the division from dividing by zero.
        var slideDuration = Mathf.Max(AttackSlideDuration, 0.00001f);
        var distance = Mathf.MoveTowards(targerPos, myPos, stopDistance) - myPos;

        AttackSlideVelocity = new Vector3(distance / slideDuration, 0f, 0f);
    }

    /// <summary>
    /// Pushes the unit away from the damage dealer. The dealer's orientation toward this unit gives
    /// the sign. The velocity divides by HurtSlideDuration, so that value must be non-zero.
    /// </summary>
    public void SlideOnHurt(Unit opponent)
    {
        if (opponent == null || opponent.IsDestroyed || IsDestroyed)
        {
            return;
        }

        HurtSlideTimer = HurtSlideDuration;
        var opponentSide = opponent.GetOrientationTo(this);
        var distance = opponentSide == UnitBase.Side.Left ? -HurtSlideDistance : HurtSlideDistance;


        HurtSlideVelocity = new Vector3(distance / HurtSlideTimer, 0f, 0f);
    }

    public virtual void OnAnimationHitEvent()
    {
        OnHitEvent();
        ResetHitTimers();
    }

    /// <summary>
    /// A timer of -1 stops the attack slide from counting as active in UpdateVelocity. The event
    /// timer is reset too.
    /// </summary>
    public virtual void ResetHitTimers()
    {
        AttackSlideTimer = -1;
        EventTimer.ResetTimer();
    }

    protected virtual void UpdateAnimationTimeFactor()
    {
        UnitAnimator.speed = TimeFactor;
    }

    /// <summary>
    /// True when the two objects are on opposite sides of this unit, or one is at its x. Example:
    /// dx1 = -2 and dx2 = 3 give -6, which is between.
    /// </summary>
    public bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2)
    {
        var x0 = Pos.x;
        var dx1 = obj1.Pos.x - x0;
        var dx2 = obj2.Pos.x - x0;

        var isBetween = dx1 * dx2 <= 0;
        return isBetween;
    }
    
    public virtual void Attack(ISceneObject opponent, bool doSlide = true)
    {
        Opponent = opponent;
        SlideAndAttack(opponent, doSlide);
    }

    /// <summary>
    /// Marks one opponent whose next melee hit in Hurt is blocked. Hurt clears the mark afterwards.
    /// </summary>
    public virtual void BlockNextHit(Unit opponent)
    {
        OpponentForBlock = opponent;
    }

    /// <summary>
    /// Returns false, with an error log, when there are no attach points of the needed type or no
    /// suitable point. Point priority: one that lists the weapon's profile, then a Default one,
    /// then an untyped one.
    /// </summary>
    public virtual bool AggregateWeapon(Weapon weapon, bool putInHands = false)
    {
        if (WeaponAttachPoints == null)
        {
            FindWeaponAttachPoints();
        }

        if (WeaponAttachPoints == null)
        {
            Debug.LogError("WeaponAttachPoints == null");
            return false;
        }
        var attachType = putInHands
            ? WeaponAttachPoint.PointTypeEnum.Hand
            : WeaponAttachPoint.PointTypeEnum.Spine;
        var attachPoints = WeaponAttachPoints.Where(x => x.PointType == attachType).ToList();

        if (attachPoints.Count == 0)
        {
            Debug.LogError("!attachPoints.Any()");
            return false;
        }

        var attachPoint = attachPoints.FirstOrDefault(x => x.WeaponTypes.Contains(weapon.Profile)) ??
            attachPoints.FirstOrDefault(x => x.Default) ?? attachPoints.FirstOrDefault(x => x.WeaponTypes.Count == 0);
        if (attachPoint == null)
        {
            Debug.LogError("Unit.AggregateWeapon: attachPoint == null. Unit: " + name + "; Weapon: " + weapon + ";");
            return false;
        }

        // Evaluated before the slots change. Only replacing a hand weapon of a different profile
        // with a non-projectile weapon makes the old one throwable.
        var throwPrevious = putInHands && CurrentWeapon != null && !weapon.IsShotsProjectiles && CurrentWeapon.Profile != weapon.Profile &&
            CurrentWeapon.CanThrowOnNewWeapon;
        var weaponForThrow = CurrentWeapon;
        if (putInHands)
        {
            // A melee weapon moves to the back when a projectile weapon arrives. In every other
            // hand swap the old weapon is destroyed.
            if (CurrentWeapon != null && !CurrentWeapon.IsShotsProjectiles && weapon.IsShotsProjectiles)
            {
                MoveCurrentWeaponToBack();
            }
            else if (CurrentWeapon != null)
            {
                CurrentWeapon.CallDestroy();
            }
            // The CurrentWeapon setter replays the idle, walk or hit animation for the new weapon.
            CurrentWeapon = weapon;
        }
        else
        {
            if (BackWeapon != null)
            {
                BackWeapon.CallDestroy();
            }

            BackWeapon = weapon;
        }
        weapon.transform.parent = attachPoint.transform;
        weapon.transform.localScale = new Vector3(1, 1, 1);
        weapon.transform.localPosition = new Vector3();
        // Hand weapons sit with zero rotation. Spine weapons use the rotation stored in their
        // profile.
        weapon.transform.localRotation = Quaternion.Euler(putInHands ? Vector3.zero : weapon.Profile.SpineLocalRotation);

        if (throwPrevious)
        {
            weaponForThrow.MakeThrowable();
        }

        return true;
    }
    
    /// <summary>
    /// Any existing back weapon is destroyed. Without a suitable spine point the held weapon is
    /// destroyed instead. This needs WeaponAttachPoints to be set already.
    /// </summary>
    public virtual void MoveCurrentWeaponToBack()
    {
        if (CurrentWeapon == null)
        {
            return;
        }
        if (BackWeapon != null)
        {
            BackWeapon.CallDestroy();
        }
        var attachPoints = WeaponAttachPoints.Where(x => x.PointType == WeaponAttachPoint.PointTypeEnum.Spine).ToList();
        var attachPoint = attachPoints.FirstOrDefault(x => x.WeaponTypes.Contains(CurrentWeapon.Profile)) ??
            attachPoints.FirstOrDefault(x => x.Default) ?? attachPoints.FirstOrDefault(x => x.WeaponTypes.Count == 0);
        if (attachPoint == null)
        {
            CurrentWeapon.CallDestroy();
            CurrentWeapon = null;
            return;
        }

        CurrentWeapon.transform.parent = attachPoint.transform;
        CurrentWeapon.transform.localScale = new Vector3(1, 1, 1);
        CurrentWeapon.transform.localPosition = Vector3.zero;
        CurrentWeapon.transform.localRotation = Quaternion.identity;
        var newBack = CurrentWeapon;
        // Clearing the hand slot first hides the trail without replaying an animation, because the
        // setter replays only for non-null weapons.
        CurrentWeapon = null;
        BackWeapon = newBack;
    }

    /// <summary>
    /// The reverse of MoveCurrentWeaponToBack, with the same point priority. Assigning
    /// CurrentWeapon here replays the animation for the weapon.
    /// </summary>
    public virtual void MoveBackWeaponToCurrent()
    {
        if (BackWeapon == null)
        {
            return;
        }

        if (CurrentWeapon != null)
        {
            CurrentWeapon.CallDestroy();
        }
        var attachPoints = WeaponAttachPoints.Where(x => x.PointType == WeaponAttachPoint.PointTypeEnum.Hand).ToList();
        var attachPoint = attachPoints.FirstOrDefault(x => x.WeaponTypes.Contains(BackWeapon.Profile)) ??
            attachPoints.FirstOrDefault(x => x.Default) ?? attachPoints.FirstOrDefault(x => !x.WeaponTypes.Any());
        
        if (attachPoint == null)
        {
            BackWeapon.CallDestroy();
            BackWeapon = null;
            return;
        }

        BackWeapon.transform.parent = attachPoint.transform;
        BackWeapon.transform.localScale = new Vector3(1, 1, 1);
        BackWeapon.transform.localPosition = new Vector3();
        BackWeapon.transform.localRotation = Quaternion.identity;
        CurrentWeapon = BackWeapon;
        BackWeapon = null;
    }

    /// <summary>
    /// Gap between the collider edges along x; negative when they overlap. Example: centres 3 apart
    /// with radii 0.5 and 0.7 give 1.8. A null argument logs an error and returns 0.
    /// </summary>
    public float DistanceBetweenColliders([NotNull]ISceneObject sceneObject)
    {
        if (sceneObject == null || this == null)
        {
            Debug.LogError("sceneObject == null || this == null", this);
            return 0;
        }

        var distance = Mathf.Abs(Pos.x - sceneObject.Pos.x) - ColliderRadius - sceneObject.ColliderRadius;
        return distance;
    }

    public static Side InvertSide(Side side)
    {
        return side == Side.Left ? Side.Right : Side.Left;
    }   

    protected void FindWeaponAttachPoints()
    {
        if (WeaponAttachPoints == null)
        {
            // Includes inactive children and is looked up only once, while the array is still
            // null.
            WeaponAttachPoints = GetComponentsInChildren<WeaponAttachPoint>(true);
        }
    }

    public virtual void RemoveAllWeapons()
    {
        if (BackWeapon != null)
        {
            BackWeapon.CallDestroy();
            BackWeapon = null;
        }
        if (CurrentWeapon != null)
        {
            CurrentWeapon.CallDestroy();
            CurrentWeapon = null;
        }
    }

    /// <summary>
    /// With no weapon given, both slots are dropped. With one given, only the slot holding it. The
    /// reference is kept so it can still be destroyed after Drop when destroy is true.
    /// </summary>
    public virtual void DropWeapon(Weapon weapon = null, bool destroy = false)
    {
        if (CurrentWeapon != null)
        {
            if (weapon == null || CurrentWeapon == weapon)
            {
                var weaponRef = CurrentWeapon;
                CurrentWeapon.Drop();
                if (destroy && weaponRef != null)
                {
                    weaponRef.CallDestroy();
                }
                CurrentWeapon = null;
            }
        }
        if (BackWeapon != null)
        {
            if (weapon == null || BackWeapon == weapon)
            {
                var weaponRef = BackWeapon;
                BackWeapon.Drop();
                if (destroy && weaponRef != null)
                {
                    weaponRef.CallDestroy();
                }
                BackWeapon = null;
            }
        }
    }
    
    /// <summary>
    /// Moves by Velocity times DeltaTime. While closing on a live opponent outside flips, and only
    /// if the buffs let enemies hit, it stops at contact and lands the hit instead of passing
    /// through.
    /// </summary>
    public virtual void UpdatePosition()
    {
        if (CurrentState == UnitState.Death)
        {
            return;
        }
        var velocity = Velocity;
        if (Mathf.Abs(velocity.x) > 0.001f)
        {
            var dt = DeltaTime;
            if (Opponent != null && !Opponent.IsDead && !Opponent.IsDestroyed && AbstractBuff.LockEnemiesAny == false && AbstractBuff.EnemiesCanHitAll == true)
            {
                var uOpponent = Opponent as Unit;
                if (uOpponent == null || uOpponent.CurrentState != UnitState.Flip && CurrentState != UnitState.Flip)
                {
                    var xOpponent = Opponent.Pos.x;
                    var xEnemy = Pos.x;
                    var velocityOpponent = Opponent.Velocity;
                    var dstAlreadyClosed = xOpponent - xEnemy;
                    var dtOpponent = Opponent.DeltaTime;
                    var distanceCollider = ColliderRadius + Opponent.ColliderRadius;
                    var colliderDistance = DistanceBetweenColliders(Opponent);

                    // Predicts both x positions one frame ahead. Contact is found when the gap is
                    // within 0.1 now or in the prediction, or when the two would cross.
                    var xOpponentNext = xOpponent + dtOpponent * velocityOpponent.x;
                    var xEnemyNext = xEnemy + velocity.x * dt;

                    var deltaX = xOpponentNext - xEnemyNext;
                    var normalDistanceToStop = Mathf.Abs(deltaX) - distanceCollider;

                    if (colliderDistance <= 0.1f || normalDistanceToStop <= 0.1f || (dstAlreadyClosed * deltaX) <= 0)
                    {
                        AttackSlideTimer = 0;
                        HurtSlideTimer = 0;
                        // Snaps onto the near side of the opponent's predicted position. Example:
                        // self at 0 moving +10 with dt 0.1, opponent at 1.5, radii 0.5 each: the
                        // predicted gap is -0.5, so x becomes 1.5 - 1 = 0.5.
                        var newPosX = xOpponentNext;
                        newPosX += velocity.x < 0 ? distanceCollider : -distanceCollider;
                        Pos = new Vector3(newPosX, Pos.y, Pos.z);

                        AttackSlideVelocity = Vector3.zero;
                        OnHitEvent();
                        return;
                    }
                }
            }

            Pos += velocity * dt;
        }
    }

    /// <summary>
    /// Pausing sets the Animator speed to 0. Resuming restores TimeFactor.
    /// </summary>
    public void SetPause(bool pause)
    {
        if (UnitAnimator == null)
        {
            return;
        }

        if (pause)
        {
            UnitAnimator.speed = 0;
        }
        else
        {
            UnitAnimator.speed = TimeFactor;
        }
    }

    public virtual void SetEnemyHitHints(EnemyHitHint enemyHitHint)
    {
    }

    public virtual void DestroyEnemyHitHints()
    {
    }

    /// <summary>
    /// For the main character, the last trail suite may replace the event with another one before
    /// the FxMap plays it. Other units play the event as given.
    /// </summary>
    public List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowEventExchange = true)
    {
        if (allowEventExchange && this is MainCharacter && _lastTrailInfo != null)
        {
            var hitEffectExchange = _lastTrailInfo.FxExchanges.Find(e => e.NormalEvent == fxEvent);
            if (hitEffectExchange != null)
            {
                fxEvent = hitEffectExchange.ExchangedEvent;
            }
        }

        return FxEventMap.OnEvent(fxEvent);
    }

    /// <summary>
    /// Can not be null!
    /// </summary>
    protected HurtType GetHurtType(HitType hitType)
    {
        // Without a map entry the hurt type is r % 3. Otherwise one reaction for the hit type is
        // picked at random, then one of its hurts by r modulo the count.
        var roundLimiter = 1000; // hard code
        var r = UnityEngine.Random.Range(0, roundLimiter);
        var isHitReactionMapEmpty = HitReactionMap == null || !HitReactionMap.ReactionMap.ContainsKey(hitType);

        if (isHitReactionMapEmpty)
        {
            var hurtTypesCount = Enum.GetValues(typeof(HurtType)).Length;
            return (HurtType)(r % hurtTypesCount);
        }

        var hitReactions = HitReactionMap.ReactionMap[hitType];
        var hitReaction = hitReactions[UnityEngine.Random.Range(0, hitReactions.Count)];
        return hitReaction.Hurts[r % hitReaction.Hurts.Count];
    }

    /// <summary>
    /// Returns false and a random pose when the hit type is not mapped, so Block can try the base
    /// hit type next.
    /// </summary>
    protected bool GetBlockType(HitType hitType, out BlockType blockType)
    {
        var roundLimiter = 1000; // hard code
        var r = UnityEngine.Random.Range(0, roundLimiter);
        var isHitReactionMapEmpty = HitReactionMap == null || !HitReactionMap.ReactionMap.ContainsKey(hitType);

        if (isHitReactionMapEmpty)
        {
            var blockTypesCount = Enum.GetValues(typeof(BlockType)).Length;
            blockType = (BlockType)(r % blockTypesCount);
            return false;
        }

        var hitReactions = HitReactionMap.ReactionMap[hitType];
        var hitReaction = hitReactions[UnityEngine.Random.Range(0, hitReactions.Count)];
        blockType = hitReaction.Blocks[r % hitReaction.Blocks.Count];

        return true;
    }

    /// <summary>
    /// Can not be null!
    /// </summary>
    protected DeathType GetDeathType(HitType hitType)
    {
        var isHitReactionMapEmpty = HitReactionMap == null || !HitReactionMap.ReactionMap.ContainsKey(hitType);
        var tryExitCount = 0;

        if (isHitReactionMapEmpty)
        {
            var dathTypesCount = Enum.GetValues(typeof(DeathType)).Length;
            do
            {
                var deathTypeDef = (DeathType)UnityEngine.Random.Range(0, dathTypesCount);
                if (!(this is MainCharacter) || deathTypeDef != DeathType.death_bottom_fly || dathTypesCount <= 1)
                {
                    return deathTypeDef;
                }
                tryExitCount++;
            } while (tryExitCount < 1000);
        }
        else
        {
            do
            {
                var hitReactions = HitReactionMap.ReactionMap[hitType];
                var hitReaction = hitReactions[UnityEngine.Random.Range(0, hitReactions.Count)];
                var deathType = hitReaction.Deaths[UnityEngine.Random.Range(0, hitReaction.Deaths.Count)];
                if (!(this is MainCharacter) || deathType != DeathType.death_bottom_fly || hitReaction.Deaths.Count <= 1)
                {
                    return deathType;
                }
                tryExitCount++;
            } while (tryExitCount < 1000);
        }
        Debug.LogError("GetDeathType error");
        return DeathType.death_middle;
    }

    public virtual void ApplySpawnEvent([NotNull] SpawnEvent spawnEvent)
    {
    }

    /// <summary>
    /// Stored in a HashSet, so adding the same effect twice keeps one entry.
    /// </summary>
    public void AddHitPoint(HitPointFx hitPoint)
    {
        _hitPointEffects.Add(hitPoint);
    }

    /// <summary>
    /// Plays the hurt FX for the given height. Particle systems in effects whose names contain
    /// "BLOOD" take WeaponMode's blood colour, or the normal blood colour outside that mode.
    /// </summary>
    public void OnHurtAnimtion(HurtType hurtType)
    {
        List<FxController.ParticleSystemContainer> bloodEffects = null;
        switch (hurtType)
        {
            case HurtType.damage_bottom:
                bloodEffects = OnFxEvent(FxEventMapProfile.FxEvent.HurtBottom);
                break;

            case HurtType.damage_middle:
                bloodEffects = OnFxEvent(FxEventMapProfile.FxEvent.HurtMiddle);
                break;

            case HurtType.damage_top:
                bloodEffects = OnFxEvent(FxEventMapProfile.FxEvent.HurtTop);
                break;
        }

        if (bloodEffects != null)
        {
            var color = WeaponMode.Instance != null ? WeaponMode.Instance.Profile.BloodColor : FXBloodSpawner.NormalBloodColor;
            foreach (var bloodEffect in bloodEffects)
            {
                if (bloodEffect.Effect.name.ToUpper().Contains("BLOOD"))
                {
                    var bloodPfxs = bloodEffect.Effect.GetComponentsInChildren<ParticleSystem>(true);
                    foreach (var bloodPfx in bloodPfxs)
                    {
                        bloodPfx.startColor = color;
                    }
                }
            }
        }
    }

    public void ResetOpponent()
    {
        Opponent = null;
    }
    
    /// <summary>
    /// A killer that is not a Unit is passed as null, so the death type comes from random selection
    /// instead of the killer's last hit.
    /// </summary>
    public virtual void DieInstantly(ISceneObject killer, Scoring.HitType? hitType)
    {
        Die(killer as Unit, hitType);
    }

    /// <summary>
    /// Running units stow the held weapon on the back, but only once the Run animation is actually
    /// current.
    /// </summary>
    public void SetWalkAnimation()
    {
        var animType = RunInsteadOfWalk ? MainAnimationState.Run : MainAnimationState.Walk;
        SetAnimation(animType, 0);

        if (CurAnimationState == MainAnimationState.Run && CurrentWeapon != null)
        {
            MoveCurrentWeaponToBack();
        }
    }

    public virtual void SetMaterial(UnitMaterialUtility.MaterialType materialType)
    {
        
    }

    /// <summary>
    /// Only renderers on direct children are switched, not deeper descendants. Showing the unit
    /// also lets the model customizer re-initialise itself.
    /// </summary>
    public void SetVisible(bool visible)
    {
        _isVisible = visible;
        foreach (Transform child in transform)
        {
            var renderer = child.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.enabled = visible;
            }
        }

        if (visible)
        {
            var customizer = this.GetComponent<Character.ModelCustomizer>();
            if (customizer != null)
            {
                customizer.InitializeCurrent();
            }
        }
    }

    /// <summary>
    /// Writes the backing fields directly, because the CurrentState setter ignores everything after
    /// Death. The setter then runs from Idle with Death recorded as the previous state.
    /// </summary>
    protected void Resurrect()
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.SetVisible(true);
        }
        if (BackWeapon != null)
        {
            BackWeapon.SetVisible(true);
        }
        _currentState = UnitState.Idle;
        _prevState = UnitState.Death;
        CurrentState = UnitState.Idle;
        ResetAnimator();
    }

    [System.Diagnostics.Conditional("DEBUG_LOG")]
    public void DebugLog(String infoStr, params System.Object[] funcParams)
    {
    }

    [System.Diagnostics.Conditional("DEBUG_LOG")]
    public void DebugLog(params System.Object[] funcParams)
    {
    }

    /// <summary>
    /// Resets the combat links, timers and locks for pooling. _currentState is cleared before the
    /// setter call so a pooled dead unit is not held in Death. The unit is parked at y 999 and its
    /// coroutines are stopped.
    /// </summary>
    public override void OnStoringInPool()
    {
        base.OnStoringInPool();

        FlipOpponent = null;
        OpponentForBlock = null;

        _opponent = null;
        LastHurtedProjectile = null;
        AttackSlideTimer = 0;
        HurtSlideTimer = 0;
        IsFlipTargetCrossed = false;
        PostActionTimer = 0;
        LockAnimationChange = false;
        DisableBoss = false;
        _blockHurtEffects = false;
        LockState = false;

        _currentState = UnitState.Idle;

        _curAnimationState = MainAnimationState.Idle;
        CurrentState = UnitState.Idle;
        CurAnimationState = MainAnimationState.Idle;

        Pos = new Vector3(0, 999, 0);

        EventTimer.ResetTimer();

        StopAllCoroutines();
    }

    /// <summary>
    /// Reused units start walking toward the character with the fixed yaw and visible renderers. In
    /// WeaponMode they run.
    /// </summary>
    public override void OnGrabbedFromPool()
    {
        base.OnGrabbedFromPool();

        RunInsteadOfWalk = GameModeController.Instance.CurrentGameMode is WeaponMode;
        SetAnimation(MainAnimationState.Walk, 0);
        CurrentState = UnitState.WalkToCharacter;

        transform.rotation = Quaternion.Euler(0, 90, 0);
        SetVisible(true);
    }

    public override void OnUninitializedObjectCreated()
    {
        base.OnUninitializedObjectCreated();
        Init();
    }

    /// <summary>
    /// Has no effect on dead units, and the result is capped at MaxHealth.
    /// </summary>
    public virtual void AddHealth(int amount)
    {
        if (IsDead)
        {
            return;
        }
        Health = Mathf.Min(MaxHealth, Health + amount);
    }

    /// <summary>
    /// Health never drops below 0. Hurt checks for death right after calling this.
    /// </summary>
    public virtual void RemoveHealth(int amount)
    {
        Health = Mathf.Max(0, Health - amount);
    }

    public void ResetHealth()
    {
        ResetHealth(MaxHealth);
    }

    public virtual void ResetHealth(int health)
    {
        Health = health;
    }

    #endregion
}
