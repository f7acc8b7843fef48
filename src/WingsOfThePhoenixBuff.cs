/*
 * Runs a screen-clearing skill for the character. Execute starts a material event, the activation
 * sound and the character flame, then either starts the skill at once or waits for a touch as an
 * input listener. StartSkill scans the visible units and projectiles, puts the character into its
 * buff animation facing right, and disables or kills each shooter. Update then runs countdowns on
 * Character.DeltaTime: AnimationDelay starts the phoenix effect, IgnitionTimer sets the targets
 * alight, and BurningTimer later kills them. Stop removes leftover flames, restores orientation,
 * state and weapon, and ends the material event.
 */
using System.Collections.Generic;
using System.Linq;
using MasterGame;
using UnityEngine;

public class WingsOfThePhoenixBuff : BuffBase<WingsOfThePhoenixProfile>, IInputListener
{
    #region IInputListener

    public void OnTouch(UnitBase.Side side)
    {
        StartSkill(side);
    }

    #endregion

    private List<IInteractiveObject> _targets = new List<IInteractiveObject>();

    /// <summary>
    /// Until StartSkill runs, the buff behaves like an ordinary pickup: enemies can hit, a miss or
    /// hurt destroys it, and killed enemies drop weapons. Afterwards all three flip and enemies are
    /// locked.
    /// </summary>
    public override bool LockInput
    {
        get { return true; }
    }

    public override bool HasSpecialAnimation
    {
        get { return _isStarted; }
    }

    public override bool LockEnemies
    {
        get { return _isStarted; }
    }

    public override bool KilledEnemiesDropWeapons
    {
        get { return !_isStarted; }
    }

    public override bool IsStarted
    {
        get { return _isStarted; }
    }

    public override bool AllowCharacterThrowWeapon
    {
        get { return _isStarted; }
    }

    public override bool HideRangedWeapon
    {
        get { return true; }
    }

    public override bool EnemiesCanHit
    {
        get { return !_isStarted; }
    }

    public override bool DestroyOnMissOrHurt
    {
        get { return !_isStarted; }
    }

    private float _delay;
    private UnitBase.Side _oldOrientation;
    private float _enemyBurnDelayTimer;
    private float _enemySmokeDelayTimer;

    private bool _isStarted;

    private List<FxController.ParticleSystemContainer> _characterFlame;
    private FMOD.Studio.EventInstance _activationSound;

    public override void Execute()
    {
        base.Execute();

        MaterialController.Instance.StopEvent(this);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WingsOfThePhoenix, this, new[]
        {
            Character.GetComponent<MaterialHandler>()
        });


        // The activation sound and the character flame play while the buff waits for the touch.
        // StartSkill stops the sound and removes the flame.
        _activationSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.WingsOfThePhoenixActivation);

        _characterFlame = Character.OnFxEvent(FxEventMapProfile.FxEvent.WingsOfThePhoenixCharacterFlame);

        if (InstantStart)
        {
            StartSkill(Random.value < 0.5f ? UnitBase.Side.Left : UnitBase.Side.Right);
        }
        else
        {
            // Touch input then reaches OnTouch, which calls StartSkill. Stop unregisters the
            // listener.
            Global.Instance.AddInputListener(this);
        }
    }

    private void StartSkill(UnitBase.Side side)
    {
        // Keeps a second touch, or a touch after an instant start, from restarting the timers.
        if (_isStarted)
            return;

        // This scan fixes which objects BurnTargets sets alight. KillTargets scans again later.
        ScanTargets();

        Timer = Profile.SkillTimer;
        _delay = Profile.AnimationDelay;
        _enemyBurnDelayTimer = Profile.IgnitionTimer;
        _enemySmokeDelayTimer = Profile.BurningTimer;

        _oldOrientation = Character.Orientation;
        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, (int)Unit.BuffState.WingsOfThePhoenix, false);
        Character.RotateToSide(UnitBase.Side.Right);

        // ToList takes a snapshot, so changes made to Shooters during the loop don't disturb it. A
        // shooter is reported killed if its projectile hasn't been thrown, and killed outright if
        // its smoke hasn't been thrown.
        foreach (var shooter in Global.Instance.Shooters.ToList())
        {
            shooter.AllowThrowProjectile = false;
            if (!shooter.IsProjectileThrown)
                InteractiveObjectListener.OnInteractiveObjectKilled(shooter);

            if (!shooter.IsSmokeThrown)
                shooter.Kill();
        }

        foreach (var characterFlame in _characterFlame)
        {
            FxController.Instance.RemoveFx(characterFlame);
        }
        // Set to null so Stop's null check skips removing the flames a second time.
        _characterFlame = null;

        if (_activationSound != null)
        {
            _activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.WingsOfThePhoenix);

        TryHideWeapon();

        _isStarted = true;
    }

    protected override void Update()
    {
        base.Update();

        if (!_isStarted)
            return;

        UpdateDelay();
        UpdateEnemyBurnTimer();
        UpdateSmokeTimer();
    }

    private void UpdateDelay()
    {
        // With a non-positive AnimationDelay, StartFx is never called.
        if (_delay <= 0f)
            return;

        _delay -= Character.DeltaTime;

        if (_delay > 0f)
            return;

        StartFx();
    }

    private void ScanTargets()
    {
        // A target counts when its horizontal gap to the character, minus its collider radius, is
        // under half the camera width. Example: width 20, gap 12 and radius 3 give 9 < 10, so the
        // target is included; with radius 1, 11 is not.
        var cameraSceneWidth = CombatCamera.Instance.SceneWidth;
        _targets = Global.Instance.AllInteractiveObjects
            .Where(x => (x as Unit) != null || (x as Projectile) != null)
            .Where(x => x != Character && !x.IsDead && !x.IsDestroyed)
            .Where(x => (Mathf.Abs(x.Pos.x - Character.Pos.x) - x.ColliderRadius) < cameraSceneWidth / 2f)
            .ToList();
    }

    private void UpdateSmokeTimer()
    {
        // The smoke countdown starts only after the burn timer has gone negative, and it stops
        // once it has itself gone negative, so KillTargets runs once. Example: IgnitionTimer 1 and
        // BurningTimer 0.5 burn the targets about 1 second after StartSkill and kill them about
        // 1.5 seconds after it.
        if (_enemyBurnDelayTimer >= 0f || _enemySmokeDelayTimer < 0f)
            return;

        _enemySmokeDelayTimer -= Character.DeltaTime;

        if (_enemySmokeDelayTimer >= 0f)
            return;

        KillTargets();
    }

    private void UpdateEnemyBurnTimer()
    {
        if (_enemyBurnDelayTimer < 0f)
            return;

        _enemyBurnDelayTimer -= Character.DeltaTime;

        if (_enemyBurnDelayTimer >= 0f)
            return;

        BurnTargets();
    }

    private void KillTargets()
    {
        // Rescanning also catches objects that came into range after the burn, though they were
        // never set alight.
        ScanTargets();

        foreach (var obj in _targets)
        {
            if (obj == null || obj.IsDead || obj.IsDestroyed)
                continue;

            var enemy = obj as Enemy;
            if (enemy != null)
            {
                // Undoes the animation lock set in BurnTargets before the enemy dies.
                enemy.LockAnimationChange = false;
                enemy.RemoveAllWeapons();
            }

            if (enemy != null)
            {
                enemy.DieInstantly(Scoring.HitType.SkillCast);
            }
            else
            {
                obj.DieInstantly(Character, Scoring.HitType.SkillCast);
            }


            // Bosses die but keep their game object. Every other target is dropped from the pool's
            // tracking and destroyed.
            if (enemy != null && enemy.Type == Unit.UnitType.Boss)
                continue;

            var monoBehaviour = obj as MonoBehaviour;
            if (monoBehaviour != null)
            {
                ObjectPool.ForgetObject(monoBehaviour.gameObject);
                Destroy(monoBehaviour.gameObject);
            }
        }
    }

    private void BurnTargets()
    {
        foreach (var obj in _targets.Where(x => x != null && x.FxEventMap != null))
        {
            obj.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FlamingPhoenix);

            var unit = obj as Unit;
            if (unit != null)
            {
                // Hurt animation variant 2 is locked so nothing overrides it until KillTargets
                // unlocks it.
                unit.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
                unit.LockAnimationChange = true;
            }
        }
    }

    public override void Stop()
    {
        if (_characterFlame != null)
        {
            foreach (var characterFlame in _characterFlame)
            {
                FxController.Instance.RemoveFx(characterFlame);
            }
        }
        _characterFlame = null;
        // If Stop comes before StartSkill, _oldOrientation still holds the enum's default value.
        Character.RotateToSide(_oldOrientation);
        Character.CurrentState = Unit.UnitState.Idle;

        base.Stop();

        MaterialController.Instance.StopEvent(this);

        Global.Instance.RemoveInputListener(this);
        Character.IsWeaponHidden = false;
    }

    private void StartFx()
    {
        MaterialController.Instance.StopEvent(this);
        // Restarts the material event with an empty handler array, replacing the one Execute
        // started on the character's MaterialHandler.
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WingsOfThePhoenix, this, new MaterialHandler[0]);

        Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Pheonix);
    }
}
