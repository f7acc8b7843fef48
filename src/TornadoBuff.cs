/*
 * Runs a skill buff in two phases. Execute plays the activation effect and sound, then either
 * starts at once or waits for a touch that OnTouch passes to StartSkill. StartSkill fixes the
 * targets, resets the clock and turns the character into the whirlwind. Update then advances
 * _skillTime and fires the hide, the pull start, the per-frame pull and the kill against the
 * profile's thresholds, the hide, pull start and kill once each. The target lists and effect
 * handles are shared by these steps, and Stop releases whatever is still held.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Tornado: armed by Execute, started by the next touch (or at once). The character turns into a
/// whirlwind and vanishes, pulls every on-screen enemy in after EnemyMoveDelay and tears them all
/// apart at AllEnemyDeadTime; the buff ends after Timer.
/// </summary>
public class TornadoBuff : BuffBase<TornadoBuffProfile>, IInputListener
{
    #region IInputListener implementation

    /// <summary>
    /// The touching side is not used; any touch starts the whirlwind.
    /// </summary>
    public void OnTouch(UnitBase.Side side)
    {
        StartSkill();
    }

    #endregion

    /// <summary>
    /// Filled by ScanTargets at the start; KillTargets rescans and overwrites it.
    /// </summary>
    private readonly List<ISceneObject> _targets = new List<ISceneObject>();
    /// <summary>
    /// Filled when the pull begins, and PullTargets walks only this map, so only targets still
    /// alive at that moment are moved.
    /// </summary>
    private readonly Dictionary<ISceneObject, Vector3> _targetStartPositions = new Dictionary<ISceneObject, Vector3>();
    private readonly List<FxController.ParticleSystemContainer> _enemyEffects = new List<FxController.ParticleSystemContainer>();
    /// <summary>
    /// Set back to null once removed, so StartSkill and Stop never remove the same effects twice.
    /// </summary>
    private List<FxController.ParticleSystemContainer> _characterEffects;
    private FxController.ParticleSystemContainer _tornadoEffect;
    private FMOD.Studio.EventInstance _activationSound;

    /// <summary>
    /// Seconds since StartSkill, counted in Character.DeltaTime, so every profile threshold is
    /// measured on that clock.
    /// </summary>
    private float _skillTime;
    /// <summary>
    /// These four flags latch: once set, they stay set for the rest of this buff.
    /// </summary>
    private bool _isStarted;
    private bool _isCharacterHidden;
    private bool _isPulling;
    private bool _isEnemiesKilled;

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

    /// <summary>
    /// While the whirlwind runs, killed enemies drop nothing; KillTargets also strips their weapons
    /// before they die.
    /// </summary>
    public override bool KilledEnemiesDropWeapons
    {
        get { return !_isStarted; }
    }

    public override bool CalculateKilledUnits
    {
        get { return false; }
    }

    public override bool IsStarted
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

    public override void Execute()
    {
        base.Execute();

        // Kept so StartSkill can swap them for the tornado effect, or Stop can remove them if the
        // whirlwind never starts.
        _characterEffects = Character.OnFxEvent(FxEventMapProfile.FxEvent.TornadoCharacter, true);
        _activationSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs,
            (int) SoundControllerProfile.BuffSounds.TornadoActivation);

        if (InstantStart)
        {
            StartSkill();
        }
        else
        {
            // Stop removes this listener again.
            Global.Instance.AddInputListener(this);
        }
    }

    /// <summary>
    /// Touches before Execute or after the start are ignored, so the whirlwind runs at most once.
    /// </summary>
    private void StartSkill()
    {
        if (_isStarted || !IsExecuted || Character == null)
        {
            return;
        }

        ScanTargets();

        // The buff's Timer is set here, at the start, not in Execute.
        Timer = Profile.Timer;
        _skillTime = 0f;

        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, (int) Unit.BuffState.Tornado, false);

        // Shooters cannot throw into the whirlwind; those still holding their projectile count as
        // killed.
        foreach (var shooter in Global.Instance.Shooters.ToList())
        {
            shooter.AllowThrowProjectile = false;
            if (!shooter.IsProjectileThrown)
            {
                InteractiveObjectListener.OnInteractiveObjectKilled(shooter);
            }
            if (!shooter.IsSmokeThrown)
            {
                shooter.Kill();
            }
        }

        // The activation effects give way to the tornado effect started below.
        RemoveEffects(_characterEffects);
        _characterEffects = null;

        if (_activationSound != null)
        {
            _activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs,
            (int) SoundControllerProfile.BuffSounds.TornadoAction);

        _tornadoEffect = FxController.Instance.StartEffect(Profile.TornadoEffectPrefab, Character, Character.Pos, null, true);
        if (_tornadoEffect != null)
        {
            // Unlimited keeps the tornado alive until Stop removes it, with the soft-remove timer
            // as its fade.
            _tornadoEffect.Unlimited = true;
            _tornadoEffect.SoftRemoveTimer = Profile.EffectSoftRemoveTimer;
        }

        TryHideWeapon();

        // Set last, so the guard in StartSkill and the overridden flags switch over only after
        // setup is done.
        _isStarted = true;
    }

    protected override void Update()
    {
        base.Update();
        if (!_isStarted || IsStopped || Character == null)
        {
            return;
        }

        _skillTime += Character.DeltaTime;

        // With CharacterDisappearTimer 0.3, EnemyMoveDelay 0.5 and AllEnemyDeadTime 1.5, the
        // character hides at 0.3 s, the pull runs from 0.5 s, and the targets die at 1.5 s.
        if (!_isCharacterHidden && _skillTime >= Profile.CharacterDisappearTimer)
        {
            _isCharacterHidden = true;
            Character.SetVisible(false);
        }

        if (!_isPulling && _skillTime >= Profile.EnemyMoveDelay)
        {
            StartPulling();
        }

        // On the frame that crosses AllEnemyDeadTime, the pull runs first with progress clamped to
        // 1, so the targets die at the centre.
        if (_isPulling && !_isEnemiesKilled)
        {
            PullTargets();
        }

        // If AllEnemyDeadTime is not above EnemyMoveDelay, pull start, pull and kill all happen in
        // the same frame.
        if (!_isEnemiesKilled && _skillTime >= Profile.AllEnemyDeadTime)
        {
            _isEnemiesKilled = true;
            KillTargets();
        }
    }

    /// <summary>
    /// Keeps units and projectiles whose collider edge lies within half the camera width of the
    /// character.
    /// </summary>
    private void ScanTargets()
    {
        var cameraSceneWidth = CombatCamera.Instance.SceneWidth;
        _targets.Clear();
        // Only the x distance counts; e.g. scene width 20 with the character at x 0: an enemy at x
        // 11 with radius 1.5 gives 9.5 < 10 and is kept, one at x 12 with radius 1 gives 11 and is
        // not.
        _targets.AddRange(Global.Instance.AllInteractiveObjects.OfType<ISceneObject>()
            .Where(x => (x as Unit) != null || (x as Projectile) != null)
            .Where(x => x != Character && !x.IsDead && !x.IsDestroyed)
            .Where(x => (Mathf.Abs(x.Pos.x - Character.Pos.x) - x.ColliderRadius) < cameraSceneWidth / 2f));
    }

    private void StartPulling()
    {
        _isPulling = true;

        foreach (var target in _targets)
        {
            if (target == null || target.IsDead || target.IsDestroyed)
            {
                continue;
            }

            // The start is recorded when the pull begins, not at scan time, so movement in between
            // is kept.
            _targetStartPositions[target] = target.Pos;

            var unit = target as Unit;
            if (unit != null)
            {
                // LockAnimationChange holds this pose during the pull; KillTargets clears it on
                // enemies before they die.
                unit.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
                unit.LockAnimationChange = true;
            }

            var monoBehaviour = target as MonoBehaviour;
            if (monoBehaviour == null)
            {
                continue;
            }

            // The effect follows its enemy until the enemies are torn apart.
            var effect = FxController.Instance.StartEffect(Profile.EnemyEffectPrefab, monoBehaviour.transform, target);
            if (effect != null)
            {
                effect.InheritPosition = true;
                // Equals the pull duration, clamped at zero; e.g. 1.5 − 0.5 gives 1 s.
                effect.InheritionTimer = Mathf.Max(0f, Profile.AllEnemyDeadTime - Profile.EnemyMoveDelay);
                effect.Unlimited = true;
                effect.SoftRemoveTimer = Profile.EffectSoftRemoveTimer;
                _enemyEffects.Add(effect);
            }
        }
    }

    /// <summary>
    /// Moves each target in a straight line from where the pull found it to the whirlwind, arriving
    /// at AllEnemyDeadTime; e.g. halfway through the pull a target is halfway there.
    /// </summary>
    private void PullTargets()
    {
        var pullDuration = Profile.AllEnemyDeadTime - Profile.EnemyMoveDelay;
        // E.g. EnemyMoveDelay 0.5, AllEnemyDeadTime 1.5 and _skillTime 0.75 give 0.25 / 1 = 0.25,
        // so a target that started at x 8 with the centre at 0 stands at x 6. A zero or negative
        // duration jumps the targets straight to the centre.
        var progress = pullDuration > 0f ? Mathf.Clamp01((_skillTime - Profile.EnemyMoveDelay) / pullDuration) : 1f;
        var center = Character.Pos;

        foreach (var pair in _targetStartPositions)
        {
            var target = pair.Key;
            if (target == null || target.IsDead || target.IsDestroyed)
            {
                continue;
            }

            var start = pair.Value;
            // Only x changes; height and depth keep their start values, so targets slide sideways.
            target.Pos = new Vector3(Mathf.Lerp(start.x, center.x, progress), start.y, start.z);
        }
    }

    private void KillTargets()
    {
        // Targets that came into range during the pull are torn apart too.
        var targets = _targets.ToList();
        // ScanTargets replaces _targets, which is why the copy above is taken first.
        ScanTargets();
        // Adds only targets not already listed, so none is killed twice.
        targets.AddRange(_targets.Where(t => !targets.Contains(t)));

        foreach (var target in targets)
        {
            if (target == null || target.IsDead || target.IsDestroyed)
            {
                continue;
            }

            var enemy = target as Enemy;
            if (enemy != null)
            {
                enemy.LockAnimationChange = false;
                enemy.RemoveAllWeapons();
                enemy.DieInstantly(Scoring.HitType.SkillCast, true);
            }
            else
            {
                // Non-enemy targets such as projectiles die with the character credited.
                target.DieInstantly(Character, Scoring.HitType.SkillCast);
            }

            // Bosses are killed but their objects are kept.
            if (enemy != null && enemy.Type == Unit.UnitType.Boss)
            {
                continue;
            }

            var monoBehaviour = target as MonoBehaviour;
            if (monoBehaviour != null)
            {
                ObjectPool.ForgetObject(monoBehaviour.gameObject);
                Destroy(monoBehaviour.gameObject);
            }
        }

        RemoveEffects(_enemyEffects);
        _enemyEffects.Clear();
        _targetStartPositions.Clear();

        // The count includes entries skipped above as already dead, so the meat effect plays
        // whenever the list has any entry.
        if (targets.Count != 0)
        {
            FxController.Instance.StartEffect(Profile.MeatEffectPrefab, Character, Character.Pos, null, true);
        }
    }

    /// <summary>
    /// Accepts null, which _characterEffects is before Execute and after its effects have been
    /// removed.
    /// </summary>
    private static void RemoveEffects(IEnumerable<FxController.ParticleSystemContainer> effects)
    {
        if (effects == null)
        {
            return;
        }

        foreach (var effect in effects)
        {
            FxController.Instance.RemoveFx(effect);
        }
    }

    /// <summary>
    /// Undoes what Execute and StartSkill set, whether or not the whirlwind started; the tornado
    /// fades out over EffectSoftRemoveTimer.
    /// </summary>
    public override void Stop()
    {
        // Needed when the whirlwind never started, since only StartSkill stops this sound
        // otherwise.
        if (_activationSound != null)
        {
            _activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        RemoveEffects(_characterEffects);
        _characterEffects = null;
        RemoveEffects(_enemyEffects);
        _enemyEffects.Clear();

        if (_tornadoEffect != null)
        {
            FxController.Instance.RemoveFx(_tornadoEffect);
            _tornadoEffect = null;
        }

        // Visibility is restored only if Update hid the character.
        if (_isCharacterHidden)
        {
            _isCharacterHidden = false;
            Character.SetVisible(true);
        }

        // Only StartSkill put the character in the Buff state, so Idle is restored only in that
        // case.
        if (_isStarted)
        {
            Character.CurrentState = Unit.UnitState.Idle;
        }

        base.Stop();

        Global.Instance.RemoveInputListener(this);
        Character.IsWeaponHidden = false;
    }
}
