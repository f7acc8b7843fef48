/// <summary>
/// Stores the typed profile and this object's Enemy component when Init is called.
/// </summary>
public abstract class EnemyFeatureBase<T> : AbstractEnemyFeature where T : EnemyFeatureProfile
{
    protected T Profile;
    protected Enemy Enemy;

    public virtual void Init(T profile)
    {
        Profile = profile;
        Enemy = GetComponent<Enemy>();
    }
}
