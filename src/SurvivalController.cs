/*
 * Runs an endless survival run as a repeating cycle of stages and applies arena modifiers to game
 * values. Reset picks the stage profile, clears the counters and builds the first stage. A
 * coroutine then checks every half second whether the current stage is done. After a pause it
 * builds the next stage by refilling the level scenario's spawn and acceleration lists with random
 * patterns laid end to end. Each finished pass through all stages raises enemy speed and hides hit
 * hints. The Process and On methods, several registered with EventController in AddEvents, adjust
 * currency, health, skills, speed and damage by each active modifier, mark that modifier used, and
 * count kills, skills, combos and props for GetCurrentArenaStatistics.
 */
using System.Collections;

using System.Collections.Generic;

using System.Linq;

using FatalFight.Arena;

using UniversalLib;

using UnityEngine;



public class SurvivalController : MonoBehaviour
{
    /// <summary>
    /// Counts full passes through every stage since Reset. Any value above zero turns on both
    /// hit-hiding flags.
    /// </summary>
    private int _cyclesPlayed;

    private SurvivalProfile _survivalSettings;

    /// <summary>
    /// Index of the stage NextStage builds next. It is incremented after a stage is built, so while
    /// a stage plays it points one past it, and reaching Stages.Count means the cycle is over.
    /// </summary>
    private int _stageInCycleIndex;

    private LevelScenario _levelScenario;

    /// <summary>
    /// Enemy time before which the current stage cannot count as complete, set to one
    /// StageSwitchDelay after the stage is built.
    /// </summary>
    private float _minCompleteTime;

    /// <summary>
    /// Sum of LoopSpeedIncrease over the finished cycles, added to each stage's SpeedFactor.
    /// </summary>
    private float _speedAdd;

    /// <summary>
    /// Serves both as the pause, in character time, before the next stage starts and as the minimum
    /// enemy time a new stage must last.
    /// </summary>
    private const float StageSwitchDelay = 1;

    /// <summary>
    /// Character time at Reset, the starting point for the SurvivalTime statistic.
    /// </summary>
    private float _survivalStartTime;

    // Arena

    private int _maxScoreMultiplier;

    /// <summary>
    /// This and the counters below feed GetCurrentArenaStatistics, and Reset zeroes them.
    /// </summary>
    private int _killedEnemies;

    private int _killedByWeapon;

    private int _killedByCrit;

    private int _killedSubbosses;

    private int _propsDestroyed;

    private int _skillsUsed;

    private int _combosUsed;



    /// <summary>
    /// Static, so it outlives Reset. Reset creates an empty one when none is set and OnDestroy
    /// clears it, so every modifier loop here can read ActiveModifiers while the controller lives.
    /// </summary>
    public static EventCollectionProfile.Arena Arena;



    public static SurvivalController Instance { get; private set; }



    /// <summary>
    /// Both become true once the first cycle ends and stay true until Reset.
    /// </summary>
    public bool HideHitHints => _cyclesPlayed > 0;

    public bool HideHitZone => _cyclesPlayed > 0;

    public int TotalStagesPlayed { get; private set; }

    /// <summary>
    /// False, rather than throwing, when InGameData or the player progress is missing. Otherwise
    /// true only when the progress has an entry for that level key.
    /// </summary>
    public static bool IsArenaOpened => InGameData.Instance != null
                                     && InGameData.Instance.Progress.PlayerProgress != null
                                     && InGameData.Instance.Progress.PlayerProgress.Progress.ContainsKey("ep1_level_10");

    public bool IsComplete { get; }

    /// <summary>
    /// All three checks must hold: the stage's minimum enemy time has passed, the spawner has
    /// released every enemy, and the objectives are met. Objectives come from the game mode's own
    /// check, or, when there is no game mode, mean no hostile is alive. The time check keeps a
    /// just-built stage, whose enemies may not have appeared yet, from counting as done at once.
    /// </summary>
    private bool IsStageComplete
    {
        get
        {
            var currentGameMode = GameModeController.Instance.CurrentGameMode;
            return _minCompleteTime < TimeWarpContoller.Instance.EnemyTime && EnemySpawner.Instance.IsAllEnemiesSpawned && (currentGameMode == null ? !Global.Instance.AliveHostilesExists : currentGameMode.IsLevelObjectivesComplete);
        }
    }



    private void Awake()
    {
        // The newest controller replaces any earlier one. OnDestroy clears the reference only if
        // it still points here.
        Instance = this;

        AddEvents();
    }

    private void AddEvents()
    {
        // AddEvents lists itself among the reset processors, so running those processors adds
        // every handler below again.
        EventController.EventsResetProcessors.Add(AddEvents);
        EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
        EventController.MaxHealthProcessors.Add(ProcessMaxHealth);
        EventController.SkillKillCountProcessors.Add(ProcessSkillKillCount);
        EventController.SelectedSkillsProcessors.Add(ProcessSelectedSkills);
        EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
        EventController.BuffStartedProcessors.Add(OnBuffStarted);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        // Clearing Arena lets the next controller's Reset start from a fresh, empty Arena.
        Arena = null;
    }

    private void Start()
    {
        Reset();
        StartCoroutine(StageRefreshCoroutine());
    }

    private void Update()
    {
        // Keeps the highest score multiplier reached during the run, since the live value can drop
        // again.
        _maxScoreMultiplier = Mathf.Max(_maxScoreMultiplier, Scoring.Instance.ScoreMultiplier);
    }



    public void Reset()
    {
        // The level scenario is reused, and NextStage clears and refills its event lists for each
        // stage.
        _levelScenario = Global.Instance.CurrentLevel;

        if (Arena == null)
        {
            Arena = new EventCollectionProfile.Arena();
        }

        // The Arena's own survival profile wins, and the level's profile is used only when the
        // Arena has none.
        _survivalSettings = Arena != null && Arena.SurvivalProfile != null
                                        ? Arena.SurvivalProfile
                                        : _levelScenario.SurvivalProfile;

        _stageInCycleIndex = 0;
        _speedAdd = 0;
        _survivalStartTime = TimeWarpContoller.Instance.CharacterTime;

        _maxScoreMultiplier = 0;
        _killedEnemies = 0;
        _killedByWeapon = 0;
        _killedByCrit = 0;
        _killedSubbosses = 0;
        _propsDestroyed = 0;
        _skillsUsed = 0;
        _combosUsed = 0;

        _cyclesPlayed = 0;
        TotalStagesPlayed = 0;
        
        Global.Instance.HideHitHints = false;
        Global.Instance.HideHitRange = false;

        // Drops null patterns so GetRandomPattern cannot pick one. It logs a last tier below
        // probability 1, because rolls above every threshold still fall back to that tier.
        for (var i = 0; i < _survivalSettings.Stages.Count; i++)
        {
            var stage = _survivalSettings.Stages[i];
            for (var j = 0; j < stage.Tiers.Count; j++)
            {
                var tier = stage.Tiers[j];
                if (tier.Patterns.RemoveAll(p => p == null) != 0)
                {
                    Debug.Log($"null pattern found in stage {i} tier {j}");
                }
                if (j == stage.Tiers.Count - 1 && tier.Probability < 1)
                {
                    Debug.Log($"last tier probability < 1 in stage {i} tier {j}");
                }
            }
        }

        // Builds stage 0 right away and passes startRun on to the background switch.
        NextStage(true);
    }
    
    private IEnumerator StageRefreshCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (IsStageComplete)
            {
                // Wraps to a new cycle. Example: with SpeedFactor 1 and LoopSpeedIncrease 0.2,
                // enemies run at 1, then 1.2, then 1.4 in the first three cycles.
                if (_survivalSettings.Stages.Count <= _stageInCycleIndex)
                {
                    _stageInCycleIndex = 0;
                    _cyclesPlayed += 1;
                    _speedAdd += _survivalSettings.LoopSpeedIncrease;
                }

                // Waits at least StageSwitchDelay in character time, and also while a
                // CriticalDeathBuff is active or the camera is not in the Combat mode, so a stage
                // never starts mid-death or during a cutscene.
                var continueTime = TimeWarpContoller.Instance.CharacterTime + StageSwitchDelay;
                while (continueTime > TimeWarpContoller.Instance.CharacterTime || AbstractBuff.AllBuffs.Exists(b => b is CriticalDeathBuff) || CombatCamera.Instance.CurrentMode != CombatCamera.CameraMode.Combat)
                {
                    yield return null;
                }

                NextStage();
                // Counts only the stages started by this loop, so the first stage built by Reset
                // is not included.
                TotalStagesPlayed++;
            }
        }
        
        // ReSharper disable once IteratorNeverReturns
    }
    
    private void NextStage(bool startRun = false)
    {
        // Both event lists are emptied so the new stage's timeline is built from scratch rather
        // than appended to the old one.
        EnemySpawner.Instance.NextStageReset();
        _levelScenario.SpawnEvents.Clear();
        _levelScenario.AccelerationEvents.Clear();
        
        var stage = _survivalSettings.Stages[_stageInCycleIndex];
        // Speed is the stage's own factor plus the bonus from finished cycles.
        TimeWarpContoller.Instance.EnemySpeedFactor = stage.SpeedFactor + _speedAdd;

        GameModeController.Instance.SetGameMode(stage.GameMode, false);

        // Loops over a copy, so the collection can change during CallDestroy without breaking the
        // enumeration. Only weapons lying on the ground are removed.
        foreach (var interactiveObject in Global.Instance.AllInteractiveObjects.ToList())
        {
            var weapon = interactiveObject as Weapon;
            if (weapon != null && weapon.IsOnTheGround)
            {
                weapon.CallDestroy();
            }
        }

        // A stage without its own background takes a random one. The integer Random.Range excludes
        // its upper bound, so any index of RandomBackgrounds can be drawn.
        var background = stage.Background != null ? stage.Background : _survivalSettings.RandomBackgrounds[Random.Range(0, _survivalSettings.RandomBackgrounds.Length)];
        if (background != null && !string.IsNullOrEmpty(background.BackgroundName))
        {
            CombatCamera.Instance.SwitchBackground(background.BackgroundName, startRun);
        }

        // Lays patterns end to end until the start time passes Duration. Example: Duration 30 and
        // patterns 12 long start at 0, 12 and 24, so the last one can run past 30.
        var currentTime = 0f;
        while (currentTime <= stage.Duration)
        {
            var pattern = GetRandomPattern(stage);
            float patternTime = 0;
            if (pattern.AllEvents != null)
            {
                foreach (var timelineEvent in pattern.AllEvents)
                {
                    if (timelineEvent == null)
                    {
                        Debug.LogError("SurvivalController.NextStage(): spawnEvent == null at stage " + _stageInCycleIndex);
                        continue;
                    }

                    // The event is cloned so shifting its time leaves the pattern asset unchanged.
                    var clone = timelineEvent.Clone();
                    // A pattern's length is its latest event time, measured before the shift by
                    // currentTime.
                    if (clone.SpawnTime > patternTime)
                    {
                        patternTime = clone.SpawnTime;
                    }
                    clone.SpawnTime += currentTime;
                    
                    if (clone is SpawnEvent)
                    {
                        _levelScenario.SpawnEvents.Add((SpawnEvent)clone);
                    }
                    else
                    {
                        // Any event that is not a SpawnEvent is cast to AccelerationEvent.
                        _levelScenario.AccelerationEvents.Add((AccelerationEvent)clone);
                    }
                }
            }
            else
            {
                Debug.LogError("SurvivalController.NextStage(): pattern.AllEvents == null at stage " + _stageInCycleIndex);
            }

            // A pattern with no event after time zero would never advance currentTime, so the loop
            // stops instead of running forever.
            if (patternTime <= 0)
            {
                break;
            }

            currentTime += patternTime;
        }

        // A stage can hide hit hints on its own, but the hit range is hidden only after the first
        // cycle.
        Global.Instance.HideHitHints = HideHitHints || stage.HideHitHints;
        Global.Instance.HideHitRange = HideHitZone;

        // Measured in enemy time, matching the check in IsStageComplete.
        _minCompleteTime = TimeWarpContoller.Instance.EnemyTime + StageSwitchDelay;
        
        _levelScenario.UpdateAllEvents();
        _levelScenario.RefreshRandomData();
        // Advanced after building, so the coroutine sees Stages.Count once the last stage has been
        // built.
        _stageInCycleIndex++;
        
        DestructibleObjectsController.Instance.SetProfile(stage.DestructibleObjectProfile);

        StartCoroutine(CleanUpCoroutine());
    }

    private IEnumerator CleanUpCoroutine()
    {
        // Trims the pools first and waits one frame. Only then does it force a garbage collection
        // and unload unused assets.
        ObjectPool.Trim();
        FxController.Instance.Trim();

        yield return null;

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Picks the first tier whose probability is at least one random roll, so probabilities
    /// act as ascending thresholds. When none qualifies, the last tier is used.
    /// </summary>
    private LevelScenario GetRandomPattern(SurvivalProfile.Stage stage)
    {
        // Example: tiers with probabilities 0.5, 0.8 and 1 and a roll of 0.6 give the second tier.
        var roll = Random.value;
        var tier = stage.Tiers.FirstOrDefault(t => t.Probability >= roll);
        if (tier == null)
        {
            tier = stage.Tiers[stage.Tiers.Count - 1];
        }

        if (tier == null)
        {
            Debug.LogError("tier == null at stage " + _stageInCycleIndex);
            return null;
        }

        // Each pattern in the chosen tier is equally likely.
        return tier.Patterns[Random.Range(0, tier.Patterns.Count)];
    }



    /// <summary>
    /// Silver is scaled by every SilverMultiplier modifier. Coins get a flat X bonus for each
    /// GoldGainOnScoreReached modifier whose score threshold Y has been reached.
    /// </summary>
    public float ProcessTotalCurrency(CurrencyInfo currency)
    {
        if (currency.Type == CurrencyInfo.Currency.Silver)
        {
            foreach (var modifier in Arena.ActiveModifiers)
            {
                switch (modifier.Type)
                {
                    case EventCollectionProfile.ModifierType.SilverMultiplier:
                        currency *= modifier.X;
                        modifier.WasUsed = true;
                        break;
                }
            }
        }

        // Coin bonuses are added to Value after the silver branch, which only applies when the
        // currency is silver.
        if (currency.Type == CurrencyInfo.Currency.Coin)
        {
            foreach (var modifier in Arena.ActiveModifiers)
            {
                switch (modifier.Type)
                {
                    case EventCollectionProfile.ModifierType.GoldGainOnScoreReached:
                        // Score and Y compare as integers, and X is truncated. With Y 4000 and X
                        // 50.9, a score of 4200 adds 50 coins.
                        if ((int)Scoring.Instance.Score >= modifier.Y)
                        {
                            modifier.WasUsed = true;
                            currency.Value += (int)modifier.X;
                        }
                        break;
                }
            }
        }

        return currency.Value;
    }

    /// <summary>
    /// Only addedHealth changes, and standardHealth is left as passed in. For the passive-skill
    /// modifier the product is truncated after multiplying: three passive skills and X 12.5 add 37.
    /// </summary>
    public void ProcessMaxHealth(ref int standardHealth, ref int addedHealth)
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.HealthAdd:
                    addedHealth += (int)modifier.X;
                    modifier.WasUsed = true;
                    break;
                case EventCollectionProfile.ModifierType.HealthAddForPassiveSkill:
                    addedHealth += (int)(SkillsController.Instance.CurrentSkills.Count(s => s.SkillProfile.Buff.IsPassive) * modifier.X);
                    modifier.WasUsed = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Multipliers compound: two modifiers with X 2 turn a count of 5 into 20.
    /// </summary>
    public float ProcessSkillKillCount(float currentCount, SkillProfile profile)
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.SkillKillCountMultiplier:
                    currentCount *= modifier.X;
                    modifier.WasUsed = true;
                    break;
            }
        }

        return currentCount;
    }

    /// <summary>
    /// Filters run in modifier order. With both block types active, every skill is removed and an
    /// empty array is returned.
    /// </summary>
    public SkillProfile[] ProcessSelectedSkills(SkillProfile[] skills)
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.ActiveSkillBlock:
                    skills = skills.Where(s => s.Buff.IsPassive).ToArray();
                    modifier.WasUsed = true;
                    break;
                case EventCollectionProfile.ModifierType.PassiveSkillBlock:
                    skills = skills.Where(s => !s.Buff.IsPassive).ToArray();
                    modifier.WasUsed = true;
                    break;
            }
        }

        return skills;
    }

    public void OnEnemyKilled(Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
    {
        _killedEnemies += 1;
        
        // Because && binds tighter than ||, a kill counts for the weapon when the killer is a
        // projectile, or when the character holds a weapon that does not shoot projectiles.
        if (killer is Projectile || Global.Instance.Character.CurrentWeapon != null && !Global.Instance.Character.CurrentWeapon.IsShotsProjectiles)
        {
            _killedByWeapon += 1;
        }

        if (isCriticalHit)
        {
            _killedByCrit += 1;
        }

        if (enemy.IsSubboss)
        {
            _killedSubbosses += 1;
        }
    }

    /// <summary>
    /// A CriticalDeathBuff neither restores health nor counts as a skill or combo. Every other buff
    /// triggers the restore, whatever started it.
    /// </summary>
    public void OnBuffStarted(AbstractBuff buff)
    {
        if (buff is CriticalDeathBuff)
        {
            return;
        }

        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.HealthRestoreOnSkill:
                    Global.Instance.Character.AddHealth((int)modifier.X);
                    modifier.WasUsed = true;
                    break;
            }
        }

        if (buff.BuffStarter is Skill)
        {
            _skillsUsed += 1;
        }

        if (buff.BuffStarter is ComboController)
        {
            _combosUsed += 1;
        }
    }

    public void OnDestructibleObjectCrashed()
    {
        _propsDestroyed += 1;
    }

    /// <summary>
    /// Multipliers compound in the same way as in ProcessSkillKillCount.
    /// </summary>
    public float ProcessEnemySpeed(float speed)
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.EnemySpeedMultiplier:
                    speed *= modifier.X;
                    modifier.WasUsed = true;
                    break;
            }
        }

        return speed;
    }

    /// <summary>
    /// Each modifier adds its X truncated to an integer, so X 2.7 adds 2.
    /// </summary>
    public int ProcessDamage(int damage)
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.EnemyDamageAdd:
                    damage += (int)modifier.X;
                    modifier.WasUsed = true;
                    break;
            }
        }

        return damage;
    }

    /// <summary>
    /// X acts as a chance between 0 and 1, and each StaminaRestoreChance modifier rolls on its own.
    /// With X 0.25, about one death in four earns a stamina point.
    /// </summary>
    public void OnCharacterKilled()
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            switch (modifier.Type)
            {
                case EventCollectionProfile.ModifierType.StaminaRestoreChance:
                    if (modifier.X > Random.value)
                    {
                        modifier.WasUsed = true;
                        DropController.Instance.StaminaEarned++;
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// SurvivalTime is the character time since Reset, truncated to whole units.
    /// </summary>
    public List<KeyValuePair<UniversalLib.ArenaStats, int>> GetCurrentArenaStatistics()
    {
        return new List<KeyValuePair<UniversalLib.ArenaStats, int>>
        {
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.CombosUsed, _combosUsed),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.CriticalHits, _killedByCrit),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.EnemiesKilled, _killedEnemies),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.MaxScoreMultiplier, _maxScoreMultiplier),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.PropsDestroyed, _propsDestroyed),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.SkillsUsed, _skillsUsed),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.SubBossesKilled, _killedSubbosses),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.SurvivalTime, (int)(TimeWarpContoller.Instance.CharacterTime - _survivalStartTime)),
            new KeyValuePair<UniversalLib.ArenaStats, int>(UniversalLib.ArenaStats.WeaponKilled, _killedByWeapon),
        };
    }

    /// <summary>
    /// Each used modifier gains one usage however many times it applied during the run.
    /// </summary>
    public void SaveRewards()
    {
        foreach (var modifier in Arena.ActiveModifiers)
        {
            if (modifier.WasUsed)
            {
                modifier.UsagesToday += 1;
            }
        }
    }
}
