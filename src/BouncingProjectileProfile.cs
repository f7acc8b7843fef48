/*
 * Projectile profile adding a blow-throw limit, miss and leave chances, a leave distance and a
 * flight-time range to ProjectileProfile.
 */
using UnityEngine; 
 
public class BouncingProjectileProfile : ProjectileProfile 
{ 
    public int MaxBlowThrow = 3; 
    public float MissChance = 0.3f; 
    public float LeaveAfterMissChance = 0.5f; 
    public float LeaveBlowDistance = 1f; 
    public float MinFlyTime = 1f; 
    public float MaxFlyTime = 2f; 
}
