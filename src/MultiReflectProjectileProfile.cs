/*
 * Projectile profile that adds only a MaxKillThrow count to ProjectileProfile.
 */
using UnityEngine; 
 
public class MultiReflectProjectileProfile : ProjectileProfile 
{ 
    public int MaxKillThrow; 
}
