/*
 * Non-generic MonoBehaviour base that EnemyFeatureBase derives from.
 */
using UnityEngine;

public abstract class AbstractEnemyFeature : MonoBehaviour
{
}
