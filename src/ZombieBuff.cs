/*
 * Runs a fixed buff that starts as soon as it is executed. Execute picks a random side, and
 * StartSkill sets the skill timer, hides the weapon, plays the zombie buff animation facing right
 * and plays its sound. Stop turns the character back to the saved orientation, returns it to idle
 * and shows the weapon again.
 */
using UnityEngine;
using MasterGame;

public class ZombieBuff : BuffBase<ZombieProfile>
{
    /// <summary>
    /// Unlike the phoenix buff, these flags never change: input and enemies stay locked, enemies
    /// can't hit, and a miss or hurt doesn't end the buff.
    /// </summary>
    public override bool LockInput
    {
        get { return true; }
    }

    public override bool HasSpecialAnimation
    {
        get { return true; }
    }

    public override bool LockEnemies
    {
        get { return true; }
    }

    public override bool KilledEnemiesDropWeapons
    {
        get { return false; }
    }

    public override bool IsStarted
    {
        get { return true; }
    }

    public override bool AllowCharacterThrowWeapon
    {
        get { return true; }
    }

    public override bool HideRangedWeapon
    {
        get { return true; }
    }

    public override bool EnemiesCanHit
    {
        get { return false; }
    }

    public override bool DestroyOnMissOrHurt
    {
        get { return false; }
    }

    /// <summary>
    /// Saved in StartSkill and restored in Stop.
    /// </summary>
    private UnitBase.Side _oldOrientation;
    private const bool _isStarted = true;

    public override void Execute()
    {
        base.Execute();
        StartSkill(Random.value < 0.5f ? UnitBase.Side.Left : UnitBase.Side.Right);
    }

    private void StartSkill(UnitBase.Side side)
    {
        Timer = Profile.SkillTimer;

        _oldOrientation = Character.Orientation;
        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, (int)Unit.BuffState.Zombie, false);
        Character.RotateToSide(UnitBase.Side.Right);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.Zombie);

        TryHideWeapon();
    }

    public override void Stop()
    {
        Character.RotateToSide(_oldOrientation);
        Character.CurrentState = Unit.UnitState.Idle;

        base.Stop();

        MaterialController.Instance.StopEvent(this);

        Character.IsWeaponHidden = false;
    }
}
