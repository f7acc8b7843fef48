using UnityEngine;

/// <summary>
/// Enemy feature settings with priority 4. Create adds a HealerEnemyFeature and initializes it with
/// this profile, whose HealedLives defaults to 1.
/// </summary>
public class HealerEnemyFeatureProfile : EnemyFeatureProfile
{
    public int HealedLives = 1;
    
    public override int Priority
    {
        get
        {
            return 4;
        }
    }

    public override void Create(Enemy enemy)
    {
        HealerEnemyFeature feature = enemy.gameObject.AddComponent<HealerEnemyFeature>();
        feature.Init(this);
    }
}
