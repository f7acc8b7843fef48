/*
 * Runs one weapon in two modes: lying on the ground where a unit can pick it up, or held by a unit
 * or Shooter. SpawnWeapon takes an instance from the object pool and calls InitProfile, which
 * clears owner and timer state. It then either binds the weapon through AggregateTo or registers
 * it as an interactive object. Drop reverses ownership, places the weapon on the ground and
 * re-registers it once Profile.NoAggregateTimer has passed. Update drops a weapon whose use timer
 * has expired. Animation exchangers are cached in static maps shared by all weapons and keyed by
 * exchange profile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

public class Weapon : WeaponBase<WeaponProfile>
{
    public enum WeaponType
    {
        MeleePiercing = 0,
        MeleeBlunt = 1,
        MeleeCutting = 2,
        Bow = 3,
        ThrowingSmall = 4,
        Unarmed = 5,
        ThrowingBig = 6,
    }

    /// <summary>
    /// Remaining uses; CanHit is true for any nonzero value, and the projectile ThrowProjectile
    /// returns the weapon to the pool once this falls to zero.
    /// </summary>
    public int HitCount { get; set; }

    public float UsingTime { get; set; }

    public int StartHitCount { get; set; }

    public float StartUsingTime { get; set; }

    /// <summary>
    /// Set by AggregateTo for non-projectile weapons in WeaponMode; it stops both hit counting and
    /// the use timer.
    /// </summary>
    public bool InfinityHits;
    /// <summary>
    /// True only for a MainCharacter owner holding a weapon that does not shoot projectiles.
    /// </summary>
    public bool UseTimer { get; private set; }

    /// <summary>
    /// Set by UpdateUsingTime when UsingTime reaches zero, acted on by DropWeaponByExpirition and
    /// cleared again by InitProfile.
    /// </summary>
    public bool IsTimerExpired { get; private set; }

    private FxController.ParticleSystemContainer _activeLyingEffect;

	public WeaponType CurrentType
	{
		get { return Profile.WeaponType; }
    }

    public override bool IsActive
    {
        // True when the weapon has no owner or its owner is dead, which is the state in which it
        // lies on the ground and can be interacted with.
        get { return !Owner || Owner.IsDead; }
    }

    public bool IsShotsProjectiles
    {
        get
        {
            return Profile != null && Profile.Projectile != null;
        }
    }

    public float HitRange
    {
        get { return Profile.HitDistance; }
    }

    public bool IsOnTheGround
    {
        // _groundHeight comes from the start character position in Start, so anything at or below
        // that height counts as grounded.
        get { return transform.position.y <= _groundHeight; }
    }

    public bool CanHit
    {
        get { return HitCount != 0; }
    }

    public bool CanThrowOnNewWeapon
    {
        get { return Profile.ThrowingWeaponProfile != null;  }
    }

    public WeaponAnimationExchangeProfile CustomCharacterExchangeProfile;
    /// <summary>
    /// Both maps are static caches shared by every weapon and keyed by exchange profile; the code
    /// here only adds entries to them. The character map holds exchangers built from
    /// character-specific profiles.
    /// </summary>
    public static readonly Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger> AnimationExchangeMap = new Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger>();
    public static readonly Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger> CharacterExchangeMap = new Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger>();

    private Renderer[] _renderers;
    private float _groundHeight;
    private bool _isVisible;
    private GameObject _hand;
    /// <summary>
    /// Default falling direction; the Velocity getter reports it only while the weapon is unowned
    /// and above ground height.
    /// </summary>
    private Vector3 _velocity = new Vector3(0, -1, 0);

    private WeaponAnimationExchanger _exchanger;
    public WeaponAnimationExchanger Exchanger
    {
        get
        {
            // Built lazily because Profile may not be set yet when this is first read. Start and
            // each new owner's team also rebuild it.
            return _exchanger ?? (_exchanger = GetExchanger());
        }
    }
    private Coroutine _addToInteractiveObjectsCoroutine;

    public override UnityEngine.Vector3 Velocity
    {
        get
        {
            if (Owner) return Vector3.zero;

            return IsOnTheGround ? Vector3.zero : _velocity;
        }
        set { _velocity = value; }
    }

    public bool MasteryBuffApplied;

    /// <summary>
    /// The material target type follows Team as it stands when Awake runs, before any owner is
    /// assigned.
    /// </summary>
    protected override void Awake()
    {
        
        var handler = gameObject.GetComponent<MaterialHandler>();
        if (handler == null)
        {
            handler = gameObject.AddComponent<MaterialHandler>();
        }
        handler.ObjectType = Team == Unit.Team.Character ? CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.PlayerWeapon : CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.EnemyWeapon;
                              
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        _groundHeight = Global.Instance.StartCharacterPosition.y;
        _exchanger = GetExchanger();
    }

    protected override void Update()
    {
        base.Update();
        // Uses the default dropOnlyInIdle, so an expired weapon is only removed once its owner
        // returns to Idle.
        DropWeaponByExpirition();
    }

    /// <summary>
    /// Only bows are hidden while carried on the back; they are shown again by
    /// OnSetAsCurrentWeapon.
    /// </summary>
    public void OnSetAsBackWeapon()
    {
        if(Profile is BowProfile)
        SetVisible(false);
    }

    public void OnSetAsCurrentWeapon()
    {
        if(Profile is BowProfile)
        SetVisible(true);
    }

    /// <summary>
    /// Frees the previous effect first, so only one lying effect is active per weapon. The private
    /// overload then keeps the new effect, unless its GameObject is inactive, in which case it
    /// starts one from the prefab. While an effect is active, the weapon's renderers stay hidden.
    /// </summary>
    public void SetLyingEffect(FxController.ParticleSystemContainer effect)
    {
        if (_activeLyingEffect != null)
        {
            FxController.Instance.RemoveFx(_activeLyingEffect);
            _activeLyingEffect = null;
        }
        _activeLyingEffect = effect;
        SetLyingEffect(true);
    }

    /// <summary>
    /// Returns early when there is no FxController or the weapon has no renderers. An active
    /// (unowned) weapon is snapped to ground height first. Renderers are shown only when no effect
    /// is active or the effect is being turned off. So with a LyingEffectPrefab, on=true hides the
    /// mesh behind the effect, and on=false removes the effect and shows the mesh.
    /// </summary>
    private void SetLyingEffect(bool on)
    {
        if (FxController.Instance == null)
        {
            return;
        }

        if (_renderers == null)
        {
            _renderers = GetComponentsInChildren<Renderer>(true);
        }

        if(_renderers.Length == 0)
        {
            return;
        }
        
        if(IsActive)
        { // Place on the ground
            var pos = transform.position;
            pos.y = _groundHeight;
            transform.position = pos;
        }
        
        if (_activeLyingEffect != null)
        {
            // An inactive effect GameObject means the container no longer drives a live effect, so
            // the reference is dropped and a new one can be started below.
            if (!_activeLyingEffect.Effect.activeSelf)
            {
                _activeLyingEffect = null;   
            }
        }

        if (on && _activeLyingEffect == null && Profile.LyingEffectPrefab != null)
        { // Add lying effect if needed
            _activeLyingEffect = FxController.Instance.StartEffect(Profile.LyingEffectPrefab, this, transform.position, Quaternion.identity);
            if (_activeLyingEffect != null)
            {
                // Marked unlimited so the effect lasts until RemoveFx is called.
                _activeLyingEffect.Unlimited = true;
            }
        }

        if (!on && _activeLyingEffect != null)
        { // Remove effect
            FxController.Instance.RemoveFx(_activeLyingEffect);
            _activeLyingEffect = null;
        }

        if (_activeLyingEffect != null)
        {
            _activeLyingEffect.Effect.transform.position = transform.position;
        }

        SetVisible(_activeLyingEffect == null || !on);
    }

    public void SetVisible(bool on)
    {
        if (_renderers == null)
        {
            _renderers = GetComponentsInChildren<Renderer>(true);
        }

        foreach (var r in _renderers)
        {
            if (r != null)
            {
                r.enabled = on;
            }
        }
    }

    /// <summary>
    /// Only an unowned or dead-owner weapon can be picked up. It is removed from the interactive
    /// set, and any pending delayed re-add is cancelled, before binding, so it cannot be
    /// re-registered while held. If binding fails, the weapon goes back to the pool. On success,
    /// HitCount is set again to Profile.HitCount, overwriting the count AggregateTo left.
    /// </summary>
    public override bool Interact(MainCharacter character)
    {
        if (!IsActive)
        {
            return false;
        }
        foreach (var enemy in Global.Instance.AllInteractiveObjects.OfType<Enemy>())
        {
            enemy.StartInstantHitLocker();
        }
		character.Slide (this, character.Profile.WeaponSlideDistance, false);
        RemoveFromInteractiveObjects();
        if (_addToInteractiveObjectsCoroutine != null)
        {
            StopCoroutine(_addToInteractiveObjectsCoroutine);
            _addToInteractiveObjectsCoroutine = null;
        }

        if( !AggregateTo(character, true))
        {
            CallDestroy();
            return false;
        }
        // The final argument re-applies the character's current animation, so the new weapon's
        // exchanger takes effect immediately.
        character.SetAnimation(character.CurAnimationState, character.CurStateType, true);
        
        HitCount = Profile.HitCount;

        return true;
    }

    /// <summary>
    /// The exchanger is cleared after Team changes, so Exchanger rebuilds it from the map for the
    /// new team. When the unit already holds a weapon with the same profile, the remaining time
    /// stacks: a profile UsingTime of 10 plus 4 left on the held weapon gives 14.
    /// Unit.AggregateWeapon's result is returned. The grab event, freeing of the hand and removal
    /// of the lying effect happen whether or not that call succeeds.
    /// </summary>
    public bool AggregateTo(Unit unit, bool putInHands = false, bool updateTimer = true)
    {
        Team = unit == Global.Instance.Character ? Unit.Team.Character : Unit.Team.Enemy;
        _exchanger = null;
        Owner = unit;
		HitCount = StartHitCount = Mathf.RoundToInt((float)Profile.HitCount);
        if (updateTimer)
        {
            UsingTime = StartUsingTime = Profile.UsingTime; 
            if (unit.CurrentWeapon != null && unit.CurrentWeapon.Profile == Profile)
            {
                UsingTime += unit.CurrentWeapon.UsingTime;
            }
           else if (unit.CurrentWeapon != null && unit.CurrentWeapon.Profile.Projectile != null)
            {
                // The projectile goes toward the side of the unit where the new weapon lies: a
                // weapon x greater than the unit's x gives Right.
                UnitBase.Side side = Pos.x - unit.Pos.x > 0 ? UnitBase.Side.Right : UnitBase.Side.Left;
                var proj = Projectile.SpawnAndThrowProjectile(unit.CurrentWeapon.Profile.Projectile, unit,
                                                unit.CurrentWeapon.Pos, unit.CurrentWeapon, unit.CurrentWeapon.Profile,
                                                side);

            }
        }
		var character = Owner as MainCharacter;
		UseTimer = character != null && !IsShotsProjectiles ;
        // Mastery buffs run after UseTimer and InfinityHits are set, so they see the final flags
        // for this owner.
        InfinityHits = !IsShotsProjectiles && GameModeController.Instance.CurrentGameMode is WeaponMode;
        foreach (var buff in AbstractBuff.AllBuffs.OfType<WeaponMasteryBuff>())
        {
            buff.ProcessWeapon(this);
        }

        if (unit == Global.Instance.Character)
        {
            CombatSceneGuiMap.Instance.SetFlawlessTimer();
        }
        var res = unit.AggregateWeapon(this, putInHands);
        var linker = gameObject.GetComponent<WeaponTransformLinker>();
        // The transform linker is only enabled when the weapon actually went into the hands.
        if (res && putInHands && linker != null)
        {
            linker.enabled = true;
        }

        if (_hand != null)
        {
            ObjectPool.FreeObject(_hand);
            _hand = null;
        }

        EventController.OnWeaponGrabbed(this, unit);
        SetLyingEffect(false);
        return res;
    }

    /// <summary>
    /// A Shooter gets a single-hit, untimed enemy weapon; none of the timer stacking, buffs, hand
    /// or lying-effect handling of the Unit overload applies.
    /// </summary>
    public bool AggregateTo(Shooter owner)
    {
        Owner = owner;
        HitCount = 1;
        UseTimer = false;
        InfinityHits = false;
        Team = Unit.Team.Enemy;
        _exchanger = null;
        return owner.AggregateWeapon(this);
    }
    /// <summary>
    /// Spawns an unowned weapon, which is immediately registered as an interactive object.
    /// </summary>
    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Vector3 startPos)
    {
        return SpawnWeapon(weaponProfile, null, startPos, Quaternion.identity, false);
    }

    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Unit owner, bool putInHand = true)
    {
        return SpawnWeapon(weaponProfile, owner, owner.transform.position, Quaternion.identity, putInHand);
    }

    /// <summary>
    /// Returns null only for a null profile or a failed binding; in the latter case the instance
    /// goes back to the pool and an error is logged. With no owner, or a dead one, the weapon is
    /// registered as interactive at once, without the NoAggregateTimer delay that Drop applies.
    /// </summary>
    [CanBeNull]
    public static Weapon SpawnWeapon([CanBeNull] WeaponProfile weaponProfile, [CanBeNull] Unit owner, Vector3 startPos, Quaternion rotation, bool putInHand)
    {
        if (weaponProfile == null)
        {
            return null;
        }

        // The pool key is "Weapon" followed by the profile name, so every weapon of one profile
        // shares a pool.
        var go = ObjectPool.GetObject("Weapon" + weaponProfile.name, null, weaponProfile.WeaponPrefab, startPos, rotation);
        var weapon = go.GetComponent<Weapon>();

        weapon.InitProfile(weaponProfile);
        if (owner != null && !owner.IsDead && !weapon.AggregateTo(owner, putInHand))
        {
            ObjectPool.FreeObject(go);
            Debug.LogError("owner != null && !weapon.AggregateTo(owner, putInHand)");
            return null;
        }
        if (owner == null || owner.IsDead)
        {
            weapon.AddToInteractiveObjects();
        }

        return weapon;
    }
     
    /// <summary>
    /// A null transform is accepted when an owner is given; the weapon then starts at the world
    /// origin with no rotation.
    /// </summary>
    [CanBeNull]
    public static Weapon SpawnWeapon([CanBeNull] WeaponProfile weaponProfile, [CanBeNull] Unit owner, Transform startTransform, bool putInHands)
    {
        if (weaponProfile == null || (owner == null && startTransform == null))
        {
            return null;
        }

        var startPos = startTransform == null ? default(Vector3) : startTransform.position;
        var startRotation = startTransform == null ? Quaternion.identity : startTransform.rotation;
        return SpawnWeapon(weaponProfile, owner, startPos, startRotation, putInHands);
    }
    
    /// <summary>
    /// Shooter weapons start at height 10, and neither argument is null-checked.
    /// </summary>
    public static Weapon SpawnWeapon([NotNull]WeaponProfile weaponProfile, [NotNull] Shooter owner)
    {
        var go = ObjectPool.GetObject("Weapon" + weaponProfile.name, null, weaponProfile.WeaponPrefab, new Vector3(0,10f,0), Quaternion.identity);
        var weapon = go.GetComponent<Weapon>();

        weapon.InitProfile(weaponProfile);
        if (!weapon.AggregateTo(owner))
        {
            ObjectPool.FreeObject(go);
            Debug.LogError("owner != null && !weapon.AggregateTo(owner, putInHand)");
            return null;
        }

        return weapon;
    }
    
    /// <summary>
    /// Returns null when the weapon has no projectile or no hits left. The hit is only counted for
    /// a MainCharacter owner when the weapon is neither infinite nor timed and startHit is false.
    /// For example, with HitCount 1 the projectile is still spawned, the count drops to 0 and the
    /// weapon returns to the pool.
    /// </summary>
    [CanBeNull]
    public Projectile ThrowProjectile(bool startHit)
    {
        if (!IsShotsProjectiles || HitCount == 0)
        {
            return null;
        }

        var projectile = ThrowProjectile(Profile.Projectile);
        if (!InfinityHits && !UseTimer && !startHit && Owner as MainCharacter)
        {
            --HitCount;
            if (HitCount == 0)
            {
                CallDestroy();
            }
        }
        return projectile;
    }
    
    /// <summary>
    /// Bow arrows start at the profile's ArrowY height instead of the weapon's own height.
    /// </summary>
    private Projectile ThrowProjectile(ProjectileProfile proj)
    {
        var transform = this.transform;
        var startPos = transform.position;

        var bow = Profile as BowProfile;
        if (bow != null)
        {
            startPos.y = bow.ArrowY;
        }

        return Projectile.SpawnAndThrowProjectile(proj, Owner as Unit, startPos, this, Profile);
    }
    
    /// <summary>
    /// The null comparison uses Unity's destroyed-object check. If the weapon overlaps the
    /// character, it is pushed to its own side by the sum of both collider radii. For example, a
    /// weapon at x 3 and a character at x 2 with radii 0.5 and 0.4 gives dir 1, which places the
    /// weapon at x 2.9. Z is aligned with the character.
    /// </summary>
    public void Drop()
    {
        if (this == null)
        {
            return;
        }

        Owner = null;
        transform.parent = null;
        transform.rotation = Quaternion.Euler(-90, 0, 0);
        transform.localScale = new Vector3(1, 1, 1);

        var character = Global.Instance.Character;
        var pos = Pos;
        if (DistanceBetweenColliders(character) < 0)
        { // Place away from character
            float dir = Pos.x - character.Pos.x;
            dir /= Mathf.Abs(dir);
            dir *= (character.ColliderRadius + ColliderRadius);
            pos.x = character.Pos.x + dir;
        }

        transform.position = new Vector3(pos.x, _groundHeight, character.Pos.z);
        // Owner is already null here, so IsActive is true and the lying effect is switched on.
        SetLyingEffect(IsActive);

        if (_addToInteractiveObjectsCoroutine != null)
        {
            StopCoroutine(_addToInteractiveObjectsCoroutine);
            _addToInteractiveObjectsCoroutine = null;
        }
        // Any earlier pending re-add is stopped first, so only one delay runs at a time.
        _addToInteractiveObjectsCoroutine = StartCoroutine(AddToInteractiveObjectsCoroutine());
    }

    /// <summary>
    /// Counts scaled game time from Time.deltaTime, so slowed time lengthens the delay before the
    /// weapon can be picked up again.
    /// </summary>
    private IEnumerator AddToInteractiveObjectsCoroutine()
    {
        var time = 0f;
        while (time < Profile.NoAggregateTimer)
        {
            yield return null;
            time += Time.deltaTime;
        }
        AddToInteractiveObjects();
    }

    /// <summary>
    /// A grabbing hand is taken from the pool if there is none or the held one has been
    /// deactivated, so a hand and the list entry go together. Owned weapons are never added.
    /// </summary>
    private void AddToInteractiveObjects()
    {
        if (!IsActive)
        {
            return;
        }

        if (_hand == null || !_hand.activeSelf)
        {
            _hand = ObjectPool.GetObject(Profile.HandPrefab.name, null, Profile.HandPrefab, Pos, Quaternion.identity);
            _hand.GetComponent<GrabbingHand>().Init(this);
        }

        Global.Instance.AllInteractiveObjects.Add(this);
    }

    private void RemoveFromInteractiveObjects()
    {
        if (_hand != null)
        {
            ObjectPool.FreeObject(_hand);
            _hand = null;
        }
        Global.Instance.AllInteractiveObjects.Remove(this);
    }

    /// <summary>
    /// Returns null whenever the profile has no general AnimationExchanger, even if a character
    /// exchanger exists. For the character team, CustomCharacterExchangeProfile takes precedence
    /// over the profile's CharacterAnimationExchanger. All other cases share the general exchanger.
    /// </summary>
    public WeaponAnimationExchanger GetExchanger()
    {
        if (Profile == null || Profile.AnimationExchanger == null)
        {
            return null;
        }

        var animationExchanger = CustomCharacterExchangeProfile ?? Profile.CharacterAnimationExchanger;
        if (Team == Unit.Team.Character && animationExchanger != null)
        {
            if (!CharacterExchangeMap.ContainsKey(animationExchanger))
            {
                CharacterExchangeMap.Add(animationExchanger, new WeaponAnimationExchanger(animationExchanger));
            }
            return CharacterExchangeMap[animationExchanger];
        }

        if (!AnimationExchangeMap.ContainsKey(Profile.AnimationExchanger))
        {
            AnimationExchangeMap.Add(Profile.AnimationExchanger, new WeaponAnimationExchanger(Profile.AnimationExchanger));
        }
        return AnimationExchangeMap[Profile.AnimationExchanger];
    }

    public bool GetAnimationExchange(ref int mainState, ref int subState)
    {
        if (Profile == null || Profile.AnimationExchanger == null || Exchanger == null)
        {
            return false;
        }
        return Exchanger.GetAnimationExchange(ref mainState, ref subState);
    }
    
    /// <summary>
    /// Counts down by the owner's DeltaTime. It is skipped for infinite or untimed weapons, when
    /// there is no unit owner, once the time has run out, while the spawner clock is at or below
    /// zero, and while the tutorial locks enemies.
    /// </summary>
    public void UpdateUsingTime()
    {
        var owner = Owner as Unit;
        if (InfinityHits || !UseTimer || owner == null || UsingTime <= 0 || EnemySpawner.Instance.CurrentTime <= 0)
            return;
        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
        {
            return;
        }

        UsingTime -= owner.DeltaTime;
        if (UsingTime <= 0)
        {
            IsTimerExpired = true;
        }
    }

    /// <summary>
    /// Owner and the expiry flag are reset before base initialisation, so a pooled instance starts
    /// unowned.
    /// </summary>
    public override void InitProfile(IObjectProfile profile)
    {
        Owner = null;
        IsTimerExpired = false;
        base.InitProfile(profile);
        MasteryBuffApplied = false;
        
        StartCoroutine(SetLyingEffectDelayed()); // Delay needed to position correctly
    }

    /// <summary>
    /// Waits one frame so the lying effect is placed after the weapon's spawn position has been
    /// applied.
    /// </summary>
    private IEnumerator SetLyingEffectDelayed()
    {
        yield return null;
        SetLyingEffect(IsActive);
    }

    /// <summary>
    /// Puts the profile's throwing variant straight into the main character's hands, then returns
    /// this instance to the pool.
    /// </summary>
    public void MakeThrowable()
    {
        SpawnWeapon(Profile.ThrowingWeaponProfile, Global.Instance.Character, true);
        CallDestroy();
        TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.ThrowCurrentWeapon);
        CombatSceneGuiMap.Instance.ShowNotification(Localization.Get("weapon_throw"), Color.white);
    }

    /// <summary>
    /// Does nothing unless the timer has expired and a unit holds the weapon. By default it also
    /// waits until that unit is Idle. After the unit drops the weapon, the weapon returns to the
    /// pool and the flag is cleared.
    /// </summary>
    public void DropWeaponByExpirition(bool dropOnlyInIdle = true)
    {
        var owner = Owner as Unit;
        if (!IsTimerExpired || owner == null || dropOnlyInIdle && owner.CurrentState != Unit.UnitState.Idle)
            return;
        owner.DropWeapon(this);
        CallDestroy();
        IsTimerExpired = false;
    }

    /// <summary>
    /// When Global.Instance is null, the interactive list and hit hints are left untouched.
    /// </summary>
    protected override void OnDisable()
    {
        if (Global.Instance == null)
        {
            return;
        }
        RemoveFromInteractiveObjects();
        DestroyEnemyHitHints();
    }

    public override void DieInstantly(ISceneObject killer, Scoring.HitType? hitType)
    {
        CallDestroy();
    }

    public void CallDestroy()
    {
        ObjectPool.FreeObject(gameObject);
    }

    /// <summary>
    /// Cleanup when the weapon is pooled: the owner drops it, any pending re-add is stopped, and
    /// the lying effect, hand and interactive entry are all removed.
    /// </summary>
    public override void OnStoringInPool()
    {
        var owner = Owner as Unit;
        if (owner != null)
        {
            owner.DropWeapon(this);
        }
        if (_addToInteractiveObjectsCoroutine != null)
        {
            StopCoroutine(_addToInteractiveObjectsCoroutine);
            _addToInteractiveObjectsCoroutine = null;
        }
        SetLyingEffect(false);
        RemoveFromInteractiveObjects();
        _isVisible = true;
        base.OnStoringInPool();
    }

}
