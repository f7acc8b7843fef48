using UnityEngine;

/// <summary>
/// Enemy feature settings with priority 5. Create adds an InvisibilityEnemyFeature and initializes
/// it with this profile.
/// </summary>
public class InvisibilityEnemyFeatureProfile : EnemyFeatureProfile
{
    /// <summary>
    /// Starts as a curve with no keys until edited in the asset.
    /// </summary>
    public AnimationCurve VisibilityCurve = new AnimationCurve();

    public override int Priority { get { return 5; } }

    public override void Create(Enemy enemy)
    {
        InvisibilityEnemyFeature feature = enemy.gameObject.AddComponent<InvisibilityEnemyFeature>();
        feature.Init(this);
    }
}
