/*
 * Designer data for thrown and fired objects. It extends WeaponBaseProfile with prefabs for each
 * side and for hit and fight-off effects, flight speeds toward the character and the enemy, spin,
 * sound events and throw heights. BouncingProjectileProfile and MultiReflectProjectileProfile add
 * their own tuning on top of it. WeaponProfile refers to one through its Projectile field.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
 
[Serializable] 
public class ProjectileProfile : WeaponBaseProfile 
{ 
    public GameObject LeftSideProjectilePrefab; 
    public GameObject RightSideProjectilePrefab; 
    public GameObject HitEffectPrefab; 
    public GameObject FightOffEffectPrefab; 
 
    public bool HitEffectAtEnemyPos; 
    public bool RotateHitEffect = true; 
    public bool RotateFightOffEffect; 
 
    public GameObject HighlightPrefab; 
    public WeaponProfile DropWeaponProfile; 
 
    public float CharacterFlightVelocity; 
    public float EnemyFlightVelocity; 
 
    public Vector3 AngularVelocity; 
    public bool UseScale; 
 
    public Vector3 LeftStartRotation = new Vector3(0f,0f,0f); 
    /// <summary>
    /// The default differs from the left-side start rotation by 180 degrees about Z.
    /// </summary>
    public Vector3 RightStartRotation = new Vector3(0f,0f,180f); 
 
    public float OffScreenDestroyDistance = 1f; 
 
    public bool DestroyAfterCollision = true; 
 
	/// <summary>
	/// Every sound field defaults to None, which is -1 and so below the first listed sound.
	/// </summary>
	public SoundControllerProfile.BlockSounds BeatSoundEvent = SoundControllerProfile.BlockSounds.None; 
	public SoundControllerProfile.AtackSounds FlyFromEnemySoundEvent = SoundControllerProfile.AtackSounds.None; 
    public SoundControllerProfile.AtackSounds FlyFromCharacterSoundEvent = SoundControllerProfile.AtackSounds.None;
	public SoundControllerProfile.AtackSounds SpawnSoundEvent = SoundControllerProfile.AtackSounds.None;
	public SoundControllerProfile.AtackSounds HitSoundEvent = SoundControllerProfile.AtackSounds.None; 
 
 
    public WeaponProfile ReflectionWeapon; 
    public Unit.MainAnimationState ThrowEvent; 
 
    public float TopThrowHeight; 
    public float MiddleThrowHeight; 
    public float BottomThrowHeight; 
 
    public List<Unit.SpecialDeathType> DeathTypes = new List<Unit.SpecialDeathType>(); 
}
