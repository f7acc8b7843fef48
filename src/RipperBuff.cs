/// <summary>
/// Ripper: armed by Execute, then the next touch (or the start itself, when instant) throws the
/// profile's projectile from the character toward that side, and the buff ends. A miss or hurt
/// before the throw ends it too.
/// </summary>
public class RipperBuff : BuffBase<RipperBuffProfile>, IInputListener
{
    #region IInputListener implementation

    /// <summary>
    /// Listeners may not be removed inside OnTouch, so the throw, which ends the buff, waits for
    /// Update.
    /// </summary>
    public void OnTouch(UnitBase.Side side)
    {
        _touchedSide = side;
    }

    #endregion

    private UnitBase.Side? _touchedSide;
    private bool _isThrown;

    public override bool LockInput
    {
        get { return !_isThrown; }
    }

    public override bool DestroyOnMissOrHurt
    {
        get { return !_isThrown; }
    }

    public override bool IsStarted
    {
        get { return _isThrown; }
    }

    /// <summary>
    /// The time warp and the camera change wait for the throw.
    /// </summary>
    public override bool IsReadyToTimeWarp
    {
        get { return _isThrown; }
    }

    public override bool IsReadyToFovChange
    {
        get { return _isThrown; }
    }

    public override void Execute()
    {
        base.Execute();

        if (Profile.Projectile == null)
        {
            UnityEngine.Debug.LogError("RipperBuffProfile.Projectile == null");
            Stop();
            CallDestroy();
            return;
        }

        if (InstantStart)
        {
            Throw(Character.Orientation);
        }
        else
        {
            Global.Instance.AddInputListener(this);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_touchedSide.HasValue)
        {
            var side = _touchedSide.Value;
            _touchedSide = null;
            Throw(side);
        }
    }

    private void Throw(UnitBase.Side side)
    {
        if (_isThrown || !IsExecuted || IsStopped || Character == null)
            return;

        _isThrown = true;
        Character.RotateToSide(side);
        // Thrown from hip height, where the character's own projectiles fly.
        Projectile.SpawnAndThrowProjectile(Profile.Projectile, Character, Character.AssPos, null, null, side);

        StartTimeWarp();
        StartFovChange();

        Stop();
        CallDestroy();
    }

    public override void Stop()
    {
        base.Stop();
        Global.Instance.RemoveInputListener(this);
    }
}
