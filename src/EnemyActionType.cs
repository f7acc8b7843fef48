/*
 * Serializable holder of one action kind that builds the matching enemy action object.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyActionType
{
    public enum ActionType
    {
        Die,
        Flip,
        Block,
        Health,
        Hit,
        ThrowProjectile,
        RunAway
    }

    public ActionType CurrentAction;

    /// <summary>
    /// Die, Flip, Block, Health and Hit each give a new action, Health and Hit only after logging
    /// an error; ThrowProjectile and RunAway fall to the default case and return null.
    /// </summary>
    public static EnemyActionBase CreateEnemyAction(EnemyActionType enemyActionType)
    {
        switch (enemyActionType.CurrentAction)
        {
            case ActionType.Die:
                return new EnemyActionDie();
            case ActionType.Flip:
                return new EnemyActionFlip();
            case ActionType.Block:
                return new EnemyActionBlock();
            case ActionType.Health:
                Debug.LogError("ActionType.Health");
                return new EnemyActionHealth();
            case ActionType.Hit:
                Debug.LogError("ActionType.Hit");
                return new EnemyActionHit();
            default:
                return null;
        }
    }
}
