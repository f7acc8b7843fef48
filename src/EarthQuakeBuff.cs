/*
 * Runs a two-step earthquake skill. Execute tints the character, starts character effects and a
 * looping sound, and registers for touches. The first touch after that records nearby enemies and
 * projectiles, disables shooters, swaps the effects and sound, and sets _isStarted, which flips
 * the override flags. Update then counts down the profile timers, crashes destructible objects
 * once and grows a kill wave outward from the character. It stops and destroys the buff once every
 * recorded target is gone and the main timer has run out.
 */
using System.Collections.Generic;
using System.Linq;
using MasterGame;
using UnityEngine;

public class EarthQuakeBuff : BuffBase<EarthQuakeBuffProfile>, IInputListener
{
    #region IInputListener implementation

    /// <summary>
    /// Every touch is forwarded, but StartSkill ignores it unless Execute has run and the skill has
    /// not yet started.
    /// </summary>
    public void OnTouch(UnitBase.Side side)
    {
        StartSkill(side);
    }

    #endregion

    private List<ISceneObject> _targets;
    private float _killDistance;
    private float _timer;
    private float _skillStartTimer;
    private float _effectTimer;
    private bool _effectsStarted;
    private bool _objectsCrashed;
    private bool _isStarted;
    private List<FxController.ParticleSystemContainer> _characterEffects;
    private FMOD.Studio.EventInstance _loopEffect;

    public EarthQuakeBuff()
    {

    }

    /// <summary>
    /// These flags switch when the touch starts the skill. While waiting, killed enemies drop
    /// weapons, enemies can hit and a miss or hurt destroys the buff. Once started, those turn off,
    /// flippers can be killed, enemies are locked and the special animation applies.
    /// </summary>
    public override bool KilledEnemiesDropWeapons
    {
        get { return !_isStarted; }
    }

    public override bool IsCanKillFlippers
    {
        get { return _isStarted; }
    }

    public override bool HasSpecialAnimation
    {
        get { return _isStarted; }
    }

    public override bool EnemiesCanHit
    {
        get { return !_isStarted; }
    }

    public override bool LockInput
    {
        get { return true; }
    }

    public override bool LockEnemies
    {
        get { return _isStarted; }
    }

    public override bool CalculateKilledUnits
    {
        get { return false; }
    }

    public override bool IsStarted
    {
        get { return _isStarted; }
    }

    public override bool DestroyOnMissOrHurt
    {
        get { return !_isStarted; }
    }

    public override void Execute()
    {
        base.Execute();
        // apply shader to enemies
        var materialHandlers = new[] {Character.GetComponent<MaterialHandler>()};
        // Only the character's handler is passed, so the earthquake shader covers just the
        // character until StartSkill restarts the event without a handler list. Stopping first
        // drops any event this buff already owns.
        MaterialController.Instance.StopEvent(this);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.EarthQuake, this, materialHandlers);
        _characterEffects = Character.OnFxEvent(FxEventMapProfile.FxEvent.EarthQuakeCharacter, true);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.EarthQuakeActivation);
        // Kept so the loop can be faded out when the skill starts or the buff stops.
        _loopEffect = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.EarthQuakeIntermediateLoop);
        Global.Instance.AddInputListener(this);
    }

    private void StartSkill(UnitBase.Side side)
    {
        // Touches before Execute, or repeated touches after the start, do nothing.
        if (_isStarted || !IsExecuted)
        {
            return;
        }
        // scan crashable objects
        ScanTargets();
        _timer = Profile.Timer;
        _skillStartTimer = Profile.KillTimer;
        _effectTimer = Profile.EffectTimer;
        Character.IsWeaponHidden = true;
        
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, 5, false);
        // The side passed in from the touch is not used here; the character always turns left.
        Character.RotateToSide(UnitBase.Side.Left);
        
        // kill shooters
        foreach (var shooter in Global.Instance.Shooters.ToList())
        {
            // The loop runs over a copy, so changes the calls below make to the shooters
            // collection don't disturb it. A shooter that has not thrown its projectile is
            // reported killed, and one that has not thrown smoke is killed.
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
        // start ground crash fx
        MaterialController.Instance.StopEvent(this);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.EarthQuake, this);
        foreach (var characterEffect in _characterEffects)
        {
            FxController.Instance.RemoveFx(characterEffect);
        }
        _characterEffects = null;
        if (_loopEffect != null)
        {
            _loopEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.EarthQuakeAction);
        _isStarted = true;
    }

    private void ScanTargets()
    {
        var combatCamera = CombatCamera.Instance;
        _targets = Global.Instance.AllInteractiveObjects.OfType<ISceneObject>().Where(x =>
        {
            var unit = x as Unit;
            var projectile = x as Projectile;
            // Keeps living units and projectiles, other than the character, whose near edge lies
            // within half the scene width. Example: with a scene width of 10, a target 5.3 away
            // with radius 0.5 gives 4.8 < 5, so it is kept.
            return x != Character && !x.IsDead && !x.IsDestroyed
                                  && (unit != null || projectile != null)
                                  && (Mathf.Abs(x.Pos.x - Character.Pos.x) - x.ColliderRadius < combatCamera.SceneWidth / 2f);
        }).ToList();
    }

    protected override void Update()
    {
        base.Update();
        if (!_isStarted)
        {
            return;
        }
        _timer -= Character.DeltaTime;
        _skillStartTimer -= Character.DeltaTime;
        // _objectsCrashed makes the crash run only on the first frame that the kill timer reaches
        // zero.
        if (_skillStartTimer <= 0 && !_objectsCrashed)
        {
            _objectsCrashed = true;
            CrashDestructibleObjects();
        }

        if (_skillStartTimer <= 0)
        {
            // The wave grows with the particle delta time rather than the character's. Example: at
            // speed 4, half a second gives a radius of 2, so a target 1.5 away is killed and one 3
            // away waits.
            _killDistance += Profile.KillingWaveSpeed * TimeWarpContoller.Instance.ParticleDeltaTime;
            // Walks backwards so that RemoveAt does not skip the next element. Unlike the scan,
            // this test uses centre distance without the collider radius. Null and dead targets
            // are dropped without a kill.
            for (var i = _targets.Count - 1; i >= 0; i--)
            {
                var target = _targets[i];
                if (target != null && !target.IsDead && !(Mathf.Abs(target.Pos.x - Character.Pos.x) < _killDistance))
                {
                    continue;
                }
                if (target != null && !target.IsDead)
                {
                    KillEnemy(target);
                }
                _targets.RemoveAt(i);
            }
        }
        
        _effectTimer -= Character.DeltaTime;
        if (!_effectsStarted && _effectTimer <= 0)
        {
            _effectsStarted = true;
            var fx = FxController.Instance.StartEffect(Profile.EffectPrefab);
            if (fx != null)
            {
                fx.Effect.transform.position = Character.Pos;
            }
            CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.EarthQuake);
        }

        // The buff ends only when every target is gone and the main timer has run out, so targets
        // the wave has not yet reached keep it alive.
        if (_targets.Count == 0 && _timer <= 0)
        {
            Stop();
            CallDestroy();
        }
    }

    private void KillEnemy(ISceneObject obj)
    {
        var enemy = obj as Enemy;
        var projectile = obj as Projectile;
        if (enemy != null)
        {
            // The animation lock is lifted so the death pose can be set, then locked again so
            // nothing replaces it.
            enemy.LockAnimationChange = false;
            enemy.RemoveAllWeapons();
            enemy.DieInstantly(Scoring.HitType.SkillCast, true);
            enemy.SetAnimation(Unit.MainAnimationState.Death, 6, true);
            enemy.LockAnimationChange = true;
            ObjectPool.ForgetObject(enemy.gameObject);
        }
        if (projectile != null)
        {
            projectile.CallDestroy();
        }
    }

    private void CrashDestructibleObjects()
    {
        var objs = DestructibleObjectsController.Instance.AllDestructibleObjects.Where(d =>
        {
            return d != null && Mathf.Abs(d.transform.position.x - Character.Pos.x) < CombatCamera.Instance.SceneWidth / 2f + .3f;
        }).ToList();
        foreach (var destructibleObject in objs)
        {
            // Side 1 when the object lies right of the character, 0 otherwise.
            destructibleObject.Crash((UnitBase.Side) ((destructibleObject.transform.position - Character.Pos).x > 0 ? 1 : 0));
        }
    }

    public override void Stop()
    {
        base.Stop();
        if (_loopEffect != null)
        {
            _loopEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        // Still set only if the buff stops before a touch has started the skill.
        if (_characterEffects != null)
        {
            foreach (var characterEffect in _characterEffects)
            {
                FxController.Instance.RemoveFx(characterEffect);
            }
            _characterEffects = null;
        }
        Character.CurrentState = Unit.UnitState.Idle;
        MaterialController.Instance.StopEvent(this);
        Global.Instance.RemoveInputListener(this);
        Character.IsWeaponHidden = false;
    }
}
