/*
 * Designer data for a weapon: its prefabs, the projectile it fires, animation exchangers for the
 * weapon and the character, transform links, type, reach, hit count, use time and a display
 * sprite.
 */
using System; 
using UnityEngine; 
 
[Serializable] 
public class WeaponProfile : WeaponBaseProfile 
{ 
    public GameObject WeaponPrefab; 
    public GameObject LyingEffectPrefab; 
 
    public ProjectileProfile Projectile; 
    public WeaponAnimationExchangeProfile AnimationExchanger; 
    public WeaponAnimationExchangeProfile CharacterAnimationExchanger; 
    public WeaponTransformMapProfile TransformMapProfile; 
    public Weapon.WeaponType WeaponType; 
    public float HitDistance; 
    public int HitCount; 
    public float UsingTime; 
    public Vector3 SpineLocalRotation; 
 
    public GameObject HandPrefab; 
 
    public Sprite WeaponChargesSprite; 
 
    public float NoAggregateTimer = 1f;

    public bool IsShotsProjectiles 
    { 
        get 
        { 
            // True only when a projectile profile is set and the type is Bow, ThrowingBig or
            // ThrowingSmall.
            return Projectile != null && (WeaponType == Weapon.WeaponType.Bow || WeaponType == Weapon.WeaponType.ThrowingBig || WeaponType == Weapon.WeaponType.ThrowingSmall); 
        } 
    } 
 
    public WeaponProfile ThrowingWeaponProfile; 
}
