/*
 * Generic base for weapon scene objects that move by their own velocity and take part in
 * interactions and object pooling. Team drives most of their behaviour. It picks the material
 * target type, chooses enemy or character time scaling for movement and particle speed, and
 * decides whether buffs or the instant-hit lock freeze movement. Update keeps particle playback
 * matched to time even while the game is paused, and moves the object only while it is not paused.
 * Subclasses supply Velocity, Interact, DieInstantly and OnDisable, and InitProfile must run
 * before ColliderRadius is read.
 */
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;

public abstract class WeaponBase<T> : MonoBehaviour, IInteractiveObject, IObjectPoolElement where T : WeaponBaseProfile {
    private Unit.Team _team;
    private float _screenHalfDist;
    private float _lockTime;
    /// <summary>
    /// Freeze applied by StartInstantHitLocker to enemy weapons, in the same units as DeltaTime.
    /// </summary>
    private const float LockTimeDuration = 0.75f;
    /// <summary>
    /// Starts as an empty array, so UpdateParticleTime can loop safely before Awake fills it.
    /// </summary>
    private ParticleSystem[] _particles = new ParticleSystem[0];
    private float _skillTimeFactor = 1f;

    public UnitBase Owner { get; protected set; }
    public abstract Vector3 Velocity { get; set; }
    public FxMap FxEventMap { get; private set; }
    public T Profile { get; private set; }
    public EnemyHitHint HitHint { get; protected set; }

    public float SkillTimeFactor {
        get { return _skillTimeFactor; }
        set { _skillTimeFactor = value; }
    }

    public float TimeFactor { 
        // Enemy weapons follow the enemy time warp; weapons of any other team run at factor 1.
        // This value also sets particle playback speed.
        get { return Team == Unit.Team.Enemy ? TimeWarpContoller.Instance.EnemyFullTimeFactor : 1f;}
    }

    public float ColliderRadius {
        // Reads through Profile, so it fails with a null reference until InitProfile has set one.
        get { return Profile.ColliderRadius; }
    }

    public virtual bool IsActive {
        get { return true; }
    }

    public int AvaliableActionsCount {
        get { return 1; }
    }

    public virtual bool IsDead {
        get { return IsDestroyed; }
    }

    public Unit.Team Team {
        get { return _team; }
        // Setting the team also retags the optional MaterialHandler: Character becomes HeroSlash
        // and every other team becomes EnemySlash.
        protected set {
            _team = value;

            var mH = gameObject.GetComponent<MaterialHandler>();
            if (mH != null)
                mH.ObjectType = Team == Unit.Team.Character
                    ? CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.HeroSlash
                    : CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.EnemySlash;
        }
    }

    public Vector3 Pos {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public bool IsDestroyed {
        // this == null uses Unity's overloaded equality, so a destroyed component counts as
        // destroyed, and so does one whose GameObject is merely inactive.
        get { return this == null || gameObject == null || !gameObject.activeSelf; }
    }
    
    public virtual float RecalcTimeToAttack() {
        // Returns -1 unless a subclass overrides it.
        return -1;
    }

    public bool IsBeenVisibleOnTheScene {
        // Visible while the horizontal gap to the character is under half the screen width plus
        // twice the collider radius. For example, a half width of 8 and a radius of 0.5 give a
        // band of 9 units. _screenHalfDist stays 0 until Start runs.
        get { return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) < _screenHalfDist + ColliderRadius * 2; }
    }

    public float DeltaTime {
        // Enemy weapons use the enemy time-warped delta, and all others use the character's delta.
        get { return Team == Unit.Team.Enemy ? TimeWarpContoller.Instance.EnemyFullDeltaTime : TimeWarpContoller.Instance.CharacterDeltaTime; }
    }

    public abstract bool Interact(MainCharacter character);

    protected abstract void OnDisable();

    protected virtual void Awake() {
        // Child particle systems are cached only once here, so ones added later are not
        // time-scaled.
        gameObject.SetRendererLayerRecursive(LayerMask.NameToLayer("Dynamics"));
        _particles = GetComponentsInChildren<ParticleSystem>();
    }

    protected virtual void Start() {
        // Half the camera's screen width at this object's depth; it is computed only once, so
        // later depth or camera changes are not reflected.
        _screenHalfDist = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2;
    }

    protected virtual void OnEnable() {
    }

    protected virtual void Update() {
        // Runs before the pause check, so particle speed keeps tracking TimeFactor while the game
        // is paused.
        UpdateParticleTime();

        if (Global.Instance.GamePause)
            return;

        UpdatePosition();
    }

    private void UpdateParticleTime() {
        foreach (var p in _particles) {
            // Skips particle systems destroyed since Awake cached them.
            if (p != null)
                p.playbackSpeed = TimeFactor;
        }
    }

    protected virtual void UpdatePosition() {
        // While the hit lock runs, each frame uses up time instead of moving. For example, 0.75
        // left with deltas of 0.25 freezes about three frames.
        if (_lockTime > 0) {
            _lockTime -= DeltaTime;
            return;
        }

        // Enemy weapons also hold still while AbstractBuff.LockEnemiesAny is set.
        if (Team == Unit.Team.Enemy && AbstractBuff.LockEnemiesAny)
            return;

        // Moves by velocity times the team's scaled delta.
        transform.position += Velocity * DeltaTime;
    }
    
    public virtual void InitProfile(IObjectProfile profile) {
        // Explicit cast to T, so passing a profile of another type throws InvalidCastException.
        Profile = (T)profile;
    }

    public bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2) {
        float dir1 = Pos.x - obj1.Pos.x;
        float dir2 = Pos.x - obj2.Pos.x;
        // Only x is compared: opposite signs of the two offsets mean this object lies strictly
        // between them. For example, x 5 between 2 and 9 gives 3 * -4 < 0. Sharing an x with
        // either object gives 0, which counts as not between.
        bool isBetween = dir1 * dir2 < 0;

        return isBetween;
    }

    public float DistanceBetweenColliders(ISceneObject sceneObject) {
        float dist = Mathf.Abs(Pos.x - sceneObject.Pos.x);
        // Gap between the collider edges along x, which is negative when they overlap. For
        // example, centres 3 apart with radii 1 and 2.5 give -0.5.
        dist -= ColliderRadius + sceneObject.ColliderRadius;
        return dist;
    }

    public void SetPause(bool pause) {
    }

    public virtual void SetEnemyHitHints(EnemyHitHint enemyHitHint) {
        HitHint = enemyHitHint;
    }

    public void DestroyEnemyHitHints() {
        // Only clears the reference; nothing is called on the hint object itself.
        if (HitHint == null)
            return;

        HitHint = null;
    }

    public List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowFxExchange = true) {
        // Returns null rather than a list, so callers must allow for no effect containers.
        return null;
    }

    public void SetMaterial(UnitMaterialUtility.MaterialType materialType) {
        
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method, argument evaluation included, unless
    /// DEBUG_LOG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LOG")]
    public void DebugLog(string infoStr, params object[] funcParams) {
    }


    [System.Diagnostics.Conditional("DEBUG_LOG")]
    public void DebugLog(params object[] funcParams) {
    }

    public virtual void OnStoringInPool() {
    }

    public virtual void OnGrabbedFromPool() {
        Pos = transform.position;
    }

    public virtual void OnUninitializedObjectCreated() {
    }

    public virtual void StartInstantHitLocker() {
        // Only enemy weapons are frozen, and a repeated call restarts the full 0.75 rather than
        // adding to what is left.
        if (Team == Unit.Team.Enemy)
            _lockTime = LockTimeDuration;
    }

    public abstract void DieInstantly(ISceneObject killer, Scoring.HitType? hitType);
}
