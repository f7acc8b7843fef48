/*
 * Buff settings whose CreateBuff attaches a WeaponMasteryBuff. It holds a mastery multiplier, a
 * flawless factor, and the list of weapon types it covers.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponMasteryBuffProfile : BuffProfile
{
    public float WeaponMasteryMultiplier = 1.0f;
    public float FlawlessFactor = 1.0f;
    public List<Weapon.WeaponType> WeaponTypes = new List<Weapon.WeaponType>();

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<WeaponMasteryBuff>(gameObject, buffStarter, instantStart);
    }
}
