/*
 * A pooled enemy that slides in from the screen edge toward the hero, stops a random distance
 * away, throws its weapon's projectile, puffs smoke and returns itself to the object pool. Init
 * must run after Awake and before Update has anything to work with: it picks an animator state,
 * spawns the weapon, registers the enemy in Global.Instance.Shooters and computes the slide's
 * start and target x. Each Update derives a scaled DeltaTime from TimeFactor, sets the animator
 * speed and re-lerps the position. The private Animation* methods set the thrown and smoke flags
 * and free the object, and OnDisable drops it from the shooter list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public class Shooter: UnitBase, IInteractiveObject, ISceneObject
{
    #region Fx Variables
    public GameObject SmokePrefab;
    public GameObject FastSmokePrefab;
    #endregion

    #region Public Variables
    /// <summary>
    /// Seconds the slide from _startPos to _targetPos takes; _elapsedFlyTime is clamped to the
    /// range 0 to FlyTime.
    /// </summary>
    public float FlyTime = .25f;
    public bool AllowThrowProjectile = true;
    public Unit.HitHeight ThrowProjectileHeight;
    #endregion

    #region Private Variables
    [SerializeField] private Transform _sideWeaponPoint;
    [SerializeField] private Transform _backWeaponPoint;
    private float _elapsedFlyTime;
    /// <summary>
    /// World x where the slide ends: the hero's x plus _characterStopDistance on the enemy's side.
    /// </summary>
    private float _targetPos;
    /// <summary>
    /// World x where the slide begins: the screen edge on the enemy's side of the hero.
    /// </summary>
    private float _startPos;
    private float _characterStopDistance;
    private Animator _animator;
    private Weapon _weapon;
    private EnemyProfile _enemyProfile;
    private Transform _assTransform;
    /// <summary>
    /// Seconds the animator stays frozen, counted down with the scaled DeltaTime.
    /// </summary>
    private float _lockTime;
    #endregion

    /// <summary>
    /// Numeric values are written to the animator's "State" integer.
    /// </summary>
    private enum AnimationType
    {
        back_weapon=0,
        side_weapon_top=1,
        side_weapon_middle=2,
        side_weapon_bottom=3,
    }

    public bool IsProjectileThrown { get; private set; }
    public bool IsSmokeThrown { get; private set; }

    #region Interfaces Implementation
    public float DeltaTime{ get; private set; }
    public float ColliderRadius { get; private set; }
    public FxMap FxEventMap { get; private set; }
    public bool IsBeenVisibleOnTheScene
    {
        get
        {
            return true;
        }
    }

    public float SkillTimeFactor
    {
        get
        {
            return _animator.speed;
        }

        set
        {
            _animator.speed = value;
        }
    }
    public Vector3 Velocity { get; private set; }
    #endregion

    #region IGameObject Implementation
    public EnemyHitHint HitHint
    {
        get
        {
            return null;
        }
    }

    public override bool IsDestroyed
    {
        get
        {
            return IsDead;
        }
    }

    public override bool IsDead
    {
        get
        {
            // Unity's overloaded == makes this true for a destroyed object, and a deactivated
            // pooled object also counts as dead.
            return this == null || !gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Zero while paused or while any executed buff locks enemies, nearly zero while a different
    /// boss is current, otherwise the time-warp factor scaled by the weapon mode, e.g. 0.5 times
    /// 0.8 gives 0.4.
    /// </summary>
    public float TimeFactor
    {
        get
        {
            var global = Global.Instance;
            if (global.GamePause || AbstractBuff.ExecutedBuffs.Exists(b => b.LockEnemies))
            {
                return 0f;
            }

            var boss = global.CurrentBoss;
            if (boss != null && boss != this)
            {
                return 0.0001f;
            }

            var tm = TimeWarpContoller.Instance.EnemyFullTimeFactor;

            if (WeaponMode.Instance != null)
            {
                tm *= WeaponMode.Instance.WeaponModeTimeFactor;
            }

            return tm;
        }
    }

    #region UI implementations
    /// <summary>
    /// The members in this region do nothing or return defaults.
    /// </summary>
    public void InitProfile(IObjectProfile profile)
    {
    }
    public bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2)
    {
        return false;
    }
    public float DistanceBetweenColliders(ISceneObject sceneObject)
    {
        return 0f;
    }

    public void SetPause(bool pause)
    {
    }
    public void SetEnemyHitHints(EnemyHitHint enemyHitHint)
    {
    }
    public void DestroyEnemyHitHints()
    {
    }
    #endregion

    public List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowFxExchange = true)
    {
        return null;
    }

    public void DieInstantly(ISceneObject killer, Scoring.HitType? hitType)
    {
    }

    public void SetMaterial(UnitMaterialUtility.MaterialType materialType)
    {
    }
    #endregion

    /// <summary>
    /// Caches the rig child used by Kill for its smoke, and adds a MaterialHandler tagged as an
    /// enemy only when none exists.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _assTransform = transform.FindChild("shooter_rig_ass");
        var mh = gameObject.GetComponent<MaterialHandler>();
        if (mh == null)
        {
            gameObject.AddComponent<MaterialHandler>().ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Enemy;
        }
    }

    /// <summary>
    /// A missing weapon profile falls back to the defender mode's enemy weapon; if profiles are
    /// still invalid the object goes back to the pool before it is registered.
    /// </summary>
    public void Init(EnemyProfile enemyProfile, WeaponProfile weaponProfile)
    {
        if (weaponProfile == null && DefenderMode.Instance != null)
        {
            weaponProfile = DefenderMode.Instance.Profile.EnemyWeaponType;
        }

        if (enemyProfile == null || weaponProfile == null || weaponProfile.Projectile == null)
        {
            Debug.LogError("Shooter.Init error");
            ObjectPool.FreeObject(gameObject);
            return;
        }

        _enemyProfile = enemyProfile;

        _animator = GetComponent<Animator>();
        var weaponAnimationType = AnimationType.back_weapon;

        if (weaponProfile.WeaponType == Weapon.WeaponType.ThrowingBig)
        {
            weaponAnimationType = AnimationType.back_weapon;
        }
        else
        {
            // The integer overload of Random.Range excludes the upper bound, so 0, 1 and 2 are
            // equally likely; ThrowingBig weapons always use the back pose.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    weaponAnimationType = AnimationType.side_weapon_top;
                    break;
                case 1:
                    weaponAnimationType = AnimationType.side_weapon_middle;
                    break;
                case 2:
                    weaponAnimationType = AnimationType.side_weapon_bottom;
                    break;
            }
        }

        _animator.SetInteger("State", (int)weaponAnimationType);

        // Spawned after the animator state is set and before registration.
        _weapon = Weapon.SpawnWeapon(weaponProfile, this);

        Global.Instance.Shooters.Add(this);

        _elapsedFlyTime = 0f;

        IsProjectileThrown = false;
        IsSmokeThrown = false;

        AllowThrowProjectile = true;

        //ThrowProjectileHeight
        {
            // Picks one HitHeight uniformly from every value of the enum.
            var height = Enum.GetValues(typeof(Unit.HitHeight)).Cast<Unit.HitHeight>().ToList();
            ThrowProjectileHeight = height[UnityEngine.Random.Range(0, height.Count)];
        }

        var characterPositionX = Global.Instance.Character.Pos.x;
        // Faces the hero, the way its projectile flies. Mathf.Sign returns 1 for zero, so an enemy at
        // exactly the hero's x faces Left.
        Orientation = Mathf.Sign(Pos.x - characterPositionX) > 0f ? UnitBase.Side.Left : UnitBase.Side.Right;

        // Example: hero at x 0, enemy at x 5, screen width 20 and stop distance 4 give a start of
        // 10 and a target of 4; an enemy at x -5 gets -10 and -4.
        var halfScreenWidth = (CombatCamera.Instance.GetScreenWidth(Pos.z) / 2f);
        _startPos = Mathf.Sign(Pos.x - characterPositionX) * halfScreenWidth + characterPositionX;
        _characterStopDistance =
            UnityEngine.Random.Range(_enemyProfile.CommonProfile.MinThrowProjectileDistance, _enemyProfile.CommonProfile.MaxThrowProjectileDistance);
        _targetPos = Mathf.Sign(Pos.x - characterPositionX) * _characterStopDistance + characterPositionX;

        // Mirrors the model on z and turns it 180 degrees so a Right-facing enemy looks the other
        // way.
        transform.localScale = new Vector3(1f, 1f, Orientation == UnitBase.Side.Right ? 1f : -1f);
        transform.localRotation = Quaternion.Euler(0f, Orientation == UnitBase.Side.Right ? 180f : 0f, 0f);

        // With _elapsedFlyTime at zero this places the enemy at _startPos on the first frame.
        UpdatePosition();
    }

    protected override void Update()
    {
        base.Update();

        // Scaled time used by the lock countdown.
        DeltaTime = TimeFactor * Time.deltaTime;

        UpdateAnimatorSpeed();

        UpdatePosition();
    }

    /// <summary>
    /// A running lock wins and freezes the animator; otherwise it follows TimeFactor while a throw
    /// is allowed, and runs at normal speed once it is not.
    /// </summary>
    private void UpdateAnimatorSpeed()
    {
        if (_lockTime > 0f)
        {
            _lockTime -= DeltaTime;
            _animator.speed = 0f;
        }
        else if (AllowThrowProjectile)
        {
            _animator.speed = TimeFactor;
        }
        else
        {
            _animator.speed = 1f;
        }
    }

    private void UpdatePosition()
    {
        var characterPos = Global.Instance.Character.Pos;
        var posX = Pos.x;
        // When the hero comes closer than the stop distance, start and target are rebuilt around
        // the hero's current x; _elapsedFlyTime is not reset, so after the slide has finished the
        // enemy jumps straight to the new target.
        if (Mathf.Abs(characterPos.x - posX) < _characterStopDistance)
        {
            var halfScreenWidth = (CombatCamera.Instance.GetScreenWidth(Pos.z) / 2f);
            _startPos = Mathf.Sign(Pos.x - characterPos.x) * halfScreenWidth + characterPos.x;
            _targetPos = Mathf.Sign(Pos.x - characterPos.x) * _characterStopDistance + characterPos.x;
        }

        // Advances with the time-warp controller's enemy delta rather than this object's
        // DeltaTime; the enemy's z follows the hero's z.
        _elapsedFlyTime = Mathf.Clamp(TimeWarpContoller.Instance.EnemyDeltaTime + _elapsedFlyTime, 0f, FlyTime);
        Pos = new Vector3(Mathf.Lerp(_startPos, _targetPos, _elapsedFlyTime/FlyTime), Pos.y, characterPos.z);
    }

    /// <summary>
    /// Parents ThrowingBig weapons to the back point and all others to the side point, zeroing the
    /// local transform so the weapon sits exactly on that point.
    /// </summary>
    public bool AggregateWeapon([NotNull] Weapon weapon)
    {
        weapon.transform.parent = weapon.CurrentType == Weapon.WeaponType.ThrowingBig ? _backWeaponPoint : _sideWeaponPoint;

        weapon.transform.localScale = Vector3.one;
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;

        return true;
    }

    private void AnimationTouchDown()
    {
    }

    /// <summary>
    /// Spawns the projectile at the enemy's x shifted by the pivot shift toward the facing side, at
    /// the weapon's height and depth, then destroys and clears the weapon so it cannot be thrown
    /// again.
    /// </summary>
    private void AnimationShot()
    {
        if (_weapon != null)
        {
            if (AllowThrowProjectile)
            {
                var pos = new Vector3(Pos.x, _weapon.Pos.y, _weapon.Pos.z);
                float factor = (Orientation == UnitBase.Side.Right) ? _enemyProfile.CommonProfile.ThrowProjectilePivotShift
                                                                       : -_enemyProfile.CommonProfile.ThrowProjectilePivotShift;

                Projectile.SpawnAndThrowProjectile(_weapon.Profile.Projectile, this, new Vector3(pos.x + factor, pos.y, pos.z), _weapon, _weapon.Profile);
                
                _weapon.CallDestroy();
                _weapon = null;
            }
        }
        else
        {
            Debug.LogError("Shooter.AnimationShot(): weapon == null.");
        }
        // Set even when there was no weapon or throwing was not allowed.
        IsProjectileThrown = true;
    }

    /// <summary>
    /// The smoke follows this object's transform; the flag is set even without a prefab.
    /// </summary>
    private void AnimationSmoke()
    {
        if (SmokePrefab != null)
        {
            var effectAndTransform = new FxMap.EffectAndTransformInfo()
            {
                EffectPrefab = SmokePrefab,
                KeepPrefabRotation = true,
                EffectTransform = transform
            };
            FxController.Instance.StartEffect(effectAndTransform, null);
        }

        IsSmokeThrown = true;
    }

    private void AnimationDisappear()
    {
        // Unregisters before returning to the pool.
        Global.Instance.Shooters.Remove(this);
        ObjectPool.FreeObject(gameObject);
    }

    /// <summary>
    /// Guards against Global.Instance being null, keeping the shooter list free of disabled
    /// enemies.
    /// </summary>
    private void OnDisable()
    {
        if (Global.Instance != null)
        {
            Global.Instance.Shooters.Remove(this);
        }
    }

    /// <summary>
    /// Plays the fast smoke at the rig child when both it and the prefab exist, then returns the
    /// enemy to the pool.
    /// </summary>
    public void Kill()
    {
        if (FastSmokePrefab != null && _assTransform != null)
        {
            var effectAndTransform = new FxMap.EffectAndTransformInfo()
            {
                EffectPrefab = FastSmokePrefab,
                KeepPrefabRotation = true,
                EffectTransform = _assTransform
            };
            FxController.Instance.StartEffect(effectAndTransform, null);
        }

        ObjectPool.FreeObject(gameObject);
    }
#region Interacteble object
    public bool IsActive { get; private set; }
    public int AvaliableActionsCount{ get; private set; }
    public bool Interact(MainCharacter character)
    {
        return false;
    }

    public float RecalcTimeToAttack()
    {
        return 0f;
    }
#endregion

    /// <summary>
    /// Restarts the animator freeze at the full profile duration; calling it again resets the
    /// countdown rather than adding to it.
    /// </summary>
    public void StartInstantHitLocker()
    {
        _lockTime = _enemyProfile.CommonProfile.InstantHitLockDuration;
    }
}
