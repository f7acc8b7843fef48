/*
 * Logs an error, then the enemy and the character hit each other; returns true.
 */
using UnityEngine;

public class EnemyActionHit : EnemyActionBase
{
    public override bool DoAction(MainCharacter character, Unit enemy)
    {
        Debug.LogError("EnemyActionHit not implemented");

        enemy.Hit(character);
        character.Hit(enemy);
        return true;
    }
}
