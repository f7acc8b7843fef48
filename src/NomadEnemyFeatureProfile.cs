using UnityEngine;

/// <summary>
/// Enemy feature settings with priority 3 and no fields; Create adds and initializes a
/// NomadEnemyFeature.
/// </summary>
public class NomadEnemyFeatureProfile : EnemyFeatureProfile
{
    public override int Priority { get { return 3; } }

    public override void Create(Enemy enemy)
    {
        NomadEnemyFeature feature = enemy.gameObject.AddComponent<NomadEnemyFeature>();
        feature.Init(this);
    }
}
