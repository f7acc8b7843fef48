/*
 * Runs one thrown object in the combat scene, from spawn until it goes back to the pool.
 * SpawnAndThrowProjectile takes a prefab instance from the pool and passes it to
 * ThrowAsProjectile, which sets owner, profile and parent weapon and then calls ThrowIt to set
 * side, team, velocity, sounds and, for bouncing profiles, where the next bounce lands. Each frame
 * Update moves and spins it, with UpdatePosition adding a gravity arc for bouncing throws by the
 * character. LateUpdate then sweeps the path since the last check for a hit, which may hurt,
 * rethrow through Reflect and ThrowIt, or end the flight through CallDestroy. The player can fight
 * off or catch enemy projectiles through Interact, and OnDisable resets the per-flight fields so a
 * pooled instance starts over.
 */
using JetBrains.Annotations;
using MoreLinq;
using QuestAndEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Projectile : WeaponBase<ProjectileProfile>
{
    /// <summary>
    /// When set, UpdateCollision passes the target here instead of running damage, scoring, hit
    /// effects and reflection. The projectile is still destroyed afterwards if
    /// DestroyAfterCollision holds. OnDisable clears it.
    /// </summary>
    public Action<ISceneObject> CollidingAction;

    private bool _isReflected;
    /// <summary>
    /// Starts at 1 for the first throw. Reflect adds one before each rethrow, and the value is
    /// compared with MaxBlowThrow and MaxKillThrow. OnDisable resets it to 1.
    /// </summary>
    private int _reflectionCount = 1;

    /// <summary>
    /// Ground marker shown only for projectiles not on the character's team. UpdateHighlight keeps
    /// it under the projectile at the character's height.
    /// </summary>
    private FxController.ParticleSystemContainer _highlight;

    /// <summary>
    /// Offset from the character used while a boss is present. Vector3.zero means it has not been
    /// captured yet, so the next boss-fight frame captures it again.
    /// </summary>
    private Vector3 _distanceToCharacterInSubBossFight;

    /// <summary>
    /// Looping fly sound. It is stopped with fade-out once the projectile is no longer visible, or
    /// when the object is disabled.
    /// </summary>
    private FMOD.Studio.EventInstance _flySoundEvent;

    private int _skipCollisionUpdates = 4;
    private bool _isCallDestroyExecuted;

    /// <summary>
    /// Non-null only when the profile is a BouncingProjectileProfile. It turns on the arc, the
    /// landing targets and the extra distance and height checks.
    /// </summary>
    private BouncingProjectileProfile _bouncingProfile;
    /// <summary>
    /// Enemy or enemy projectile the current bounce aims at. While it lives, UpdateBounceEndPos
    /// moves the landing point onto it.
    /// </summary>
    private ISceneObject _bouncingTarget;
    /// <summary>
    /// The X span between start and end drives speed in UpdateVelocity and the arc in
    /// UpdatePosition; the end Y is where the arc lands.
    /// </summary>
    private Vector3 _bounceEndPos;
    private Vector3 _bounceStartPos;
    /// <summary>
    /// Ground height, sampled from the character's Y in InitProfile.
    /// </summary>
    private float _groundY;
    /// <summary>
    /// Height of the band above the ground in which a bouncing projectile can hit. Targets are
    /// aimed at its middle, 0.35 above the ground.
    /// </summary>
    private const float ColliderHeight = 0.7f; 
    /// <summary>
    /// Set when a bounce aims at empty ground only because no target was found, not because of a
    /// miss roll or the blow limit. Landing then rethrows as a hit rather than as a miss.
    /// </summary>
    private bool _isCompensationBounce;
    private bool _isMissed;
    /// <summary>
    /// After a miss, true means the projectile keeps its side and flies on instead of turning back.
    /// </summary>
    private bool _isBouncingAway;
    /// <summary>
    /// Gap kept between enemy projectiles coming from the same side, measured in distance from the
    /// character.
    /// </summary>
    private const float MinDistanceBetweenProjectiles = 0.5f;
    /// <summary>
    /// X at the last collision check. Together with the current X it gives the swept interval.
    /// </summary>
    private float _oldPosX;
    private Vector3 _bouncingTargetPosAdd;
    /// <summary>
    /// Set for a bounce that flies off after a miss. It turns off collisions and lets
    /// UpdateDistance destroy the projectile.
    /// </summary>
    private bool _isLeaving;
    private const int SkipCollisionsCount = 4;

    /// <summary>
    /// Multiplies Physics.gravity.y for the bounce arc; with default gravity that is about -24.5.
    /// </summary>
    private const float GravityScale = 2.5f;

    public UnitBase.Side FlightSide { get; private set; }

    public override Vector3 Velocity { get; set; }

    [CanBeNull]
    public WeaponProfile ParentWeaponProfile { get; private set; }

    [CanBeNull]
    public Weapon ParentWeapon { get; private set; }

    public Unit.HitHeight CurrentHeightType { get; private set; }

    private bool DestroyAfterCollision
    {
        // Reads _isReflected, which this class only ever resets to false in OnDisable.
        get { return !_isReflected && Profile.DestroyAfterCollision; }
    }

    public override bool IsActive
    {
        // True for every projectile not on the character's team. UpdateChaining uses it.
        get { return Team != Unit.Team.Character; }
    }

    public override bool IsDead
    {
        // An instance that is inactive, as when it sits in the pool, also counts as dead.
        get { return _isCallDestroyExecuted || IsDestroyed || !gameObject.activeSelf; }
    }

    /// <summary>
    /// Must run before ThrowIt, which reads both the bouncing profile and the ground height. With
    /// the character at y = 0, the aim offset becomes (0, 0.35, 0). A profile of any other type
    /// leaves _bouncingProfile null.
    /// </summary>
    public override void InitProfile(IObjectProfile profile)
    {
        _bouncingProfile = profile as BouncingProjectileProfile;
        
        _groundY = Global.Instance.Character.Pos.y;
        _bouncingTargetPosAdd = new Vector3(0f, _groundY + ColliderHeight * 0.5f, 0f);
        
        InteractiveObjectListener.OnInteractiveObjectStarted(this);
        base.InitProfile(profile);
    }

    /// <summary>
    /// Player's response to an enemy projectile. It returns false for the character's own
    /// projectiles and for dead ones. With a ReflectionWeapon the projectile is caught and
    /// destroyed. Otherwise it is fought off: reflect effects face the flight side, an optional
    /// weapon drops, the character attacks it, an optional fight-off effect plays, and an
    /// enemy-death time warp is tried. Both paths count toward the BlockMissile quest.
    /// </summary>
    public override bool Interact(MainCharacter character)
    {
        if (Team == Unit.Team.Character || IsDead)
        {
            return false;
        }

        if (Profile.ReflectionWeapon != null)
        {
            Catch();
            CallDestroy();
        }
        else
        {
            List<FxController.ParticleSystemContainer> fxFromEvent = character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.WeaponReflect);
            foreach (FxController.ParticleSystemContainer ps in fxFromEvent)
            {
                // Stops the effects from following their source, so the placement below stays in
                // place.
                ps.InheritRotation = ps.InheritPosition = false;
                ps.Effect.transform.rotation = Quaternion.Euler(0f, FlightSide == UnitBase.Side.Left ? -90 : 90, 0f);
                ps.Effect.transform.position = Pos;
            }

            if (Profile.DropWeaponProfile != null)
            {
                DropWeapon();
            }

            character.Attack(this, true);

            if (Profile.FightOffEffectPrefab != null)
            {
                var position = Pos;
                Quaternion rotation = Profile.RotateFightOffEffect
                    ? Quaternion.Euler(-90, (FlightSide == UnitBase.Side.Left ? -90 : 90), 0f)
                    : Profile.FightOffEffectPrefab.transform.rotation;
                FxController.Instance.StartEffect(Profile.FightOffEffectPrefab,this, position, rotation);
            }

            Global.Instance.Character.TryStartEnemyDeathTimewarp(this);
        }

        QuestSystem.IncProgress(QuestType.BlockMissile);
        
        return true;
    }

    /// <summary>
    /// Starts a flight or restarts one. ThrowAsProjectile calls it for the first throw and Reflect
    /// calls it for every rethrow, so it can run on a projectile already in flight. Team and side
    /// must be set before UpdateVelocity, which reads both.
    /// </summary>
    public void ThrowIt(UnitBase.Side side, Unit.Team team)
    {
        FlightSide = side;
        Team = team;
        Pos = transform.position;

        // Hit hints are only created for projectiles that can hit the character.
        if (Team != Unit.Team.Character)
        {
            CombatSceneGuiMap.Instance.CreateHitHints(this);
        }

        Global.Instance.AllInteractiveObjects.Add(this);

        if (Profile.SpawnSoundEvent != SoundControllerProfile.AtackSounds.None)
        {
            SoundController.Instance.PlaySound(
                SoundControllerProfile.SoundType.Atack,
                (int)Profile.SpawnSoundEvent);
        }

        // The fly sound depends on the team: character throws and enemy throws use different
        // profile events.
        if (Team == Unit.Team.Character && Profile.FlyFromCharacterSoundEvent != SoundControllerProfile.AtackSounds.None)
        {
            _flySoundEvent = SoundController.Instance.PlaySound(
                SoundControllerProfile.SoundType.Atack,
                (int)Profile.FlyFromCharacterSoundEvent);
        }

        if (Team == Unit.Team.Enemy &&
            Profile.FlyFromEnemySoundEvent != SoundControllerProfile.AtackSounds.None)
        {
            _flySoundEvent = SoundController.Instance.PlaySound(
                SoundControllerProfile.SoundType.Atack,
                (int)Profile.FlyFromEnemySoundEvent);
        }

        UpdateVelocity();

        // The projectile is turned either by a start rotation from the profile or by mirroring the
        // X scale: a Left side keeps 1, a Right side flips to -1.
        if (!Profile.UseScale)
        {
            Quaternion rotation = Quaternion.Euler(side == UnitBase.Side.Left
                ? Profile.LeftStartRotation
                : Profile.RightStartRotation);
            transform.rotation = rotation;
        }
        else
        {
            var scale = new Vector3(side == UnitBase.Side.Left ? 1 : -1, 1f, 1f);
            transform.localScale = scale;
        }

        Global.Instance.AllInteractiveObjects.Add(this);

        // Time warp starts only for a character throw from a weapon whose type is listed by an
        // active WeaponMasteryBuff.
        if (ParentWeaponProfile != null &&
            Team == Unit.Team.Character &&
            AbstractBuff.AllBuffs.Exists(b =>
            {
                var wmb = b as WeaponMasteryBuff;
                return wmb != null && wmb.WeaponTypes.Contains(ParentWeaponProfile.WeaponType);
            }))
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CharacterThrowProjectile);
        }

        // Keeps enemy projectiles from the same side apart. After the loop this one is at least
        // 0.5 farther from the character than each other one, and its Y and Z become the
        // character's. Example: character at x = 0, another projectile at x = -3, this one at -2
        // flying Right: distance 3.5 > 2, so it moves to x = -3.5.
        if (Team == Unit.Team.Enemy)
        {
            IEnumerable<Projectile> others =
                Global.Instance.AllInteractiveObjects
                    .OfType<Projectile>()
                    .Where(obj => obj != this && obj.Team == Unit.Team.Enemy && obj.FlightSide == FlightSide);
            Vector3 characterPos = Global.Instance.Character.Pos;
            foreach (Projectile other in others)
            {
                float distance = Mathf.Abs(other.Pos.x - characterPos.x) + MinDistanceBetweenProjectiles; 
                float currentDistance = Mathf.Abs(Pos.x - characterPos.x);
                if (currentDistance < distance)
                {
                    Pos = characterPos + new Vector3((FlightSide == UnitBase.Side.Right ? -1 : 1) * distance, 0f, 0f);
                }
            }
        }
        
        // Chooses where the bounce lands. When bouncing away, it lands LeaveBlowDistance farther
        // on in the side's direction, on the ground. After a miss that does not bounce away, it
        // lands a full scene width from the character: toward +X for Left and toward -X for Right.
        if (_bouncingProfile != null)
        {
            _bouncingTarget = null;
            _bounceStartPos = Pos;

            if (_isBouncingAway)
            {
                _isBouncingAway = true;
                float bounceLeaveDistance = _bouncingProfile.LeaveBlowDistance * (side == UnitBase.Side.Left ? -1 : 1);
                _bounceEndPos = new Vector3(Pos.x + bounceLeaveDistance, _groundY, Pos.z);
            }
            else if (_isMissed)
            {
                _isLeaving = true;
                float offsetX = CombatCamera.Instance.SceneWidth / 2f * 2f * (side == UnitBase.Side.Left ? 1 : -1);
                _bounceEndPos = Global.Instance.Character.Pos + new Vector3(offsetX, 0f);
            }
            else
            {
                // Candidates are living, visible enemies and enemy projectiles on the given side
                // of the character.
                List<IInteractiveObject> targets = Global.Instance.AllInteractiveObjects
                    .Where(obj => 
                    {
                        if (obj.IsDead
                            || Global.Instance.Character.GetOrientationTo(obj) != side
                            || !obj.IsBeenVisibleOnTheScene)
                        {
                            return false;
                        }

                        Projectile projectile = obj as Projectile;
                        if (projectile != null && projectile.Team == Unit.Team.Enemy || obj is Enemy)
                        {
                            return true;
                        }

                        return false;
                    }).ToList();

                bool isMiss = UnityEngine.Random.value < _bouncingProfile.MissChance;
                bool isMaxBlowCount = _reflectionCount >= _bouncingProfile.MaxBlowThrow;
            
                // Aims at the candidate nearest the character by X, unless the miss roll or the
                // blow limit stops it. For a target, _bounceEndPos is filled in by
                // UpdateBounceEndPos on the next Update.
                if (targets.Count != 0 && !isMiss && !isMaxBlowCount)
                {
                    _bouncingTarget = targets.MinBy(obj => Mathf.Abs(obj.Pos.x - Global.Instance.Character.Pos.x));
                }
                else
                {
                    // Without a target it lands on empty ground, 0.6 to 0.65 half scene widths
                    // away, or two half widths at the blow limit. Example: SceneWidth 10 and
                    // offset 0.62 give 3.1 from the character.
                    float offset = isMaxBlowCount ? 2f : UnityEngine.Random.Range(0.6f, 0.65f);
                    float offsetX = CombatCamera.Instance.SceneWidth / 2f * offset * (side == UnitBase.Side.Left ? -1 : 1);
                    _bounceEndPos = Global.Instance.Character.Pos + new Vector3(offsetX, 0f);
                    _isCompensationBounce = !isMiss && !isMaxBlowCount;
                }
            }
        }
        
        // Rebuilds the highlight for the new flight. StartHighlight skips character-team
        // projectiles, so those end up with none.
        RemoveHighlight();
        StartHighlight();
        // Resets the sweep start, so the first collision check of this flight doesn't span the
        // jump from the old position.
        _oldPosX = Pos.x;
    }

    /// <summary>
    /// The player takes the projectile as a weapon. The current weapon moves to the back,
    /// ReflectionWeapon is spawned on the character, a hit is scored, and the catch animation and
    /// time warp start.
    /// </summary>
    private void Catch()
    {
        MainCharacter character = Global.Instance.Character;

        character.MoveCurrentWeaponToBack();
        Weapon.SpawnWeapon(Profile.ReflectionWeapon, character, true);

        Scoring.Instance.OnHitSuccess();
        
        character.SetAnimation(Unit.MainAnimationState.CatchProjectile);
        TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CatchWeapon);
    }

    /// <summary>
    /// Picks the next side and rethrows with the same team. _bouncingProfile is only read when
    /// isMissed is true. With LeaveAfterMissChance 0.3, a miss bounces away in about 70% of cases;
    /// otherwise, and always on a hit, the side flips.
    /// </summary>
    private void Reflect(bool isMissed = false)
    {
        _isMissed = isMissed;
        
        // if IsBouncingAway == false it means going to hit the character further on.
        _isBouncingAway = _isMissed && UnityEngine.Random.value > _bouncingProfile.LeaveAfterMissChance;

        UnitBase.Side newSide = _isBouncingAway
            ? FlightSide
            : FlightSide == UnitBase.Side.Left
                ? UnitBase.Side.Right
                : UnitBase.Side.Left;
                
        _reflectionCount++;
        ThrowIt(newSide, Team);
    }

    /// <summary>
    /// Spin stops while the game is paused, but velocity is still recalculated every frame before
    /// the base update. The per-frame checks after it run only while the projectile is alive.
    /// </summary>
    protected override void Update()
    {
        if (!Global.Instance.GamePause)
        {
            transform.rotation *= Quaternion.Euler(Profile.AngularVelocity * DeltaTime);
        }
        
        UpdateVelocity();
        base.Update();

        if (!IsDead)
        {
            UpdateHighlight();
            UpdateChaining();
            UpdateBounceEndPos();
            UpdateDistance();
        }
    }

    /// <summary>
    /// Collisions run in LateUpdate, after every Update of the frame, so they use the positions
    /// reached this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (!IsDead)
        {
            UpdateCollision();
        }
    }

    /// <summary>
    /// Character throws use CharacterFlightVelocity. Enemy throws use EnemyFlightVelocity scaled by
    /// the time-warp factor and SkillTimeFactor. While the character is attacking outside
    /// DefenderMode, enemy projectiles use instead the walk velocity of the first non-null spawn
    /// event's enemy type.
    /// </summary>
    private void UpdateVelocity()
    {
        MainCharacter character = Global.Instance.Character;

        float speed = Team == Unit.Team.Character
            ? Profile.CharacterFlightVelocity
            : Profile.EnemyFlightVelocity * TimeWarpContoller.Instance.EnemySpeedFactor * SkillTimeFactor;

        if (Team != Unit.Team.Character && character.CurrentState == Unit.UnitState.Attack 
        && !(GameModeController.Instance.CurrentGameMode is DefenderMode))
        {
            speed = Global.Instance.CurrentLevel.SpawnEvents.First(ev => ev != null)
                    .EnemyType.CommonProfile.WalkVelocity * TimeWarpContoller.Instance.EnemySpeedFactor;
        }

        float distance = FlightSide == UnitBase.Side.Left ? -speed : speed;

        // A bounce moves in the direction from start to end, and its speed is clamped so the
        // flight time lies between MinFlyTime and MaxFlyTime. Example: a span of 6 at speed 10
        // takes 0.6 s; with MinFlyTime 1 the speed becomes 6.
        if (_bouncingProfile != null)
        {
            distance = Mathf.Sign(_bounceEndPos.x - _bounceStartPos.x) * Mathf.Abs(distance);

            float flyTime = (_bounceEndPos.x - _bounceStartPos.x) / distance;
            if (flyTime < _bouncingProfile.MinFlyTime)
            {
                float avgFlyDistance = (_bounceEndPos.x - _bounceStartPos.x) / _bouncingProfile.MinFlyTime;
                distance = avgFlyDistance;
            }

            if (flyTime > _bouncingProfile.MaxFlyTime)
            {
                float avgFlyDistance = (_bounceEndPos.x - _bounceStartPos.x) / _bouncingProfile.MaxFlyTime;
                distance = avgFlyDistance;
            }
        }

        Velocity = new Vector3(distance, 0f, 0f);
    }

    /// <summary>
    /// Bouncing projectiles are only checked here while leaving or bouncing away. A projectile is
    /// destroyed once it is more than half a scene width plus 0.25 from the character (5.25 for
    /// SceneWidth 10) and still moving away, with xOffset and Velocity.x of the same sign.
    /// </summary>
    private void UpdateDistance()
    {
        if (_bouncingProfile != null && !_isBouncingAway && !_isLeaving)
        {
            return;
        }
        
        float xOffset = Pos.x - Global.Instance.Character.Pos.x;
        float distanceNeededToBeginDestroy = CombatCamera.Instance.SceneWidth / 2f + 0.25f;
        if (Mathf.Abs(xOffset) >= distanceNeededToBeginDestroy)
        {
            if (xOffset * Velocity.x > 0f)
            {
                DestroyEnemyHitHints();
                CallDestroy();
            }
        }

        // The fly sound stops once IsBeenVisibleOnTheScene is false.
        if (!IsBeenVisibleOnTheScene && _flySoundEvent != null)
        {
            _flySoundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _flySoundEvent = null;
        }
    }

    /// <summary>
    /// Each frame, a non-character projectile whose near edge is within the character's full hit
    /// range on that side is added to the chain. Example: range 3, ColliderRadius 0.5 and a center
    /// 3.4 away give a gap of 2.9, so it is added.
    /// </summary>
    private void UpdateChaining()
    {
        MainCharacter character = Global.Instance.Character;
        if (IsActive)
        {
            UnitBase.Side orientation = character.GetOrientationTo(this);
            float fullRange = character.GetFullHitRange(orientation);
            float dist = Mathf.Abs(character.Pos.x - Pos.x) - ColliderRadius;
            if (dist <= fullRange)
            {
                character.AddObjectToChain(this);
            }
        }
    }

    protected override void UpdatePosition()
    {
        // The lock buff freezes only non-character projectiles, while the tutorial lock freezes
        // every team.
        if (Team != Unit.Team.Character && AbstractBuff.LockEnemiesAny)
        {
            return;
        }

        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
        {
            return;
        }

        // With a boss present, non-character projectiles are pinned to the character by the stored
        // offset. The early return skips base.UpdatePosition, so Velocity doesn't move them
        // directly.
        if (Team != Unit.Team.Character && Global.Instance.CurrentBoss != null)
        {
            MainCharacter character = Global.Instance.Character;
            if (_distanceToCharacterInSubBossFight == Vector3.zero)
            {
                _distanceToCharacterInSubBossFight = Pos - character.Pos;
            }

            if (Global.Instance.IsEnemiesInBossFightField)
            {
                // Pushes the stored offset away from the character, against the flight, at twice the
                // projectile's speed, as enemies slide back, so the boss field clears.
                Vector3 characterOffset = -2f * Velocity;
                _distanceToCharacterInSubBossFight += characterOffset * DeltaTime;
            }

            Pos = character.Pos + _distanceToCharacterInSubBossFight;
            return;
        }

        // Clearing the offset here makes the next boss fight capture a new one.
        _distanceToCharacterInSubBossFight = Vector3.zero;

        // The start launch speed is chosen so that after timeToTarget the arc ends exactly at the
        // end Y: y(T) = y0 + v*T + g*T*T/2 = y1. Example: g = -24.525, T = 1 s and equal heights
        // give v = 12.26, so the peak at half time is about 3.07 above the start. Height follows X
        // progress, not elapsed time.
        if (_bouncingProfile != null && Team == Unit.Team.Character)
        {
            float bouncePosition = InverseLerp(_bounceStartPos.x, _bounceEndPos.x, Pos.x);

            float timeToTarget = (_bounceEndPos.x - _bounceStartPos.x) / Velocity.x;

            float vertBounce = Physics.gravity.y * GravityScale * timeToTarget * timeToTarget / 2 ;
            float vertVelocity = -vertBounce + (_bounceEndPos.y - _bounceStartPos.y);
            float normalizedVelocityY = vertVelocity / timeToTarget;
            
            float time = timeToTarget * bouncePosition;
            float y = _bounceStartPos.y + normalizedVelocityY * time + Physics.gravity.y * GravityScale * time * time / 2;

            Pos = Pos.WithY(y);
            
            // Once X progress reaches the end, it lands at or below the ground and snaps to it. A
            // compensation bounce rethrows as a hit; any other landing rethrows as a miss.
            if (bouncePosition >= 1f)
            {
                // a velocity with low X and negative Y is not handled separately, so:
                if (Pos.y <= _groundY)
                {
                    Pos = Pos.WithY(_groundY);
                    Reflect(!_isCompensationBounce);
                }
            }
        }
        
        base.UpdatePosition();
    }

    /// <summary>
    /// While the target lives, the landing point follows it. After the target dies, the last point
    /// is kept.
    /// </summary>
    private void UpdateBounceEndPos()
    {
        if (_bouncingTarget != null && !_bouncingTarget.IsDead)
        {
            // but we aim at head of unit, so add some height
            _bounceEndPos = _bouncingTarget.Pos + _bouncingTargetPosAdd;
        }
    }

    /// <summary>
    /// Not clamped. With a = 2, b = 6 and value = 7 it returns 1.25, which is why landing tests for
    /// &gt;= 1.
    /// </summary>
    private float InverseLerp(float a, float b, float value)
    {
        return (value - a) / (b - a);
    }

    /// <summary>
    /// The marker follows the projectile's X and Z but stays at the character's ground height.
    /// </summary>
    private void UpdateHighlight()
    {
        if (_highlight == null)
        {
            return;
        }

        Vector3 effPos = transform.position;
        effPos.y = Global.Instance.Character.Pos.y;
        _highlight.Effect.transform.position = effPos;
    }

    private void StartHighlight()
    {
        // Created only if none exists and only for projectiles not on the character's team.
        if (_highlight == null && Profile.HighlightPrefab != null && Team != Unit.Team.Character)
        {
            _highlight = FxController.Instance.StartEffect(Profile.HighlightPrefab, Owner as ISceneObject,
                transform.position, Quaternion.identity, true);
        }
    }

    private void RemoveHighlight()
    {
        // Does nothing when there is no highlight or no FxController instance.
        if (_highlight == null || FxController.Instance == null)
        {
            return;
        }

        FxController.Instance.RemoveFx(_highlight, true);
        _highlight = null;
    }

    /// <summary>
    /// Swept test: the span from the last checked X to the current X, widened by ColliderRadius, so
    /// a fast projectile cannot pass a target between frames. Enemy projectiles test only the
    /// character, and skip it while the character is attacking this projectile as its Opponent.
    /// Character projectiles pick, among units and other projectiles inside the camera's view, the
    /// one nearest the swept span.
    /// </summary>
    private void UpdateCollision()
    {
        if (_isLeaving || IsDead || Team == Unit.Team.Enemy && AbstractBuff.ExecutedBuffs.Exists(b => b.LockEnemies))
        {
            return;
        }

        ISceneObject target = null;

        float currentPosX = Pos.x;

        float minX = Mathf.Min(currentPosX, _oldPosX) - ColliderRadius;
        float maxX = Mathf.Max(currentPosX, _oldPosX) + ColliderRadius;
        // Updated before the height check below, so frames spent above the hit band don't widen
        // the next sweep.
        _oldPosX = currentPosX;

        if (_bouncingProfile != null)
        {
            if (Pos.y > _groundY + ColliderHeight)
            {
                return;
            }
        }
        
        if (Team == Unit.Team.Enemy)
        {
            MainCharacter character = Global.Instance.Character;
            float distance = DistanceBetweenColliders(character, minX, maxX);
            if (!character.IsDead && distance <= 0f)
            {
                if (character.CurrentState != Unit.UnitState.Attack || character.Opponent != this)
                {
                    target = character;
                }
            }
        }
        else
        {
            HashSet<IInteractiveObject> obj = Global.Instance.AllInteractiveObjects;

            float minDistance = 1f;
            foreach (IInteractiveObject other in obj)
            {
                Unit otherUnit = other as Unit;
                Projectile otherProjectile = other as Projectile;
                if (otherUnit == null && (otherProjectile == null || otherProjectile == this))
                {
                    continue;
                }

                float visibleDistanceRadius = other.ColliderRadius + CombatCamera.Instance.SceneWidth / 2f;
                float cameraX = CombatCamera.Instance.transform.position.x;
                float leftVisiblePoint = cameraX - visibleDistanceRadius;
                float rightVisiblePoint = cameraX + visibleDistanceRadius;

                float distance = DistanceBetweenColliders(other, minX, maxX);

                // The first in-view candidate is taken whatever its distance. After that, only
                // strictly nearer candidates replace it, so the start value of minDistance doesn't
                // limit the search.
                if (target != null && distance >= minDistance || other.Pos.x <= leftVisiblePoint ||
                    other.Pos.x >= rightVisiblePoint)
                {
                    continue;
                }

                minDistance = distance;
                target = other;
            }
        }

        Enemy enemy = target as Enemy;
        MainCharacter mainCharacterTarget = target as MainCharacter;
        Projectile projectile = target as Projectile;

        // A hit needs an overlap (distance <= 0) with a living target, and never a projectile of
        // the same team.
        if (target == null || target.IsDead || target.IsDestroyed ||
            DistanceBetweenColliders(target, minX, maxX) > 0f ||
            projectile != null && projectile.Team == Team)
        {
            return;
        }

        if (Profile.HitSoundEvent != SoundControllerProfile.AtackSounds.None)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)Profile.HitSoundEvent);
        }

        if (enemy != null)
        {
            SoundController.Instance.PlaySound(
                SoundControllerProfile.SoundType.Damage, enemy.IsSubboss ? (int)SoundControllerProfile.DamageSounds.DeathSubboss : (int)SoundControllerProfile.DamageSounds.Death);
        }

        bool doDestroy = true;
        if (CollidingAction == null)
        {
            if (mainCharacterTarget != null)
            {
                mainCharacterTarget.Hurt(Owner as Unit, 1, Scoring.HitType.Projectile, this);
            }
            else if (enemy != null)
            {
                // Scoring is locked during Hurt. When Hurt succeeds, one hit is credited for each
                // of the enemy's remaining actions: CurrentActionIdx 1 with 3 actions credits 2
                // hits.
                Scoring.Instance.LockState = true;
                bool hurtResult = enemy.Hurt(Owner as Unit, 1, Scoring.HitType.Projectile, this);
                Scoring.Instance.LockState = false;

                if (hurtResult)
                {
                    for (int i = enemy.CurrentActionIdx; i < enemy.Actions.Count; i++)
                    {
                        Scoring.Instance.OnHitSuccess(Scoring.HitType.Projectile, null,
                            ParentWeaponProfile == null ? Weapon.WeaponType.Unarmed : ParentWeaponProfile.WeaponType);
                    }

                    // An arrow that hits stays in the enemy. It is attached to the first chest
                    // point, then only its component is removed with CallDestroy(false), so the
                    // object remains as a visual.
                    if (ParentWeaponProfile is BowProfile)
                    {
                        BowProfile bowProfile = ParentWeaponProfile as BowProfile;

                        List<Transform> points;
                        if (enemy.FxEventMap.FxPointMap.TryGetValue(FxEventMapProfile.FxPoint.Chest, out points)
                            && points.Count > 0)
                        {
                            Transform chest = points[0];
                            transform.parent = chest;
                            transform.localPosition = bowProfile.AttachedArrowPosition;
                            transform.localRotation = Quaternion.Euler(bowProfile.AttachedArrowRotation);
                            transform.localScale = Vector3.one;

                            doDestroy = false;
                            CallDestroy(false);
                        }
                        else
                        {
                            Debug.LogError("arrow attach point not found", gameObject);
                        }
                    }
                }
            }
            else if (projectile != null)
            {
                // The other projectile is destroyed with scoring locked, and one hit is then
                // credited for this projectile.
                if (projectile.DestroyAfterCollision)
                {
                    Scoring.Instance.LockState = true;
                    projectile.CallDestroy();
                    Scoring.Instance.LockState = false;
                }

                Scoring.Instance.OnHitSuccess(Scoring.HitType.Projectile, null,
                    ParentWeaponProfile == null ? Weapon.WeaponType.Unarmed : ParentWeaponProfile.WeaponType);
            }

            if (Profile.HitEffectPrefab != null)
            {
                var position = Profile.HitEffectAtEnemyPos ? target.Pos : Pos;
                Quaternion rotation = Profile.RotateHitEffect
                    ? Quaternion.Euler(-90, (FlightSide == UnitBase.Side.Left ? -90 : 90), 0f)
                    : Profile.HitEffectPrefab.transform.rotation;
                FxController.Instance.StartEffect(Profile.HitEffectPrefab,this, position, rotation);
            }

            // Character throws are thrown again instead of destroyed: multi-reflect profiles until
            // _reflectionCount reaches MaxKillThrow, and bouncing profiles unless they are
            // bouncing away.
            if (Team == Unit.Team.Character)
            {
                MultiReflectProjectileProfile mrp = Profile as MultiReflectProjectileProfile;
                if (mrp != null && _reflectionCount < mrp.MaxKillThrow)
                {
                    Reflect();
                    doDestroy = false;
                }
                else if (_bouncingProfile != null && !_isBouncingAway)
                {
                    Reflect();
                    doDestroy = false;
                }
            }
        }
        else
        {
            CollidingAction(target);
        }

        if (DestroyAfterCollision && doDestroy)
        {
            CallDestroy();
        }
    }

    /// <summary>
    /// Gap along X between the swept span and the other object's collider. A value of zero or less
    /// means overlap. Example: span 1 to 3 and a target at 5 with radius 0.5 give 3 - 1 - 0.5 =
    /// 1.5. Null or dead objects return 10000, which never counts as a hit.
    /// </summary>
    private float DistanceBetweenColliders([CanBeNull] ISceneObject sceneObject, float minX, float maxX)
    {
        if (sceneObject == null || sceneObject.IsDead)
        {
            return 10000f;
        }

        float center = (minX + maxX) / 2f;
        float halfSize = (maxX - minX) / 2f;

        return Mathf.Abs(center - sceneObject.Pos.x) - halfSize - sceneObject.ColliderRadius;
    }

    protected override void Start()
    {
        base.Start();
        // Runs the pool-grab hook also for an instance that starts in the scene rather than coming
        // from the pool.
        OnGrabbedFromPool();
    }

    public override void OnStoringInPool()
    {
        base.OnStoringInPool();
        RemoveHighlight();
    }

    /// <summary>
    /// Seconds until the projectile reaches the character at its current horizontal speed: a gap of
    /// 4 at |Velocity.x| = 8 gives 0.5 s.
    /// </summary>
    public override float RecalcTimeToAttack()
    {
        float distanceToCharacter = Mathf.Abs(Global.Instance.Character.DistanceBetweenColliders(this));
        return Mathf.Abs(distanceToCharacter /
                         Velocity.x);
    }

    /// <summary>
    /// Always returns the whole GameObject to the pool.
    /// </summary>
    public void CallDestroy()
    {
        CallDestroy(true);
    }

    /// <summary>
    /// The flag makes any further call in the same flight do nothing until OnDisable clears it.
    /// With true, the GameObject goes back to the pool. With false, the pool forgets the GameObject
    /// and only this component is destroyed. The this != null test uses Unity's check for a
    /// destroyed object.
    /// </summary>
    private void CallDestroy(bool destroyObject)
    {
        if (_isCallDestroyExecuted || Global.Instance == null || Global.Instance.AllInteractiveObjects == null)
        {
            return;
        }

        _isCallDestroyExecuted = true;

        if (destroyObject && this != null)
            ObjectPool.FreeObject(gameObject);

        if (!destroyObject && this != null)
        {
            ObjectPool.ForgetObject(gameObject);
            Destroy(this);
        }
    }

    /// <summary>
    /// Runs when the object goes to the pool or is destroyed. It clears the flight state, removes
    /// the projectile from AllInteractiveObjects, reports it destroyed, and reports it killed only
    /// when it is not on the character's team.
    /// </summary>
    protected override void OnDisable()
    {
        if(Global.Instance == null) return;
        RemoveHighlight();

        DestroyEnemyHitHints();

        ParentWeapon = null;
        ParentWeaponProfile = null;
        CollidingAction = null;
        _isReflected = false;
        _isCallDestroyExecuted = false;
        _reflectionCount = 1;
        _bouncingProfile = null;
        _bouncingTarget = null;
        _bounceStartPos = Vector3.zero;
        _bounceEndPos = Vector3.zero;
        _isCompensationBounce = false;
        _isMissed = false;
        _isBouncingAway = false;
        _isLeaving = false;
        _distanceToCharacterInSubBossFight = Vector3.zero;
        _skipCollisionUpdates = SkipCollisionsCount;

        Global.Instance.AllInteractiveObjects.Remove(this);

        if (Team != Unit.Team.Character)
        {
            InteractiveObjectListener.OnInteractiveObjectKilled(this);
        }

        InteractiveObjectListener.OnInteractiveObjectDestoyed(this);

        if (_flySoundEvent != null)
        {
            _flySoundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _flySoundEvent = null;
        }
    }

    /// <summary>
    /// The dropped weapon appears at the projectile's X, with the character's Y and Z.
    /// </summary>
    private void DropWeapon()
    {
        var position = MathUtil.WithX(Global.Instance.Character.Pos, transform.position.x);
        Weapon.SpawnWeapon(Profile.DropWeaponProfile, position);
    }
    
    /// <summary>
    /// Adds the component if the object has none. Order matters: owner and InitProfile first, then
    /// team from whether the owner is the character, then the parent weapon and preThrowAction, so
    /// the action can adjust the projectile (for example set CollidingAction) before ThrowIt starts
    /// the flight. The side defaults to the owner's orientation.
    /// </summary>
    [NotNull]
    public static Projectile ThrowAsProjectile(
        [NotNull] ProjectileProfile projectileProfile,
        [NotNull] GameObject projectileGo,
        [NotNull] UnitBase owner,
        [CanBeNull] Weapon parentWeapon,
        [CanBeNull] WeaponProfile parentWeaponProfile,
        UnitBase.Side? flightSide = null,
        Action<Projectile> preThrowAction = null)
    {
        Projectile proj = projectileGo.GetComponent<Projectile>();
        if (proj == null)
        {
            proj = projectileGo.AddComponent<Projectile>();
        }

        proj.Owner = owner;
        proj.InitProfile(projectileProfile);

        Unit.Team team = owner == Global.Instance.Character ? Unit.Team.Character : Unit.Team.Enemy;
        if (team == Unit.Team.Character)
        {
            Global.Instance.Character.SetLastHitTimer();
        }

        proj.ParentWeapon = parentWeapon;
        proj.ParentWeaponProfile = parentWeaponProfile;

        if (preThrowAction != null)
        {
            preThrowAction(proj);
        }

        proj.ThrowIt(flightSide ?? owner.Orientation, team);

        return proj;
    }

    /// <summary>
    /// Only in DefenderMode does a Shooter owner's throw height move the start Y above the owner
    /// and set CurrentHeightType; otherwise it stays Top. An owner with the character on its right
    /// gets the Left-side prefab. CurrentHeightType is set only after ThrowIt, so ThrowIt and
    /// preThrowAction still see the old value.
    /// </summary>
    [NotNull]
    public static Projectile SpawnAndThrowProjectile(
        [NotNull] ProjectileProfile projectileProfile,
        [NotNull] UnitBase owner,
        Vector3 startPosition,
        [CanBeNull] Weapon parentWeapon,
        [CanBeNull] WeaponProfile parentWeaponProfile,
        UnitBase.Side? flightSide = null,
        Action<Projectile> preThrowAction = null)
    {
        Unit.HitHeight currentHeight = Unit.HitHeight.Top;
        if (DefenderMode.Instance != null)
        {
            Shooter shooter = owner as Shooter;
            if (shooter != null)
            {
                switch (shooter.ThrowProjectileHeight)
                {
                    case Unit.HitHeight.Top:
                        startPosition = new Vector3(startPosition.x, owner.Pos.y + projectileProfile.TopThrowHeight, startPosition.z);
                        currentHeight = Unit.HitHeight.Top;
                        break;
                    case Unit.HitHeight.Middle:
                        startPosition = new Vector3(startPosition.x, owner.Pos.y + projectileProfile.MiddleThrowHeight, startPosition.z);
                        currentHeight = Unit.HitHeight.Middle;
                        break;
                    case Unit.HitHeight.Bottom:
                        startPosition = new Vector3(startPosition.x, owner.Pos.y + projectileProfile.BottomThrowHeight, startPosition.z);
                        currentHeight = Unit.HitHeight.Bottom;
                        break;
                }
            }
        }

        GameObject projectileOriginalGo = (owner.GetOrientationTo(Global.Instance.Character) == UnitBase.Side.Right)
            ? projectileProfile.LeftSideProjectilePrefab
            : projectileProfile.RightSideProjectilePrefab;

        GameObject projectileGo = ObjectPool.GetObject(
            "Projectile" + projectileOriginalGo.name, null, projectileOriginalGo, startPosition,
            Quaternion.identity);

        Projectile proj = ThrowAsProjectile(projectileProfile, projectileGo, owner, parentWeapon,
            parentWeaponProfile, flightSide, preThrowAction);
        proj.CurrentHeightType = currentHeight;
        return proj;
    }

    /// <summary>
    /// Scores the hit first, then destroys the projectile with Scoring.LockState set around
    /// CallDestroy.
    /// </summary>
    public override void DieInstantly([CanBeNull] ISceneObject killer, Scoring.HitType? hitType)
    {
        Scoring.Instance.OnHitSuccess(hitType);
        Scoring.Instance.LockState = true;
        CallDestroy();
        Scoring.Instance.LockState = false;
    }
}
