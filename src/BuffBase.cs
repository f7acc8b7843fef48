/*
 * Runs the shared lifecycle of a timed combat buff bound to a typed profile. Init stores the
 * profile, Awake registers the buff, and Start either ends it at once if the event controller
 * refuses it or executes it when ready. Update retries execution and the camera, time-warp and
 * background effects each frame, then counts down Timer and ends the buff when it runs out. Stop
 * and CallDestroy undo the effects and notify the starter, while OnDestroy removes the buff from
 * the shared lists and its character event handlers.
 */
using System;
using System.Collections;
using FatalFight.Achievement;
using QuestAndEvents;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Profile is only set by Init, so members that read it assume Init has returned true first.
/// </summary>
public abstract class BuffBase<T> : AbstractBuff where T : BuffProfile
{
    protected T Profile;
    protected float Timer;

    protected TimeWarp TimeWarp;
    /// <summary>
    /// The lock state seen by the previous CheckEnemyLock call, so hit lockers get one more refresh
    /// on the call after the lock clears.
    /// </summary>
    private bool _oldLockEnemies;

    protected MainCharacter Character
    {
        get
        {
            return Global.Instance.Character;
        }
    }

    /// <summary>
    /// Each Can... flag pairs a one-shot "already done" state with a readiness check, so the
    /// matching step runs at most once per buff.
    /// </summary>
    public bool CanBeExecuted
    {
        get
        {
            return !IsExecuted && IsReadyToExecute;
        }
    }

    public bool CanStartTimeWarp
    {
        get
        {
            return !IsTimeWarpStarted && IsReadyToTimeWarp;
        }
    }

    public bool CanStartFovChange
    {
        get
        {
            return !IsCameraFovChanged && IsReadyToFovChange;
        }
    }

    public bool CanFadeInBacground
    {
        get
        {
            return !IsBackgroundFaded && IsReadyToFadeBackground;
        }
    }

    public override bool CanBeParallellyExecuted
    {
        get
        {
            return Profile.CanBeParallellyExecuted;
        }
    }

    public override BuffProfile BaseProfile
    {
        get
        {
            return Profile;
        }
    }

    /// <summary>
    /// Enemies may not hit while input is locked or while this buff's time warp is still running.
    /// </summary>
    public override bool EnemiesCanHit
    {
        get
        {
            return !LockInput && (TimeWarp == null || TimeWarp.IsDone);
        }
    }

    public override bool LockEnemies
    {
        get
        {
            return !EnemiesCanHit;
        }
    }

    protected virtual void Awake()
    {
        AllBuffs.AddUnique(this);
    }

    protected virtual void Start()
    {
        // A refused buff is destroyed before it executes or subscribes to the character's miss and
        // hurt events.
        if (!EventController.AllowStartBuff(this))
        {
            CallDestroy();
            return;
        }

        if (CanBeExecuted)
        {
            Execute();
        }

        Character.MissEvent += OnMissOrHurt;
        Character.HurtEvent += OnMissOrHurt;
    }

    protected virtual void OnMissOrHurt()
    {
        if (!DestroyOnMissOrHurt || IsStopped)
            return;

        Stop();
        CallDestroy();
    }

    public override void Execute()
    {
        // Set first, so the Update check and any repeated call see the buff as executed.
        IsExecuted = true;

        if (!ExecutedBuffs.Contains(this))
            ExecutedBuffs.Add(this);

        AchievementController.Instance.OnBuffStarted(this);

        if (!string.IsNullOrEmpty(Profile.NameKey))
        {
            if (Localization.Exists(Profile.NameKey))
            {
                CombatSceneGuiMap.Instance.ShowNotification(Localization.Get(Profile.NameKey), Profile.NotificationColor);
            }
            else
            {
                // A missing key only logs the stack trace, so the buff still starts without a
                // notification.
                Debug.LogError("notification key not found: " + Profile.NameKey + "\n" + new System.Diagnostics.StackTrace());
            }
        }

        Skill skill = BuffStarter as Skill;
        if (skill != null)
            skill.MakeSplash();

        if (BuffStarter is Skill)
        {
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Skill);
        }

        // The second argument is passed as true; Stop does not remove this multiplier.
        Scoring.Instance.AddScoreMultiplier(Profile.ScoreMultiplierIncrease, true);

        if (CanStartFovChange)
        {
            StartFovChange();
        }

        if (CanStartTimeWarp)
        {
            StartTimeWarp();
        }

        if (CanFadeInBacground)
        {
            FadeInBackground();
        }

        if (Profile.CombatPopupIcon != null)
        {
            CombatSceneGuiMap.Instance.ShowWeaponCharges();
        }

        EventController.OnBuffStarted(this);

        if (BuffStarter is Skill)
        {
            QuestSystem.IncProgress(QuestType.UseTypeSkill, ((Skill)BuffStarter).SkillName);
        }
        if (BuffStarter is ComboController)
        {
            QuestSystem.IncProgress(QuestType.UseCombo);
        }
    }

    protected void TryHideWeapon()
    {
        if (HideRangedWeapon)
        {
            if (Character.BackWeapon != null && Character.BackWeapon.Profile.TransformMapProfile != null)
            {
                Character.IsWeaponHidden = true;
            }
        }
    }

    public override bool Init(BuffProfile buffProfile)
    {
        // Returns false when the profile is not of type T, leaving Profile null.
        Profile = buffProfile as T;

        return Profile != null;
    }

    protected virtual void Update()
    {
        if (Character != null)
        {
            // Execute can happen in a later frame when the buff was not ready during Start.
            if (CanBeExecuted)
            {
                Execute();
            }

            if (IsExecuted)
            {
                if (CanStartFovChange)
                {
                    StartFovChange();
                }

                if (CanStartTimeWarp)
                {
                    StartTimeWarp();
                }

                if (CanFadeInBacground)
                {
                    FadeInBackground();
                }
            }
        }

        CheckEnemyLock();
 
        // A Timer of zero or less means no countdown, e.g. Timer 2 with DeltaTime 0.5 stops the
        // buff on the fourth frame, but Timer 0 never does.
        if (Timer <= 0 || Character == null)
            return;

        Timer -= Character.DeltaTime;
        if (Timer <= 0)
        {
            Stop();
            CallDestroy();
        }
    }

    private void CheckEnemyLock()
    {
        // Locking runs while locked and once more after the lock clears, e.g. states locked,
        // locked, unlocked, unlocked call the lockers on the first three calls only.
        bool locked = LockEnemies || !EnemiesCanHit;
        if (locked || _oldLockEnemies)
        {
            foreach (IInteractiveObject enemy in Global.Instance.AllInteractiveObjects)
            {
                enemy.StartInstantHitLocker();
            }
        }
        _oldLockEnemies = locked;
    }

    protected virtual void FadeInBackground()
    {
        if (IsBackgroundFaded || !Profile.BacgroindFadeEnabled)
        {
            return;
        }

        // Only the buff that faded in last keeps IsBackgroundFaded, so only it fades the
        // background out again.
        foreach (AbstractBuff buff in AllBuffs)
        {
            buff.IsBackgroundFaded = false;
        }

        IsBackgroundFaded = true;
        // The coroutine runs on Global so the delayed fade still happens after this buff is
        // destroyed.
        Global.Instance.StartCoroutine(FadeInDelayed());
    }

    protected virtual void FadeOutBackground()
    {
        if (!IsBackgroundFaded || !Profile.BacgroindFadeEnabled)
        {
            return;
        }

        IsBackgroundFaded = false;
        Global.Instance.StartCoroutine(FadeOutDelayed());
    }

    private IEnumerator FadeInDelayed()
    {
        if (Profile.BackgroundInDelay > 0)
            yield return new WaitForSeconds(Profile.BackgroundInDelay);

        CombatCamera.Instance.FadeIn(0, Profile.BackgroundFadeInAlpha, Profile.BackgroundFadeInTime, Profile.BackgroundFadeLayer);
    }

    private IEnumerator FadeOutDelayed()
    {
        if (Profile.BackgroundOutDelay > 0)
            yield return new WaitForSeconds(Profile.BackgroundOutDelay);

        CombatCamera.Instance.FadeOut(Profile.BackgroundFadeOutTime, Profile.BackgroundFadeLayer);
    }

    protected virtual void StartFovChange()
    {
        // The flag is set before the enabled check so a disabled profile is not rechecked every
        // frame.
        IsCameraFovChanged = true;
        if (!Profile.FovEnabled)
        {
            return;
        }

        CombatCamera.Instance.SetCustomSettings(Profile.CameraFovCurve);
    }

    protected virtual void StartTimeWarp()
    {
        IsTimeWarpStarted = true;
        if (!Profile.TimeWarpEnabled)
        {
            return;
        }

        // A runtime profile copied from the buff profile; the returned TimeWarp is what
        // EnemiesCanHit waits on.
        var profile = ScriptableObject.CreateInstance<TimeWarpProfile>();
        profile.WarpCurve = Profile.TimeWarpCurve;
        profile.CharacterWarpFactor = Profile.TimeWarpCharacterFactor;
        profile.EnemiesWarpFactor = Profile.TimeWarpEnemiesFactor;
        profile.ParticlesWarpFactor = Profile.TimeWarpParticlesFactor;
        profile.StopOnTouch = Profile.TimeWarpStopOnTouch;
        profile.MaxFactorToLockInput = Profile.MaxFactorToLockInput;

        TimeWarp = TimeWarpContoller.Instance.StartTimeWarp(profile);
    }

    protected virtual void OnDestroy()
    {
        // List removal happens before the Global check so the lists stay accurate during scene
        // teardown.
        ExecutedBuffs.Remove(this);
        AllBuffs.Remove(this);

        if (Global.Instance == null)
            return;

        if (this.Character != null)
        {
            Character.MissEvent -= OnMissOrHurt;
            Character.HurtEvent -= OnMissOrHurt;
        }

        if (AchievementController.Instance != null)
        {
            AchievementController.Instance.OnBuffStopped(this);
        }
    }

    public override bool AcceptAnimation(Unit.MainAnimationState animation)
    {
        return true;
    }

    public override void OnWeaponAggregated(Weapon weapon)
    {
    }

    public override void OnWeaponDropped(Weapon weapon)
    {
        
    }

    public override void Stop()
    {
        IsStopped = true;
        ExecutedBuffs.Remove(this);
        if (IsBackgroundFaded)
        {
            FadeOutBackground();
        }

        CheckEnemyLock();

        AchievementController.Instance.OnBuffStopped(this);
    }

    public override void CallDestroy()
    {
        // Unity defers the destruction to the end of the frame, so BuffStarter is still told about
        // completion in this call.
        Destroy(this);

        if (BuffStarter != null)
        {
            BuffStarter.OnBuffComplete();
        }
    }
}
