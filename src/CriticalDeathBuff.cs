/*
 * Plays a critical finishing move on the enemy named by the profile. Execute swaps the enemy for a
 * copy of its look in a death effect, teleports and orients the character, may play a
 * weapon-specific hit, and for a non-simple death starts its own time warp, camera curve and UI.
 * Update ends the buff when that warp finishes, a touch may end it a frame later, and a simple
 * death ends right after execution. Stop kills the enemy if still alive and restores the camera,
 * UI and scene mode; Instance points to the active buff until Stop or OnDestroy.
 */
using System.Collections;
using System.Linq;
using Extensions;
using FatalFight.Achievement;
using FMOD.Studio;
using MasterGame;
using UnityEngine;

public class CriticalDeathBuff : BuffBase<CriticalDeathBuffProfile>, IInputListener
{
    public static CriticalDeathBuff Instance;
    /// <summary>
    /// Set only by the delayed stop after a touch; until then input and enemies stay locked.
    /// </summary>
    private bool _isStopped;
    /// <summary>
    /// Kept apart from the base TimeWarp, so the base EnemiesCanHit check does not see this warp.
    /// </summary>
    private TimeWarp _timeWarp;
    private bool _isSimpleDeath;
    private bool _isAnimationExhanged;

    public override bool LockEnemies
    {
        get
        {
            return !_isStopped;
        }
    }

    public override bool LockInput
    {
        get
        {
            return !_isStopped;
        }
    }

    public override bool HasSpecialAnimation
    {
        get
        {
            return true;
        }
    }

    public override bool IsReadyToTimeWarp
    {
        get
        {
            return false;
        }
    }

    public override bool IsReadyToFovChange
    {
        get
        {
            return false;
        }
    }
    
    public override bool LockOrientation
    {
        get
        {
            return IsExecuted;
        }
    }

    public Enemy Enemy
    {
        get
        {
            return Profile.Enemy;
        }
    }

    public float TimeFactor
    {
        get
        {
            // For a non-simple death with a weapon-specific hit, the character runs on the curve
            // evaluated at the warp's elapsed time; otherwise the character's own factor is used.
            return !_isSimpleDeath && _isAnimationExhanged ? CriticalDeathController.Instance.Profile.ExchangedCharacterTimeFactorCurve.Evaluate(_timeWarp.TimeSinceStart) : Character.TimeFactor;
        }
    }

    private bool StopOnTouch
    {
        get
        {
            // A simple death always stops on touch, whatever the profile says.
            return _isSimpleDeath || Profile.CriticalDeath.StopOnTouch;
        }
    }

    public override void Execute()
    {
        // Without a target the buff ends before Instance is set.
        if (Enemy == null)
        {
            Stop();
            CallDestroy();
            return;
        }

        Instance = this;

        // Random.value lies in [0, 1], so a chance of 0.3 makes the death simple about 30% of the
        // time.
        _isSimpleDeath = CriticalDeathController.Instance.Profile.SimpleDeathChance > UnityEngine.Random.value;
        var effect = FxController.Instance.StartEffect(
            new FxMap.EffectAndTransformInfo()
            {
                EffectPrefab = Profile.CriticalDeath.DeathEffectPrefab,
                WarpTarget = global::TimeWarp.WarpTarget.Enemy,
                Important = true
            }, Enemy);
        effect.Effect.transform.position = Enemy.Pos;
        effect.Effect.transform.localScale = Enemy.transform.localScale;
        effect.Effect.transform.rotation = Quaternion.Euler(0, 90, 0);
        effect.Timer = 5;


        // Picks the entry whose weapon equals the current weapon profile, with null matching an
        // unarmed character.
        var exchangedAnimation = Profile.CriticalDeath.ExchangedAnimations.FirstOrDefault(ex => ex.Weapon == (Character.CurrentWeapon == null ? null : Character.CurrentWeapon.Profile));
        if (exchangedAnimation != null && exchangedAnimation.Hits.Length > 0)
        {
            Character.SetAnimation(Unit.MainAnimationState.CriticalHit, (int)exchangedAnimation.Hits.Random());

            if (Character.CurrentWeapon != null)
            {
                Weapon.WeaponType weaponType = Character.CurrentWeapon.Profile.WeaponType;
                if (weaponType == Weapon.WeaponType.MeleeCutting || weaponType == default(Weapon.WeaponType))
                {
                    ShowTrail();
                }
            }

            _isAnimationExhanged = true;
        }

        // The enemy's materials are copied onto the effect meshes and handlers so the effect looks
        // like the enemy it replaces.
        Material[] materials = Enemy.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials;
        foreach (SkinnedMeshRenderer rend in effect.Effect.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            rend.sharedMaterials = materials;
        }

        foreach (MaterialHandler hendler in effect.Effect.GetComponentsInChildren<MaterialHandler>())
        {
            Enemy.MaterialHandler.CopyTo(hendler);
        }

        Enemy.SetVisible(false);
        Enemy.LeaveBloodPool = false;
        Enemy.PlayDustOnDeath = false;
        Enemy.DestroyEnemyHitHints(true);

        QuestAndEvents.QuestSystem.IncProgress(QuestAndEvents.QuestType.UseCritical);

        CombatSceneGuiMap.Instance.OnCriticalDeath();
        Global.Instance.Character.TeleportToOpponent(Enemy, Profile.CriticalDeath.HitDistance);

        // Only a non-simple death gets the time warp, camera curve, critical UI and thunderstorm
        // light; Stop reverts these under the same condition.
        if (!_isSimpleDeath)
        {
            var profile = ScriptableObject.CreateInstance<TimeWarpProfile>();
            profile.WarpCurve = CriticalDeathController.Instance.Profile.TimeWarpCurve;
            profile.CharacterWarpFactor = CriticalDeathController.Instance.Profile.CharacterWarpFactor;
            profile.EnemiesWarpFactor = CriticalDeathController.Instance.Profile.EnemiesWarpFactor;
            profile.ParticlesWarpFactor = CriticalDeathController.Instance.Profile.ParticlesWarpFactor;
            profile.StopOnTouch = StopOnTouch;
            _timeWarp = TimeWarpContoller.Instance.StartTimeWarp(profile);
            CombatCamera.Instance.SetCustomSettings(CriticalDeathController.Instance.Profile.CameraFovCurve);
            CombatSceneGuiMap.Instance.SetCriticalDeathUI(true);

            if (ThunderstormMode.Instance != null)
            {
                MaterialController.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormLight;
            }
        }
        AchievementController.Instance.OnCriticalDeath();
        Global.Instance.AddInputListener(this);
        Character.OrientTo(Enemy);
        // Runs after the custom setup; the base warp and FOV steps stay off because both readiness
        // flags are false.
        base.Execute();

        if (_isSimpleDeath)
        {
            Stop();
            CallDestroy();
        }
    }

    private void ShowTrail()
    {
        StartCoroutine(ShowTrailCoroutine());
    }

    private IEnumerator ShowTrailCoroutine()
    {
        // The slice effects are swapped for the critical slice effect after three frames.
        yield return null;
        yield return null;
        yield return null;
        FxController.Instance.RemoveFxByPrefab(obj => obj.name.Contains("slice"), true);
        Character.OnFxEvent(FxEventMapProfile.FxEvent.SliceHitCritical, true);
    }

    protected override void Update()
    {
        base.Update();

        // A non-simple death ends as soon as its time warp completes.
        if (_timeWarp != null && _timeWarp.IsDone)
        {
            Stop();
            CallDestroy();
        }
    }

    public override void Stop()
    {
        CombatSceneGuiMap.Instance.SetFlawlessTimer();

        if (Enemy != null && !Enemy.IsDead)
        {
            // An enemy still alive is killed here, scored as unarmed or melee by the current
            // weapon.
            Enemy.DieInstantly(Character, Character.CurrentWeapon == null ? Scoring.HitType.Unarmed : Scoring.HitType.MeleeWeapon);
        }
        if (!_isSimpleDeath)
        {
            Character.LockAnimationChange = false;
            CombatCamera.Instance.CurrentMode = CombatCamera.CameraMode.Combat;
            CombatSceneGuiMap.Instance.SetCriticalDeathUI(false);
            if (ThunderstormMode.Instance != null)
            {
                MaterialController.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormDark;
            }
        }

        Global.Instance.RemoveInputListener(this);
        Instance = null;
        base.Stop();
	}
    private void Interrupt(UnitBase.Side buf)
    {
        if (StopOnTouch)
        {
            if (!_isSimpleDeath)
            {
                CombatCamera.Instance.CurrentMode = CombatCamera.CameraMode.Combat;
            }

            // The camera returns at once, but the stop is deferred one frame.
            StartCoroutine(StopDelayed());
        }
    }

    private IEnumerator StopDelayed()
    {
        yield return null;
        // Cleared before Stop so LockInput and LockEnemies release input and enemies.
        _isStopped = true;
        Stop();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Only clears Instance when it still points to this buff, so a newer one is not cleared.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnTouch(UnitBase.Side side)
    {
        Interrupt(side);
    }
}
