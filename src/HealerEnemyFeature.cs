/*
 * Heals the player when the enemy carrying this feature is killed, or adds a score multiplier
 * instead if the character's health is already full. The kill handler is registered in Start,
 * removed in OnDestroy, and ignores kills of other enemies.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

public class HealerEnemyFeature : EnemyFeatureBase<HealerEnemyFeatureProfile>
{
    private void Start()
    {
        EventController.EnemyKilledProcessors.Add(ProcessEnemyKilled);
    }

    private void OnDestroy()
    {
        EventController.EnemyKilledProcessors.Remove(ProcessEnemyKilled);
    }

    void ProcessEnemyKilled([NotNull]Enemy enemy, [CanBeNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
    {
        var character = Global.Instance.Character;
        if (enemy == Enemy && character != null)
        {
            if (character.Health == character.MaxHealth)
                Scoring.Instance.AddScoreMultiplier(1, true);
            else
            {
                character.AddHealth(Profile.HealedLives);
                character.OnFxEvent(FxEventMapProfile.FxEvent.InternalReserves, true);
            }
        }
    }
}
