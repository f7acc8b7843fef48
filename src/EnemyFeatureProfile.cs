/*
 * Abstract base for enemy feature settings. A subclass reports a Priority and implements Create to
 * attach its feature to an enemy.
 */
using UnityEngine;

public abstract class EnemyFeatureProfile : ScriptableObject
{
    public GameObject Prefab;
    public FxEventMapProfile.FxEvent Effect = FxEventMapProfile.FxEvent.None;

    public abstract int Priority { get; }

    public abstract void Create(Enemy enemy);
}
