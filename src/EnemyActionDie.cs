/// <summary>
/// The character attacks the enemy; returns true, and IterateAfterHurt is true.
/// </summary>
public class EnemyActionDie : EnemyActionBase
{
    public override bool IterateAfterHurt
    {
        get { return true; }
    }

    public override bool DoAction(MainCharacter character, Unit enemy)
    {
        character.Attack(enemy);
        return true;
    }
}
