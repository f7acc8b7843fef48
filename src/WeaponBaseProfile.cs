/*
 * Abstract base for weapon and projectile profiles, giving both a collider radius.
 */
using UnityEngine; 
 
public abstract class WeaponBaseProfile : ScriptableObject, IObjectProfile 
{ 
    public float ColliderRadius; 
}
