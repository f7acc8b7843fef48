/*
 * Runs the timed game mode: a countdown from the profile's time limit is shown on a widget.
 * Character time and damage lower it, death sets it to zero, and healing or resurrection add time
 * back, capped at the starting limit. When time runs out, enemy speed returns to normal and a
 * living character is made idle. Reset loads the limit and switches the GUI one frame later.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class TimedMode : GameModeBase<TimedModeProfile>
{
    #region Consts

    private const float TimeFactorPerLive = 0.1f;

    #endregion

    #region Fields

    private float _timer;
    private float _startTimer;

    #endregion

    #region Properties

    public static TimedMode Instance
    {
        get { return GameModeController.Instance.CurrentGameMode as TimedMode; }
    }

    public float RunVelocity
    {
        get { return Profile.RunVelocity; }
    }

    public bool IsTimerExpired
    {
        get { return _timer <= 0; }
    }

    public override string ModeName
    {
        get { return "timed"; }
    }

    public override bool IsLevelObjectivesComplete
    {
        get
        {
            // The all-spawned requirement holds only for the starting mode; the base check for
            // living hostiles applies in both cases.
            return (!IsStartGameMode || EnemySpawner.Instance.IsAllEnemiesSpawned) && base.IsLevelObjectivesComplete;
        }
    }


    #endregion

    #region Methods

    protected override void Start()
    {
        // The widget is shown before base.Start runs Reset.
        TimeModeWidget.Instance.gameObject.SetActive(true);

        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        UpdateTimer();
    }

    public override void Erase()
    {
        TimeModeWidget.Instance.gameObject.SetActive(false);

        base.Erase();
    }

    private void UpdateTimerView()
    {
        TimeModeWidget.TimeLeft = _timer;
    }

    private void UpdateTimer()
    {
        if(WarmingController.Instance != null && WarmingController.Instance.IsWarmingPlaying)
            return;

        Global global = Global.Instance;

        // The countdown stops once expired, while the game is paused, and once spawning is done
        // with no enemy left.
        if (_timer <= 0 || global.GamePause || EnemySpawner.Instance.IsAllEnemiesSpawned && !Global.Instance.AllInteractiveObjects.OfType<Enemy>().Any())
            return;

        _timer -= global.Character.DeltaTime;
        UpdateTimerView();

        if (_timer > 0)
            return;

        _timer = 0;

        TimeWarpContoller.Instance.EnemySpeedFactor = 1.0f;

        MainCharacter mainCharacter = Global.Instance.Character;
        if (mainCharacter.IsDead)
            return;

        mainCharacter.EventTimer.ResetTimer();
        mainCharacter.CurrentState = Unit.UnitState.Idle;
    }

    public override void Reset()
    {
        base.Reset();

        StartCoroutine(ResetCoroutine());
    }

    private IEnumerator ResetCoroutine()
    {
        // The limit is loaded only after this frame; until then a newly created mode has a zero
        // timer and counts as expired.
        yield return null;
        _timer = _startTimer = Profile.TimeLimit;
        TimeModeWidget.FullTime = _timer;
        TimeModeWidget.TimeLeft = _timer;
        var combatSceneMap = CombatSceneGuiMap.Instance;
        combatSceneMap.SetHealthGui(false);
        combatSceneMap.HideSkills();
        combatSceneMap.SetTimedModeGui(true);
    }

    public void OnCharacterHurt(int damage)
    {
        if (damage <= 0)
            return;

        // Example: 3 damage with HurtFine 2 takes off 6 seconds. The view is refreshed only while
        // time remains.
        _timer -= damage * Profile.HurtFine;

        if (TimeModeWidget.Instance != null)
            TimeModeWidget.Instance.Hurt();

        if (_timer > 0)
            UpdateTimerView();
    }

    public void OnCharacterKilled()
    {
        _timer = 0;
        UpdateTimerView();
    }

    public void OnCharacterResurrected()
    {
        MainCharacter character = Global.Instance.Character;
        // Example: Health 3 and TimeLimit 60 give 3 × 0.1 × 60 + 7 = 25 seconds, capped at the
        // starting time.
        _timer = Mathf.Min(character.Health * TimeFactorPerLive * Profile.TimeLimit + 7.0f, _startTimer);
    }

    public void OnCharacterHealed(int addedHealth)
    {
        // Each point of health is worth a tenth of the limit: 2 points with TimeLimit 60 add 12
        // seconds.
        _timer = Mathf.Min(_timer + addedHealth * TimeFactorPerLive * Profile.TimeLimit, _startTimer);
    }

    #endregion
}
