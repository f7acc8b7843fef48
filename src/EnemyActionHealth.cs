/*
 * Logs an error and returns false without touching either unit.
 */
using UnityEngine;

public class EnemyActionHealth : EnemyActionBase
{
    public override bool DoAction(MainCharacter character, Unit enemy)
    {
        Debug.LogError("EnemyActionHealth not implemented");
        return false;
    }
}
