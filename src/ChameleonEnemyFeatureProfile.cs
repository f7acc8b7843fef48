/*
 * Enemy feature settings with priority 1. Create adds a ChameleonEnemyFeature to the enemy's
 * GameObject and initializes it with this profile.
 */
using UnityEngine;

public class ChameleonEnemyFeatureProfile : EnemyFeatureProfile
{
    public EnemyProfile[] MaskingEnemyProfiles;

    public override int Priority { get { return 1; } }

    public override void Create(Enemy enemy)
    {
        ChameleonEnemyFeature feature = enemy.gameObject.AddComponent<ChameleonEnemyFeature>();
        feature.Init(this);
    }
}
