/*
 * Runs a freeze skill as a three-step state machine driven from Update. Execute sets the total
 * Timer, locks the character into its buff animation, registers for object events and starts the
 * "on" tweeners. Step one waits for AnimationTimer, then locks live enemies in a hurt pose and
 * starts the effects and winter materials. Step two waits for StanceTimer, then releases input and
 * the character and slows every interactive object by TimeFactor. Stop restores the slowed
 * objects, effects, materials and tweeners.
 */
using System.Collections.Generic;
using System.Linq;
using MasterGame;
using UnityEngine;

public class WinterChillBuff : BuffBase<WinterChillBuffProfile>, IInteractiveObjectListener
{
    public override bool LockEnemies
    {
        get { return _lockEnemies; }
    }

    public override bool LockInput
    {
        get { return _lockEnemies; }
    }

    public override bool CanBeParallellyExecuted
    {
        get { return true; }
    }

    /// <summary>
    /// Refused while the character carries a CriticalDeathBuff component.
    /// </summary>
    public override bool IsReadyToExecute
    {
        get
        {
            return Character.GetComponent<CriticalDeathBuff>() == null;
        }
    }

    private enum BuffSteps
    {
        First,
        Second,
        Third
    }

    private BuffSteps _currentStep = BuffSteps.First;

    private float _stanceTimer;
    private float _animationDelay;

    /// <summary>
    /// Starts true and goes false at the end of step two. Both LockEnemies and LockInput read it.
    /// </summary>
    private bool _lockEnemies = true;

    private List<FxController.ParticleSystemContainer> _winterChillEffects = new List<FxController.ParticleSystemContainer>();

    private List<IInteractiveObject> _frozenObjects = new List<IInteractiveObject>();

    public override void Execute()
    {
        base.Execute();

        var skill = BuffStarter as Skill;
        // Example: StanceTimer 1 and a processed skill duration of 5 give a Timer of 6.
        Timer = Profile.StanceTimer + EventController.ProcessSkillDuration(Profile.SkillTimer,
        skill != null ? skill.SkillProfile : null);

        _animationDelay = Profile.AnimationTimer;
        _stanceTimer = Profile.StanceTimer;

        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, (int)Unit.BuffState.WinterChill, true);
        Character.LockAnimationChange = true;

        InteractiveObjectListener.AddInteractiveObjectListener(this);

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.WinterChillOn);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.WinterChill);
    }

    private void UpdateFirstStep()
    {
        if (_currentStep != BuffSteps.First)
            return;

        _animationDelay -= Character.DeltaTime;
        if (_animationDelay > 0f)
            return;

        _currentStep = BuffSteps.Second;

        var enemies = Global.Instance.AllInteractiveObjects.OfType<Enemy>();
        foreach (var enemy in enemies.Where(x => !x.IsDead))
        {
            enemy.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
            enemy.LockAnimationChange = true;
        }

        Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.WinterChill);
        // Kept in _winterChillEffects so StopFx can remove them.
        _winterChillEffects = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.WinterChillCurse);

        foreach (var effect in _winterChillEffects)
        {
            effect.Unlimited = true;
        }

        StartFx();
    }

    private void UpdateSecondStep()
    {
        if (_currentStep != BuffSteps.Second)
            return;

        _stanceTimer -= Character.DeltaTime;

        if (_stanceTimer >= 0f)
            return;

        _currentStep = BuffSteps.Third;

        _lockEnemies = false;

        Character.IsWeaponHidden = false;
        Character.LockAnimationChange = false;
        Character.CurrentState = Unit.UnitState.Idle;
        Character.SetAnimation(Unit.MainAnimationState.Idle, 0, false);

        FreezeEnemies();

        _currentStep = BuffSteps.Third;
    }

    private void StartFx()
    {
        SetWinterMaterials();
    }

    private void StopFx()
    {
        foreach (var winterChillEffect in _winterChillEffects)
        {
            FxController.Instance.RemoveFx(winterChillEffect);
        }

        SetOriginMaterials();
    }

    public override void Stop()
    {
        base.Stop();

        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        UnfreezeEnemies();
        StopFx();

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.WinterChillOff);
    }

    protected override void Update()
    {
        base.Update();

        if (!IsExecuted)
            return;

        // First runs before Second, so the frame that finishes step one also starts the stance
        // countdown. Third has no handler, so the buff then idles until Stop.
        UpdateFirstStep();
        UpdateSecondStep();
    }

    #region IInteractiveObjectListener

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // Each enemy killed while the buff is registered raises the score multiplier by one.
        // LockState is cleared for the call and its earlier value is put back.
        if (interactiveObject is Enemy)
        {
            var oldState = Scoring.Instance.LockState;
            Scoring.Instance.LockState = false;
            Scoring.Instance.AddScoreMultiplier(1);
            Scoring.Instance.LockState = oldState;
        }
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        // Objects that start while Timer is positive are slowed too, even during steps one and
        // two. FreezeEnemies may then add them a second time, which only resets the same factor
        // twice on Stop.
        if (Timer <= 0)
        {
            return;
        }
        Freeze(interactiveObject);
    }

    #endregion

    private void Freeze(IInteractiveObject obj)
    {
        var enemy = obj as Enemy;
        if (enemy != null)
        {
            // Releases the pose lock from step one so the enemy can animate while slowed.
            enemy.LockAnimationChange = false;
        }

        obj.SkillTimeFactor = Profile.TimeFactor;

        _frozenObjects.Add(obj);
    }

    private void FreezeEnemies()
    {
        foreach (var obj in Global.Instance.AllInteractiveObjects)
        {
            Freeze(obj);
        }
    }

    private void UnfreezeEnemies()
    {
        foreach (var obj in _frozenObjects)
        {
            // The explicit cast throws for an object that isn't a MonoBehaviour. Unity's null
            // comparison skips objects that are already destroyed.
            var objComponent = (MonoBehaviour)obj;
            if (objComponent != null)
                obj.SkillTimeFactor = 1f;
        }

        _frozenObjects.Clear();
    }

    private void SetWinterMaterials()
    {
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WinterChill, this, new MaterialHandler[0]);
    }

    private void SetOriginMaterials()
    {
        MaterialController.Instance.StopEvent(this);
    }
}
