/// <summary>
/// Weakness: a cast stance of StartTimer, then the background turns gray over BackgroundTimer and,
/// after ChangeTimer, EnemySpawner sends gray walkers instead of the scenario's enemies for
/// SkillTimer. Instance is set only while the gray enemies are coming.
/// </summary>
public class WeaknessBuff : BuffBase<WeaknessBuffProfile>
{
    public static WeaknessBuff Instance { get; private set; }

    public EnemyProfile GrayEnemyProfile
    {
        get { return Profile.GrayEnemyProfile; }
    }

    private enum BuffSteps
    {
        Stance,
        Change,
        Weakness
    }

    private BuffSteps _currentStep = BuffSteps.Stance;
    private float _stepTimer;
    private bool _isBackgroundChanged;

    public override bool LockInput
    {
        get { return IsExecuted && _currentStep == BuffSteps.Stance; }
    }

    public override bool LockEnemies
    {
        get { return IsExecuted && _currentStep == BuffSteps.Stance; }
    }

    public override bool HasSpecialAnimation
    {
        get { return IsExecuted && _currentStep == BuffSteps.Stance; }
    }

    /// <summary>
    /// The fight goes on while the enemies are weak, so other buffs may run beside this one.
    /// </summary>
    public override bool CanBeParallellyExecuted
    {
        get { return true; }
    }

    /// <summary>
    /// The background follows the buff's own timers instead of the fade at execution.
    /// </summary>
    public override bool IsReadyToFadeBackground
    {
        get { return false; }
    }

    public override void Execute()
    {
        base.Execute();

        var skill = BuffStarter as Skill;
        // The whole buff lasts the stance, the wait for the change and the processed skill
        // duration: 1 + 0.5 + 5 gives 6.5.
        Timer = Profile.StartTimer + Profile.ChangeTimer + EventController.ProcessSkillDuration(Profile.SkillTimer,
            skill != null ? skill.SkillProfile : null);
        _stepTimer = Profile.StartTimer;

        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, (int) Unit.BuffState.Weakness, true);
        Character.LockAnimationChange = true;

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.Weakness);
    }

    protected override void Update()
    {
        base.Update();

        if (!IsExecuted || IsStopped || Character == null)
            return;

        UpdateStance();
        UpdateChange();
    }

    private void UpdateStance()
    {
        if (_currentStep != BuffSteps.Stance)
            return;

        _stepTimer -= Character.DeltaTime;
        if (_stepTimer > 0f)
            return;

        _currentStep = BuffSteps.Change;
        _stepTimer = Profile.ChangeTimer;

        Character.IsWeaponHidden = false;
        Character.LockAnimationChange = false;
        Character.CurrentState = Unit.UnitState.Idle;
        Character.SetAnimation(Unit.MainAnimationState.Idle, 0, false);

        _isBackgroundChanged = true;
        CombatCamera.Instance.FadeIn(0, Profile.BackgroundFadeInAlpha, Profile.BackgroundTimer, Profile.BackgroundFadeLayer);
    }

    private void UpdateChange()
    {
        if (_currentStep != BuffSteps.Change)
            return;

        _stepTimer -= Character.DeltaTime;
        if (_stepTimer > 0f)
            return;

        _currentStep = BuffSteps.Weakness;

        // Without a gray profile the spawner keeps the scenario's enemies.
        if (Profile.GrayEnemyProfile == null)
        {
            UnityEngine.Debug.LogError("WeaknessBuffProfile.GrayEnemyProfile == null");
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Enemies already spawned gray stay gray; only new spawns come as the scenario says again.
    /// </summary>
    public override void Stop()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        if (_currentStep == BuffSteps.Stance && IsExecuted)
        {
            Character.IsWeaponHidden = false;
            Character.LockAnimationChange = false;
            Character.CurrentState = Unit.UnitState.Idle;
        }

        if (_isBackgroundChanged)
        {
            _isBackgroundChanged = false;
            CombatCamera.Instance.FadeOut(Profile.BackgroundTimer, Profile.BackgroundFadeLayer);
        }

        base.Stop();
    }

    protected override void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        base.OnDestroy();
    }
}
