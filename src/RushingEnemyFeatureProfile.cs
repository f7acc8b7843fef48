using UnityEngine;

/// <summary>
/// Enemy feature settings with priority 0, the lowest value among the feature profiles here. Create
/// adds a RushingEnemyFeature and initializes it with this profile.
/// </summary>
public class RushingEnemyFeatureProfile : EnemyFeatureProfile
{
    public float StopDistance;

    public float WaitTime;

    public float RushTimeFactor;
    
    public override int Priority
    {
        get
        {
            return 0;
        }
    }

    public override void Create(Enemy enemy)
    {
        RushingEnemyFeature feature = enemy.gameObject.AddComponent<RushingEnemyFeature>();
        feature.Init(this);
    }
}
