/*
 * Asset holding the ice explosion prefab for destructible objects.
 */
using UnityEngine;

public class DestructibleObjectsProfile : ScriptableObject
{
    public GameObject IceExplosionPrefab;
}
