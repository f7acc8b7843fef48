using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weapon mastery: the character's weapons of the listed types get WeaponMasteryMultiplier times
/// their hits and using time. Weapon, Scoring and the flawless timers read WeaponTypes and
/// FlawlessFactor from every listed buff, so the mastery holds from creation until the buff is
/// gone.
/// </summary>
public class WeaponMasteryBuff : BuffBase<WeaponMasteryBuffProfile>
{
    public List<Weapon.WeaponType> WeaponTypes
    {
        get { return Profile.WeaponTypes; }
    }

    public float FlawlessFactor
    {
        get { return Profile.FlawlessFactor; }
    }

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override bool CanBeParallellyExecuted
    {
        get { return true; }
    }

    public override void Execute()
    {
        base.Execute();

        // Weapons taken before the buff existed are raised now; MasteryBuffApplied keeps a weapon
        // from being raised twice.
        ProcessWeapon(Character.CurrentWeapon);
        ProcessWeapon(Character.BackWeapon);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.WeaponMastery);
    }

    /// <summary>
    /// Called for each weapon a unit takes. Only the character's weapons of a listed type are
    /// raised, once per weapon whatever the number of mastery buffs: 3 hits and 10 s with 1.5 give
    /// 5 hits and 15 s.
    /// </summary>
    public void ProcessWeapon(Weapon weapon)
    {
        if (weapon == null || weapon.MasteryBuffApplied || IsStopped || Character == null
            || weapon.Owner != Character || !WeaponTypes.Contains(weapon.CurrentType))
        {
            return;
        }

        weapon.MasteryBuffApplied = true;

        var multiplier = Profile.WeaponMasteryMultiplier;
        weapon.StartHitCount = Mathf.RoundToInt(weapon.StartHitCount * multiplier);
        weapon.HitCount = Mathf.RoundToInt(weapon.HitCount * multiplier);
        weapon.StartUsingTime *= multiplier;
        weapon.UsingTime *= multiplier;
    }
}
