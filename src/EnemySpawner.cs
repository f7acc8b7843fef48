/*
 * Drives one level's enemy timeline and spawns enemies and shooters from it. After SetLevel or
 * Reset, each unpaused Update advances a scaled enemy clock and handles at most one timeline event
 * per frame. An event can spawn an enemy, queue a delayed shooter, apply an acceleration or
 * schedule a game-mode switch. Projectile-weapon events go into a time-ordered shooter queue,
 * which UpdateShooterQueue drains against the character clock. Listener callbacks keep the
 * on-scene enemy count and the per-side last-spawned units current, and complete the level once
 * nothing hostile remains.
 */
using System.Collections.Generic;
using System.Linq;
using FatalFight.Achievement;
using JetBrains.Annotations;
using MoreLinq;
using UnityEngine;

public class EnemySpawner : MonoBehaviour, IInteractiveObjectListener
{
    /// <summary>
    /// Спавним чуть реже, чтобы при перемотке != 1 была плавность.
    /// </summary>
    public float SpawnRange = 5f;
    public float AdditionalRange = 0.5f;
    /// <summary>
    /// Read by IsPaused and cleared by Reset.
    /// </summary>
    public bool Pause;

    /// <summary>
    /// ONLY ONE ENEMY WILL SPAWN NEAR CHARACTER
    /// </summary>
    private readonly Unit[] _lastSpawnedUnit = new Unit[System.Enum.GetValues(typeof(UnitBase.Side)).Length];

    /// <summary>
    /// Cap checked before each spawn; the timeline waits while EnemiesOnTheScene is at or above it.
    /// </summary>
    public int MaxEnemiesOnTheScene = 10;

    #region dynamic

    /// <summary>
    /// Index of the next event in AllEvents; it only advances once an event has been handled, so an
    /// event whose spawn fails is retried on later frames.
    /// </summary>
    private int _spawnedItemsCount;

    public int SpawnedEnemiesCount { get; private set; }
    /// <summary>
    /// Enemy timeline clock, advanced each unpaused frame by Time.deltaTime times the enemy time
    /// factor.
    /// </summary>
    public float CurrentTime;
    /// <summary>
    /// Copy of CurrentTime taken at the end of each UpdateTimer; an enemy spawns only while the two
    /// still match.
    /// </summary>
    private float _oldCurrentTime;
    /// <summary>
    /// While set, one frame's time is banked in _timerCompensator instead of advancing the clock;
    /// UpdateTimer clears it each time it reads it.
    /// </summary>
    public bool IsAnyEnemyBehindTheSpawnRange;
    /// <summary>
    /// Banked time still to be replayed at an accelerated rate.
    /// </summary>
    private float _timerCompensator;
    /// <summary>
    /// Multiplier for replaying banked time; it grows by CompensationSpeedPerSecond per scaled
    /// second and drops back to 1 on each spawn.
    /// </summary>
    private float _spawnCompensationFactor = 1f;
    public const float CompensationSpeedPerSecond = 2f;
    private GameModeProfileBase _nextGameMode;
    private bool _awaitingNextGameMode;
    /// <summary>
    /// Shooters waiting for their spawn time on the character clock, in the order they were queued.
    /// </summary>
    private readonly List<SpawnEventPair> _shooterQueue = new List<SpawnEventPair>(10);

    #endregion

    #region properties

    public LevelScenario CurrentLevelScenario { get; private set; }
    /// <summary>
    /// Set in Awake; OnDestroy clears it only if it still points at this spawner.
    /// </summary>
    public static EnemySpawner Instance { get; private set; }

    public bool IsAllItemsSpawned
    {
        get { return _spawnedItemsCount >= CurrentLevelScenario.SpawnEvents.Count; }
    }

    public bool IsAllEnemiesSpawned
    {
        get { return SpawnedEnemiesCount >= CurrentLevelScenario.SpawnEvents.Count; }
    }

    public int EnemiesFullCount { get; private set; }
    public string LevelName { get; private set; }
    public Unit[] LastSpawnedUnit { get { return _lastSpawnedUnit; } }
    public int EnemiesOnTheScene { get; private set; }

    public float DefaultTimeFactor
    {
        // Falls back to 1 until a level is set.
        get { return CurrentLevelScenario == null ? 1f : CurrentLevelScenario.DefaultWarpFactor; }
    }

    public float ChainingFactor
    {
        get { return CurrentLevelScenario == null ? 1f : CurrentLevelScenario.ChainingFactor; }
    }

    public bool HasUnspawnerShooters
    {
        get { return _shooterQueue.Count != 0; }
    }

    #endregion

    #region unity

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _oldCurrentTime = CurrentTime;
    }

    private void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        if (Instance == this) Instance = null;
    }

    private void Update()
    {
        // Stops both the timeline and the shooter queue.
        if (IsPaused)
            return;
        UpdateTimer();
        UpdateShooterQueue();
    }

    #endregion

    #region public methods

    /// <summary>
    /// Устанавливаем уровень
    /// </summary>
    public void SetLevel(LevelScenario levelScenario)
    {
        CurrentLevelScenario = levelScenario;
        CurrentLevelScenario.RefreshRandomData();

        // Tutorial setup runs on each level change, before the counters are taken from the
        // scenario.
        GameTuturialController.Init(gameObject, levelScenario.Tutorial);

        // Only events with an enemy type count here; OnObjectKilled checks SpawnedEnemiesCount
        // against this total before completing the level.
        EnemiesFullCount = levelScenario.SpawnEvents.Count(se => se.RandomEnemyType != null);
        LevelName = levelScenario.name;

        if (levelScenario.GameMode is WeaponModeProfile || levelScenario.GameMode is DefenderModeProfile)
        {
            CombatSceneGuiMap.Instance.HideSkills();
        }

        TimeWarpContoller.Instance.ChainingFactor = ChainingFactor;
        AchievementController.Instance.CurrentLevelName = levelScenario.name;
    }

    public void Reset()
    {
        // Temporary events are removed before the random data is redrawn, so the redraw covers
        // only the level's own events.
        CurrentLevelScenario.RemoveTempEvents();
        CurrentLevelScenario.RefreshRandomData();
        // Needs a level already set, since it reads and resets CurrentLevelScenario.
        CurrentTime = _oldCurrentTime = 0f;

        for (int i = 0; i < LastSpawnedUnit.Count(); i++)
            LastSpawnedUnit[i] = null;

        EnemiesOnTheScene = 0;
        _spawnedItemsCount = 0;
        SpawnedEnemiesCount = 0;
        Pause = false;
        TimeWarpContoller.Instance.ChainingFactor = ChainingFactor;
        TimeWarpContoller.Instance.EnemySpeedFactor = CurrentLevelScenario.EnemySpeedFactor;
        TimeWarpContoller.Instance.WarpFactor = 1f;
        _shooterQueue.Clear();
        _awaitingNextGameMode = false;
        _nextGameMode = null;
    }

    public void NextStageReset()
    {
        Reset();
        // for spawn event with time = 0
        CurrentTime = _oldCurrentTime = -2f;
    }

    private void UpdateTimer()
    {
        // While a mode switch is pending the clock is frozen and no further events are handled.
        if (_awaitingNextGameMode)
        {
            AbstractGameMode gameMode = GameModeController.Instance.CurrentGameMode;

            if (EnemiesOnTheScene == 0 && _shooterQueue.Count == 0 &&
                (gameMode == null || gameMode.IsLevelObjectivesComplete))
            {
                // Even with the counters at zero, the switch waits until the scene holds no live
                // enemy, projectile or shooter.
                bool anyLiveFoe = false;

                foreach (IInteractiveObject interactiveObject in Global.Instance.AllInteractiveObjects)
                {
                    if (interactiveObject.IsDead)
                        continue;
                    if (interactiveObject is Enemy || interactiveObject is Projectile || interactiveObject is Shooter)
                    {
                        // Any live Enemy, Projectile or Shooter blocks the switch.
                        anyLiveFoe = true;
                        break;
                    }
                }

                if (!anyLiveFoe)
                {
                    _awaitingNextGameMode = false;
                    GameModeController.Instance.SetGameMode(_nextGameMode, false);
                }
            }

            return;
        }

        float fullTimeFactor = TimeWarpContoller.Instance.EnemyFullTimeFactor;
        float dt = fullTimeFactor * Time.deltaTime;

        // Banks this frame instead of advancing the clock. For example, 0.1 s banked here is
        // replayed later at a multiplier of 1, then about 1.2, and so on.
        if (IsAnyEnemyBehindTheSpawnRange)
        {
            _timerCompensator += dt;
            IsAnyEnemyBehindTheSpawnRange = false;
            return;
        }
        // Trace: factor 1 and dt 0.1 give a scaled dt of 0.1, the factor rises to 1.2 and 0.1
        // leaves the bank; with dt 0.1 again the next frame uses 0.12.
        if (_timerCompensator > 0)
        {
            float dt1 = dt;
            dt *= _spawnCompensationFactor;
            _spawnCompensationFactor += CompensationSpeedPerSecond * dt1;
            _timerCompensator -= dt;
        }
        bool hasSpawned = false;

        // At most one event is handled per frame, and only below the on-scene cap.
        if (_spawnedItemsCount < CurrentLevelScenario.AllEvents.Count && !_awaitingNextGameMode &&
            EnemiesOnTheScene < MaxEnemiesOnTheScene)
        {
            TimelineEvent ev = CurrentLevelScenario.AllEvents[_spawnedItemsCount];
            // In timed mode, once the clock passes 0.5 the next event fires no matter what its own
            // spawn time is.
            if ((TimedMode.Instance != null && CurrentTime + dt > 0.5f) || ev.SpawnTime <= CurrentTime + dt)
            {
                SpawnEvent spawnEvent = ev as SpawnEvent;
                if (spawnEvent != null && spawnEvent.RandomEnemyType != null)
                {
                    // Spawn runs only if CurrentTime has not been changed since the last frame
                    // stored it; on a false result the event is tried again next frame.
                    hasSpawned |= Mathf.Approximately(_oldCurrentTime, CurrentTime) && Spawn(spawnEvent);
                    if (hasSpawned)
                    {
                        SpawnedEnemiesCount++;
                        _spawnCompensationFactor = 1f;
                        // Enemies whose drawn weapon has a projectile go into the shooter queue,
                        // so they do not count toward the on-scene cap here; in defender mode none
                        // of them count.
                        if (DefenderMode.Instance == null)
                        {
                            if (spawnEvent.RandomDrawnWeapon == null || spawnEvent.RandomDrawnWeapon.Projectile == null)
                                EnemiesOnTheScene++;
                        }
                        _spawnedItemsCount++;
                    }
                }
                else if (spawnEvent != null && spawnEvent.ModeEvent != null && spawnEvent.ModeEvent.IsEnabled)
                {
                    // The switch is applied later by the pending branch at the top of UpdateTimer.
                    _nextGameMode = spawnEvent.ModeEvent.NewGameMode;
                    _awaitingNextGameMode = true;
                    _spawnedItemsCount++;
                }
                else if (ev is AccelerationEvent)
                {
                    AccelerationEvent accEvent = ev as AccelerationEvent;
                    SetAccel(accEvent.SpeedFactor, accEvent.WarpFactor);
                    _spawnedItemsCount++;
                }
                else
                {
                    // Other event types are skipped, but still use up this frame's slot.
                    _spawnedItemsCount++;
                }
            }
        }
        CurrentTime += dt;
        _oldCurrentTime = CurrentTime;
    }

    void UpdateShooterQueue()
    {
        // Queued shooters are held while the character is dead.
        if (Global.Instance != null && Global.Instance.Character != null && Global.Instance.Character.IsDead)
            return;
        bool hasSpawnedShooter = false;
        foreach (var pair in _shooterQueue)
        {
            if (pair.SpawnTime > TimeWarpContoller.Instance.CharacterTime) continue;
            // Flagged first and removed after the loop, because the list cannot change while it is
            // being enumerated.
            pair.IsSpawned = true;
            hasSpawnedShooter = true;
            SpawnShooter(pair.SpawnEvent.RandomEnemyType, pair.SpawnEvent.SpawnSide, pair.Weapon);
        }
        if (hasSpawnedShooter)
            _shooterQueue.RemoveAll(x => x.IsSpawned);
    }

    /// <summary>
    /// Returns false only when SpawnEnemy gives no enemy; the queued-shooter path always reports
    /// success.
    /// </summary>
    bool Spawn([NotNull] SpawnEvent spawnEvent)
    {
        spawnEvent.RefreshRandomData();

        // Defender mode treats every event as a projectile thrower.
        bool drawnWeaponIsProjectile =
            (spawnEvent.RandomDrawnWeapon != null && spawnEvent.RandomDrawnWeapon.Projectile != null) ||
            DefenderMode.Instance != null;

        // A weakness buff turns projectile events into ordinary gray enemies; without the buff
        // they go to the shooter queue in the else branch.
        if (WeaknessBuff.Instance != null || !drawnWeaponIsProjectile)
        {
            GameObject overridePrefab = null;

            var applyingFeatures = new List<EnemyFeatureProfile>();
            if (spawnEvent.Features != null && spawnEvent.Features.Length > 0)
            {
                // Either one random slot, which may be null and add nothing, or every non-null
                // feature.
                if (spawnEvent.UseRandomFeature)
                {
                    var enemyFeatureProfile = spawnEvent.Features[UnityEngine.Random.Range(0, spawnEvent.Features.Length)];
                    if (enemyFeatureProfile != null)
                        applyingFeatures.Add(enemyFeatureProfile);
                }
                else
                {
                    foreach (var enemyFeatureProfile in spawnEvent.Features)
                    {
                        if (enemyFeatureProfile != null)
                            applyingFeatures.Add(enemyFeatureProfile);
                    }
                }
                // After sorting by ascending Priority, the first feature's prefab, if it has one,
                // replaces the enemy's own prefab.
                applyingFeatures.Sort((a, b) => a.Priority.CompareTo(b.Priority));
                if (applyingFeatures.Count > 0 && applyingFeatures[0].Prefab != null)
                    overridePrefab = applyingFeatures[0].Prefab;
            }

            EnemyProfile enemyType = WeaknessBuff.Instance == null
                ? spawnEvent.RandomEnemyType
                : WeaknessBuff.Instance.GrayEnemyProfile;

            var enemy = SpawnEnemy(enemyType, spawnEvent.SpawnSide, spawnEvent.AllEnemiesRunning,
                prefabOverride: overridePrefab);
            if (enemy == null) return false;
            
            // Defender mode arms each enemy with the profile's weapon; otherwise the drawn weapon
            // is used unless it is a projectile weapon.
            if (DefenderMode.Instance != null)
            {
                Weapon.SpawnWeapon(DefenderMode.Instance.Profile.EnemyWeaponType, enemy);
            }
            else
            {
                Weapon.SpawnWeapon(drawnWeaponIsProjectile ? null : spawnEvent.RandomDrawnWeapon, enemy);
            }

            if (WeaknessBuff.Instance == null || !drawnWeaponIsProjectile)
            {
                // The third argument false places this weapon in the second slot instead of the
                // drawn one.
                Weapon.SpawnWeapon(drawnWeaponIsProjectile ? spawnEvent.RandomDrawnWeapon : spawnEvent.RandomBackWeapon, enemy, false);
            }

            // The spawn event is applied after the weapons, and before the features are created.
            enemy.ApplySpawnEvent(spawnEvent);

            foreach (var feature in applyingFeatures)
            {
                feature.Create(enemy);
            }

            // Starts at index 1, so the first feature, whose prefab may already be in use, plays
            // no extra effect.
            for (int i = 1; i < applyingFeatures.Count; i++)
            {
                enemy.OnFxEvent(applyingFeatures[i].Effect, true);
            }
        }
        else
        {
            // Throw timing uses the defender weapon's projectile in defender mode, otherwise the
            // event's drawn weapon's projectile.
            float velocity = (DefenderMode.Instance != null
                ? DefenderMode.Instance.Profile.EnemyWeaponType.Projectile.EnemyFlightVelocity
                : spawnEvent.RandomDrawnWeapon.Projectile.EnemyFlightVelocity);

            float time;
            EnemyCommonProfile enemyCommonProfile = spawnEvent.RandomEnemyType.CommonProfile;
            float distance = SpawnRange - Random.Range(
                enemyCommonProfile.MinThrowProjectileDistance,
                enemyCommonProfile.MaxThrowProjectileDistance);
            // The clamp keeps the division below from reaching zero or going negative.
            float speed = Mathf.Clamp(velocity * TimeWarpContoller.Instance.EnemySpeedFactor, 0.01f, 9999);

            SpawnEventPair lastEvent = _shooterQueue.LastOrDefault(p => p.SpawnEvent.SpawnSide == spawnEvent.SpawnSide);
            // Example: velocity 2 and speed factor 1.5 give speed 3; SpawnRange 5 minus a throw
            // distance of 2 gives 3, so 3/3 = 1, minus a jump time of 0.4 gives 0.6 after the
            // current character time.
            time = distance/speed - enemyCommonProfile.ShooterJumpTime +
                   TimeWarpContoller.Instance.CharacterTime;

            if (lastEvent != null)
            {
                // Spaces throws on the same side: with the previous one at 10, a gap of 1.5 and
                // speed 3, this one spawns no earlier than 10.5.
                time = Mathf.Max(lastEvent.SpawnTime + enemyCommonProfile.DistanceBetweenProjectiles/speed, time);
            }

            _shooterQueue.Add(
                new SpawnEventPair
                {
                    SpawnEvent = spawnEvent, SpawnTime = time, Weapon = DefenderMode.Instance == null ? spawnEvent.RandomDrawnWeapon : DefenderMode.Instance.Profile.EnemyWeaponType
                });
        }
        return true;
    }

    private class SpawnEventPair
    {
        public SpawnEvent SpawnEvent;
        public float SpawnTime;
        public bool IsSpawned;
        public WeaponProfile Weapon;
    }

    public Shooter SpawnShooter([NotNull] EnemyProfile profile, UnitBase.Side side, [NotNull] WeaponProfile weapon)
    {
        var character = Global.Instance.Character;
        if (character == null || Global.Instance.IsGameOver)
            return null;

        var prefab = profile.CommonProfile.ShooterPrefab;
        // With forEnemy false the position is never null, so Value below is always present.
        Vector3? startPos = FindBestSpawnPosition(side, false);

        var obj = ObjectPool.GetObject<Shooter>(null, prefab, startPos.Value, Quaternion.identity, /* onCreate */ null);
        var shooter = obj.GetComponent<Shooter>();
        shooter.Init(profile, weapon);

        return shooter;
    }

    public Enemy SpawnEnemy([NotNull] EnemyProfile profile, UnitBase.Side side, bool run, Vector3? startPosition = null,
        GameObject prefabOverride = null)
    {
        var character = Global.Instance.Character;
        if (character == null || Global.Instance.IsGameOver || profile.CommonProfile == null)
            return null;
        
        // A given startPosition skips the check for a free spawn point.
        Vector3? startPos = startPosition.HasValue ? startPosition.Value : FindBestSpawnPosition(side, true);

        if (!startPos.HasValue)
            return null;

        var prefab = prefabOverride == null ? profile.EnemyPrefab : prefabOverride;

        var obj = ObjectPool.GetObject(prefab.name, null, prefab, startPos.Value, Quaternion.identity, /* onCreate */ null);
        // Pooled objects may come back with a parent or an old position, so both are reset.
        obj.transform.parent = null;
        obj.transform.position = startPos.Value;
        var enemy = obj.GetComponent<Enemy>();

        if (enemy == null)
            enemy = obj.AddComponent<Enemy>();

        enemy.InitProfile(profile);

        enemy.SpawTime = CurrentTime;
        // Faces the opposite of its spawn side.
        enemy.MainOrientation = Unit.InvertSide(side);
        enemy.RotateToSide(enemy.MainOrientation);
        enemy.RunInsteadOfWalk |= run;

        // Remembered per side so that FindBestSpawnPosition can hold the next spawn on that side.
        if (side == UnitBase.Side.Left)
            prevLeftSpawnedEnemy = enemy;
        else
            prevRightSpawnedEnemy = enemy;

        return enemy;
    }

    public void SetAccel(float speedFactor, float warpFactor)
    {
        // Used both by acceleration events and from outside the class.
        TimeWarpContoller.Instance.EnemySpeedFactor = speedFactor;
        TimeWarpContoller.Instance.WarpFactor = warpFactor;
    }
    #endregion

    #region private methods

    /// <summary>
    /// Last enemy spawned on each side, read by FindBestSpawnPosition.
    /// </summary>
    private Enemy prevLeftSpawnedEnemy;
    private Enemy prevRightSpawnedEnemy;

    /// <summary>
    /// Возможно позиция не освобождена - враг не покинул экран.
    /// </summary>
    public Vector3? FindBestSpawnPosition(UnitBase.Side side, bool forEnemy)
    {
        Global global = Global.Instance;
        MainCharacter character = global.Character;

        // An enemy spawn is refused while the previous enemy on that side is alive and still more
        // than SpawnRange - 0.1 from the character.
        if (forEnemy)
        {
            Enemy prevEnemy = side == UnitBase.Side.Left ? prevLeftSpawnedEnemy : prevRightSpawnedEnemy;
            if (prevEnemy != null && !prevEnemy.IsDead)
            {
                if (System.Math.Abs(prevEnemy.Pos.x - character.Pos.x) > SpawnRange - 0.1)
                {
                    return null;
                }
            }
        }

        // Example: character at x 3 with SpawnRange 5 gives x -2 on the left and 8 on the right,
        // at the start height and the character's z.
        Vector3 start = new Vector3(character.Pos.x + (side == UnitBase.Side.Right ? 1 : -1)*SpawnRange,
            Global.Instance.StartCharacterPosition.y, character.Pos.z);

        return start;
    }

    /// <summary>
    /// Completes the level only when every counted enemy has spawned, the mode's objectives are
    /// done, no enemy is active, every thrower has thrown, no shooter waits, no enemy projectile
    /// remains and the character is alive.
    /// </summary>
    public void OnObjectKilled()
    {
        if (SpawnedEnemiesCount < EnemiesFullCount)
            return;
        Global global = Global.Instance;
        if (GameModeController.Instance.CurrentGameMode != null &&
            !GameModeController.Instance.CurrentGameMode.IsLevelObjectivesComplete)
            return;

        IEnumerable<Enemy> enemies = global.AllInteractiveObjects.OfType<Enemy>();

        // Enemies in the Disappear state no longer count as active.
        bool anyMovingEnemy = enemies.Any(x => !x.IsDead && x.CurrentState != Unit.UnitState.Disappear);
        // True when every thrower has thrown and no shooter is waiting.
        bool allProjectilesThrown = global.ProjectileThrowers.All(x => x.IsProjectileThrown) && _shooterQueue.Count == 0;
        bool anyMovingProjectile = global.AllInteractiveObjects.OfType<Projectile>().Any(x => x.Team == Unit.Team.Enemy);

        if (!(anyMovingEnemy || !allProjectilesThrown || anyMovingProjectile))
        {
            if (global.Character.IsDead || !global.IsLevelObjectivesComplete)
                return;
            global.CompleteLevel();
        }
    }

    #endregion

    #region listener

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        OnObjectLeft(interactiveObject);
    }

    public void OnObjectLeft(IInteractiveObject interactiveObject)
    {
        // Any Unit that leaves lowers the on-scene count, which never goes below zero.
        if (interactiveObject is Unit)
        {
            for (int i = 0; i < LastSpawnedUnit.Length; i++)
            {
                if (LastSpawnedUnit[i] == interactiveObject)
                {
                    LastSpawnedUnit[i] = null;
                }
            }
            EnemiesOnTheScene = Mathf.Max(0, EnemiesOnTheScene - 1);
        }
        // Each departure rechecks whether the level can be completed.
        OnObjectKilled();
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
        
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        Global global = Global.Instance;
        Enemy enemy = interactiveObject as Enemy;
        if (enemy != null && global != null)
        {
            // The slot index is the inverted orientation from the enemy toward the character.
            UnitBase.Side orientation = Unit.InvertSide(enemy.GetOrientationTo(global.Character));
            LastSpawnedUnit[(int) orientation] = enemy;
        }
    }

    #endregion

    /// <summary>
    /// True while any of these holds: game pause, the local Pause flag, no level, a boss, a special
    /// buff animation, a tutorial enemy lock, the character hurting, warming, or a buff that locks
    /// enemies.
    /// </summary>
    private bool IsPaused
    {
        get { return Global.Instance.GamePause || Pause || CurrentLevelScenario == null || Global.Instance.CurrentBoss != null ||
            AbstractBuff.HasSpecialAnimationAny || (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked) ||
            Global.Instance.Character.IsHurting || WarmingController.Instance.IsWarmingPlaying ||
            AbstractBuff.LockEnemiesAny;
        }
    }
}
