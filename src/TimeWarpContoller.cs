/*
 * Acts as the scene clock, turning active TimeWarp instances into separate per-frame delta times
 * and running totals for character, enemies and particles. Profiles load from Resources into a
 * table indexed by warp type. StartTimeWarp adds warps, OnTouch and OnCharacterHurt drop warps
 * flagged to stop on those events, and Reset clears them all. Each Update advances every warp,
 * takes the slowest factor per channel, removes finished warps and scales Unity's frame time.
 * Other components read EnemyDeltaTime and similar properties, getting the values from the most
 * recent Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TimeWarpContoller : MonoBehaviour
{
    /// <summary>
    /// Multiplied by Time.deltaTime, this step is so large that MoveTowards in practice jumps
    /// straight to the target factor each frame rather than easing.
    /// </summary>
    private const float MaxTimescaleChangeSpeed = 999999f;
    public float WastedTime;

    /// <summary>
    /// Indexed by the integer value of WarpType. A type with no loaded profile stays null.
    /// </summary>
    private readonly TimeWarpProfile[] _warpMap =
        new TimeWarpProfile[Enum.GetValues(typeof(TimeWarp.WarpType)).Length];

    public readonly List<TimeWarp> CurrentTimeWarps = new List<TimeWarp>(5);
    public float WarpFactor = 1f;

    private readonly float[] _predictTime = new float[Enum.GetValues(typeof(TimeWarp.WarpType)).Length];

    public float ChainingFactor = 1f;

    public static TimeWarpContoller Instance { get; private set; }
    public float CharacterTimeWarpFactor { get; private set; }
    public float EnemyTimeWarpFactor { get; private set; }
    public float ParticleTimeWarpFactor { get; private set; }
    public float ParticleTime { get; private set; }
    public float CharacterTime { get; private set; }
    public float EnemyTime { get; private set; }
    public float EnemyFullTime { get; private set; }
    public float[] PredictTime { get { return _predictTime; } }
    public bool LockInput { get; private set; }
    public float EnemySpeedFactor { get; set; }
    public float EnemyFullTimeFactor { get { return EnemySpeedFactor * EnemyTimeWarpFactor; } }
    public float EnemyFullDeltaTime { get { return EnemyDeltaTime * EnemySpeedFactor; } }

    public float CharacterDeltaTime { get; private set; }
    public float EnemyDeltaTime { get; private set; }
    public float ParticleDeltaTime { get; private set; }

    private void Awake()
    {
        CharacterTimeWarpFactor = 1f;
        EnemyTimeWarpFactor = 1f;
        ParticleTimeWarpFactor = 1f;

        Instance = this;

        LoadTimeWarps();
    }

    private void LoadTimeWarps()
    {
        TimeWarpProfile[] profiles = Resources.LoadAll<TimeWarpProfile>("DesignData/TimeWarps");
        if (profiles == null || !profiles.Any())
        {
            return;
        }

        foreach (TimeWarpProfile profile in profiles)
        {
            // If two profiles share a WarpType, the one loaded later overwrites the earlier.
            int i = (int)profile.WarpType;
            _warpMap[i] = profile;
            _predictTime[i] = profile.PredictTime;
        }
    }

    private void Update()
    {
        // While paused, every delta and factor is zero, so the warped clocks stop. The warps
        // themselves are not updated, so their elapsed time also holds.
        if (Global.Instance.GamePause)
        {
            CharacterDeltaTime = 0f;
            EnemyDeltaTime = 0f;
            ParticleDeltaTime = 0f;

            CharacterTimeWarpFactor = 0f;
            EnemyTimeWarpFactor = 0f;
            ParticleTimeWarpFactor = 0f;
            return;
        }

        float characterFactor;
        float enemyFactor;
        float particleFactor;

        if (CurrentTimeWarps.Count == 0)
        {
            LockInput = false;
            characterFactor = 1f;
            enemyFactor = 1f;
            particleFactor = 1f;
        }
        else
        {
            float deltaTime = Time.deltaTime;

            characterFactor = 1f;
            enemyFactor = 1f;
            particleFactor = 1f;

            bool removeDone = false;
            bool lockInput = false;
            foreach (TimeWarp timeWarp in CurrentTimeWarps)
            {
                timeWarp.Update(deltaTime);
                // Overlapping warps combine by taking the minimum per channel, so warps at 0.5 and
                // 0.3 give 0.3. Starting from 1 caps the result at normal speed.
                characterFactor = Mathf.Min(characterFactor, timeWarp.CharacterWarpFactor);
                enemyFactor = Mathf.Min(enemyFactor, timeWarp.EnemyWarpFactor);
                particleFactor = Mathf.Min(particleFactor, timeWarp.ParticleSystemWarpfactor);
                // Warps that finish this frame still contribute their last sampled factors to this
                // frame's minimum before being removed.
                removeDone = removeDone || timeWarp.IsDone;
                lockInput = lockInput || timeWarp.LockInput;
            }

            LockInput = lockInput;

            if (removeDone)
            {
                CurrentTimeWarps.RemoveAll(x => x.IsDone);
            }

            if (CurrentTimeWarps.Count != 0)
            {
                // Accumulates how much enemy time was slowed, scaled by ChainingFactor. A factor
                // of 0.25 over a 0.02 s frame with chaining 1 adds 0.015. Nothing is added once
                // every warp has been removed.
                WastedTime += (1 - enemyFactor) * Time.deltaTime * ChainingFactor;
            }
        }

        CharacterTimeWarpFactor = Mathf.MoveTowards(CharacterTimeWarpFactor, characterFactor,
            Time.deltaTime * MaxTimescaleChangeSpeed);
        EnemyTimeWarpFactor = Mathf.MoveTowards(EnemyTimeWarpFactor, enemyFactor,
            Time.deltaTime * MaxTimescaleChangeSpeed);
        ParticleTimeWarpFactor = Mathf.MoveTowards(ParticleTimeWarpFactor, particleFactor,
            Time.deltaTime * MaxTimescaleChangeSpeed);

        CharacterDeltaTime = Time.deltaTime * CharacterTimeWarpFactor;
        EnemyDeltaTime = Time.deltaTime * EnemyTimeWarpFactor;
        ParticleDeltaTime = Time.deltaTime * ParticleTimeWarpFactor;

        CharacterTime += CharacterDeltaTime;
        EnemyTime += EnemyDeltaTime;
        ParticleTime += ParticleDeltaTime;
        // EnemyFullTime additionally scales by EnemySpeedFactor, which callers set.
        EnemyFullTime += EnemyFullDeltaTime;
    }

    private void KillAllTimeWarps()
    {
        CharacterTimeWarpFactor = 1;
        EnemyTimeWarpFactor = 1;
        ParticleTimeWarpFactor = 1;

        CurrentTimeWarps.Clear();
    }

    public TimeWarp StartTimeWarp(TimeWarpProfile warpProfile, bool replaceExisting = false,
        bool workOnBossFight = false)
    {
        // During a boss fight this returns null unless workOnBossFight is set, so callers must
        // handle null.
        if (!workOnBossFight && Global.Instance.CurrentBoss != null)
        {
            return null;
        }

        // EventController may substitute the profile. The new warp is added alongside existing
        // ones, and all of them combine by minimum.
        warpProfile = EventController.ProcessTimeWarp(warpProfile);

        var timeWarp = new TimeWarp(warpProfile);
        CurrentTimeWarps.Add(timeWarp);
        return timeWarp;
    }

    public TimeWarp StartTimeWarp(TimeWarp.WarpType warpType, bool replaceExisting = false, bool workOnBossFight = false)
    {
        if (!workOnBossFight && Global.Instance.CurrentBoss != null)
        {
            return null;
        }

        TimeWarpProfile warpProfile = _warpMap[(int)warpType];
        if (warpProfile == null)
        {
            // Returns null for a warp type with no loaded profile.
            return null;
        }

        return StartTimeWarp(warpProfile, replaceExisting, workOnBossFight: workOnBossFight);
    }

    public void Reset(bool resetCurrentTime)
    {
        KillAllTimeWarps();

        // Always restores WarpFactor from the spawner default. The accumulated clocks reset only
        // when requested.
        WarpFactor = EnemySpawner.Instance.DefaultTimeFactor;

        if (resetCurrentTime)
        {
            WastedTime = 0f;
            CharacterTime = 0f;
            EnemyTime = 0f;
            ParticleTime = 0f;

            EnemyFullTime = 0f;
        }
    }

    public float GetWarpedPredictTime(int idx)
    {
        // Scales a warp type's prediction time by WarpFactor, so 0.4 with a factor of 1.5 gives
        // 0.6. idx must be a valid WarpType index.
        return PredictTime[idx] * WarpFactor;
    }

    public void OnTouch()
    {
        // Iterates backwards so that RemoveAt does not shift unvisited entries and skip them.
        for (int i = CurrentTimeWarps.Count - 1; i >= 0; i--)
        {
            if (CurrentTimeWarps[i].Profile != null && CurrentTimeWarps[i].Profile.StopOnTouch)
            {
                CurrentTimeWarps.RemoveAt(i);
            }
        }
    }

    public void OnCharacterHurt()
    {
        for (int i = CurrentTimeWarps.Count - 1; i >= 0; i--)
        {
            if (CurrentTimeWarps[i].Profile != null && CurrentTimeWarps[i].Profile.StopOnCharacterHurt)
            {
                CurrentTimeWarps.RemoveAt(i);
            }
        }
    }

    void OnDestroy()
    {
        // Clears the static reference only if it still points here, so a newer instance is kept.
        if (TimeWarpContoller.Instance == this)
            TimeWarpContoller.Instance = null;
    }
}
