/*
 * Makes an enemy wait until it is horizontally within the profile's stop distance of the
 * character, stand still for the profile's wait time, then run at the character with the rush
 * skill time factor. The rush starts only if the enemy is still idle when the wait ends.
 */
using System.Collections;

using UnityEngine;

public class RushingEnemyFeature : EnemyFeatureBase<RushingEnemyFeatureProfile>
{
    private void Start()
    {
        StartCoroutine(RushCoroutine());
    }
    
    IEnumerator RushCoroutine()
    {
        while (Mathf.Abs(Enemy.Pos.x - Global.Instance.Character.Pos.x) > Profile.StopDistance)
            yield return null;

        Enemy.AllowWalkToCharacter = false;
        Enemy.IsRushing = true;
        
        float waitTime = Profile.WaitTime;
        while (waitTime > 0)
        {
            // The wait counts enemy time, so time warp stretches or shortens it.
            waitTime -= TimeWarpContoller.Instance.EnemyDeltaTime;
            yield return null;
        }

        if (Enemy.CurrentState == Unit.UnitState.Idle)
        {
            Enemy.AllowWalkToCharacter = true;
            Enemy.RunInsteadOfWalk = true;
            Enemy.SkillTimeFactor = Profile.RushTimeFactor;
            Enemy.CurrentState = Unit.UnitState.WalkToCharacter;
        }
    }
}
