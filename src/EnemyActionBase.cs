/// <summary>
/// Base for enemy actions run on a character and an enemy; IterateAfterHurt defaults to false.
/// </summary>
public abstract class EnemyActionBase
{
    public abstract bool DoAction(MainCharacter character, Unit enemy);

    public virtual bool IterateAfterHurt
    {
        get { return false; }
    }
}
