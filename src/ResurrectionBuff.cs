/// <summary>
/// Resurrection: the character plays its rising animation for ResurrectionAnimationDuration while
/// input and enemies are held, then AfterResurrectionBuff is queued to start at once and this buff
/// ends.
/// </summary>
public class ResurrectionBuff : BuffBase<ResurrectionBuffProfile>
{
    private float _animationTimer;
    private bool _isAnimationDone;

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override bool LockInput
    {
        get { return !_isAnimationDone; }
    }

    public override bool LockEnemies
    {
        get { return !_isAnimationDone; }
    }

    public override bool HasSpecialAnimation
    {
        get { return IsExecuted && !_isAnimationDone; }
    }

    public override bool EnemiesCanHit
    {
        get { return _isAnimationDone; }
    }

    public override void Execute()
    {
        base.Execute();

        _animationTimer = Profile.ResurrectionAnimationDuration;

        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Other, (int) Unit.OtherAnimationsType.resurrection, true);
        Character.LockAnimationChange = true;
        Character.OnFxEvent(FxEventMapProfile.FxEvent.Resurrection, true);
    }

    protected override void Update()
    {
        base.Update();

        if (!IsExecuted || _isAnimationDone || IsStopped || Character == null)
            return;

        _animationTimer -= Character.DeltaTime;
        if (_animationTimer > 0f)
            return;

        FinishAnimation();

        // Queued rather than created, so it starts once this buff is gone and no longer holds the
        // sequence.
        if (Profile.AfterResurrectionBuff != null)
        {
            Character.AddReadyBuff(Profile.AfterResurrectionBuff, null, true);
        }

        Stop();
        CallDestroy();
    }

    private void FinishAnimation()
    {
        _isAnimationDone = true;
        Character.LockAnimationChange = false;
        if (!Character.IsDead)
        {
            Character.CurrentState = Unit.UnitState.Idle;
        }
    }

    /// <summary>
    /// A stop during the animation, e.g. on death, still releases the character.
    /// </summary>
    public override void Stop()
    {
        if (IsExecuted && !_isAnimationDone)
        {
            FinishAnimation();
        }

        base.Stop();
    }
}
