/// <summary>
/// Rage blast: every point of health the character has lost widens its hit range by
/// RangeAddPerLostHealth. The health already missing counts when the buff executes, each later
/// hurt adds its damage; the extra range then wears off as the character's hit range bonus does.
/// </summary>
public class RageBlastBuff : BuffBase<RageBlastBuffProfile>
{
    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    /// <summary>
    /// The buff stays for the whole attempt, so it must not hold back other buffs.
    /// </summary>
    public override bool CanBeParallellyExecuted
    {
        get { return true; }
    }

    public override void Execute()
    {
        base.Execute();

        RegisterEvents();
        Blast(Character.MaxHealth - Character.Health);
    }

    private void RegisterEvents()
    {
        // Re-registers itself after every events reset until the buff stops or is destroyed.
        if (this == null || IsStopped)
            return;

        EventController.EventsResetProcessors.Add(RegisterEvents);
        EventController.CharacterHurtProcessors.Add(OnCharacterHurt);
    }

    private void OnCharacterHurt(int damage)
    {
        if (IsStopped)
            return;

        Blast(damage);
    }

    /// <summary>
    /// 3 lost points at 0.1 each add 0.3 to the hit range.
    /// </summary>
    private void Blast(int lostHealth)
    {
        if (lostHealth <= 0 || Character == null || Character.IsDead)
            return;

        Character.AdditionalHitRange += lostHealth * Profile.RangeAddPerLostHealth;
        Character.OnFxEvent(FxEventMapProfile.FxEvent.RageBlast, true);
    }

    protected override void OnDestroy()
    {
        EventController.EventsResetProcessors.Remove(RegisterEvents);
        EventController.CharacterHurtProcessors.Remove(OnCharacterHurt);
        base.OnDestroy();
    }
}
