/// <summary>
/// Makes the enemy block the next hit, then lets the character attack; returns false.
/// </summary>
public class EnemyActionBlock : EnemyActionBase
{
    public override bool IterateAfterHurt
    {
        get { return true; }
    }

    public override bool DoAction(MainCharacter character, Unit enemy)
    {
        enemy.BlockNextHit(character);
        character.Attack(enemy);
        return false;
    }
}
