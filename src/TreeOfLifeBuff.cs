/// <summary>
/// Tree of life: on execution raises the character's maximum health by MaxHealthAddAmount, then
/// heals HealedAmount, and ends at once. The raise lasts for the rest of the attempt.
/// </summary>
public class TreeOfLifeBuff : BuffBase<TreeOfLifeBuffProfile>
{
    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override void Execute()
    {
        base.Execute();

        // The maximum grows first, so a character at full health can use the new room at once:
        // 3 of 3 with both amounts 1 gives 4 of 4.
        if (Profile.MaxHealthAddAmount > 0)
        {
            Character.MaxHealth += Profile.MaxHealthAddAmount;
            Character.OnFxEvent(FxEventMapProfile.FxEvent.TreeOfLifeMaxHealthAdd, true);
        }

        if (Profile.HealedAmount > 0)
        {
            Character.AddHealth(Profile.HealedAmount);
            Character.OnFxEvent(FxEventMapProfile.FxEvent.TreeOfLifeHeal, true);
        }

        // The effects end on their own; the buff has nothing left to do.
        Stop();
        CallDestroy();
    }
}
