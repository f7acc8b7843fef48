/*
 * Models one slow-motion effect driven by a profile curve. Each Update samples the curve at the
 * elapsed time and blends the character, enemy and particle factors between normal speed 1 and the
 * sampled value, using per-channel profile weights. The effect's length is the latest curve key
 * time. It counts as done once elapsed time reaches that length or the controller no longer lists
 * it.
 */
using UnityEngine;

public class TimeWarp
{
    public enum WarpTarget
    {
        Effects,
        Character,
        Enemy
    }

    public enum WarpType
    {
        CharacterHurt,
        EnemyBlock,
        EnemeyHitAfterFlip,
        EnemyDeath,
        Unused1,
        GrabWeapon,
        EnemyFlip,
        Unused2,
        NextEnemyAfterFlipper,
        None,
        CharacterDeath,
        CharacterThrowProjectile,
        DeathStrikeBooster,
        CatchWeapon,
        ThrowCurrentWeapon
    }

    public TimeWarp(TimeWarpProfile timeWarpProfile)
    {
        Profile = timeWarpProfile;
        CharacterWarpFactor = 1f;
        EnemyWarpFactor = 1f;
        ParticleSystemWarpfactor = 1f;
        InitProfile();
    }

    public TimeWarpProfile Profile { get; private set; }
    public float CharacterWarpFactor { get; private set; }
    public float EnemyWarpFactor { get; private set; }
    public float ParticleSystemWarpfactor { get; private set; }
    public float TimeSinceStart { get; private set; }
    public float FullTime { get; private set; }
    public bool IsDone
    {
        get { return TimeSinceStart >= FullTime || !TimeWarpContoller.Instance.CurrentTimeWarps.Contains(this); }
    }

    public bool LockInput
    {
        // Locks input only while the character factor is below the profile threshold and the warp
        // cannot be cancelled by a touch.
        get { return Profile != null && Profile.MaxFactorToLockInput > CharacterWarpFactor && !Profile.StopOnTouch; }
    }

    private void InitProfile()
    {
        if (Profile == null)
        {
            return;
        }

        // FullTime ends up as the latest key time. Keys at negative times leave it at 0.
        foreach (var key in Profile.WarpCurve.keys)
        {
            float time = key.time;
            if (FullTime < time)
            {
                FullTime = time;
            }
        }
    }

    public void Update(float deltaTime)
    {
        if (Profile == null || TimeSinceStart > FullTime)
        {
            return;
        }

        float maxWarp = Profile.WarpCurve.Evaluate(TimeSinceStart);
        // Weight 0 keeps normal speed 1 and weight 1 takes the full curve value. A curve value of
        // 0.2 with weight 0.5 gives 0.6.
        CharacterWarpFactor = Mathf.Lerp(1f, maxWarp, Profile.CharacterWarpFactor);
        EnemyWarpFactor = Mathf.Lerp(1f, maxWarp, Profile.EnemiesWarpFactor);
        ParticleSystemWarpfactor = Mathf.Lerp(1f, maxWarp, Profile.ParticlesWarpFactor);
        // Elapsed time advances after sampling, so the first update samples the curve at 0.
        TimeSinceStart += deltaTime;
    }

    public void Release()
    {
        // Forces IsDone true without ever lowering the elapsed time.
        TimeSinceStart = Mathf.Max(TimeSinceStart, FullTime);
    }
}
