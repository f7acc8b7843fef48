/*
 * Enemy feature that adds only a profile type and no behaviour.
 */
using UnityEngine;

public class NomadEnemyFeature : EnemyFeatureBase<NomadEnemyFeatureProfile>
{
}
