/*
 * Runs a frost ray skill in two steps. Execute tints the character, starts its frost effects and
 * registers for touches. A touch turns the character to the touched side, records the enemies and
 * projectiles within reach on that side, disables shooters, applies the frost shader to targets
 * and character, and plays the hit pose and beam. Update then waits out the profile's frost delay
 * and freezes every recorded target once, turning each enemy into a rising destructible body. Stop
 * removes the effects, restores the character and unregisters the listener.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MasterGame;

public class FrostRayBuff : BuffBase<FrostRayBuffProfile>, IInputListener
{
    #region IInputListener implementation

    public void OnTouch(UnitBase.Side side)
    {
        StartSkill(side);
    }

    private const float AfterStopEnemyLockDuration = .5f;
    #endregion

    private bool _fxStarted; // extended fx start
    /// <summary>
    /// Counts down from Profile.FrostTimer after the touch, and reaching zero triggers the freeze.
    /// </summary>
    private float _frozenTimer;
    private bool _frostStarted;
    private bool _isStarted;
    private bool _oldWeaponHidden;

    /// <summary>
    /// Holds the ray effects so they can be replaced or removed. They are set unlimited and persist
    /// until StopFx.
    /// </summary>
    private readonly List<FxController.ParticleSystemContainer> _frostRayEffects =
        new List<FxController.ParticleSystemContainer>();
    private List<ISceneObject> _targets = new List<ISceneObject>();
    private List<FxController.ParticleSystemContainer> _characterEffect;
    /// <summary>
    /// The target handlers plus the character's, passed to the frost shader event.
    /// </summary>
    private List<MaterialHandler> _materialHandlers;

    public FrostRayBuff()
    {

    }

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

    public override bool LockOrientation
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

    public override bool AllowCharacterThrowWeapon
    {
        get { return false; }
    }

    public override bool HideRangedWeapon
    {
        get { return true; }
    }

    /// <summary>
    /// Enemies can't get hit by shooters and enemies while frost ray is started
    /// </summary>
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
        // These character effects stay until Stop removes them.
        _characterEffect = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FrostRayCharacter);
        // apply shader to enemies
        var materialHandlers = new[] { Character.GetComponent<MaterialHandler>() };
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.FrostRay, this, materialHandlers);
        Global.Instance.AddInputListener(this);
    }

    private void StartSkill(UnitBase.Side side)
    {
        if (Character == null) // if character is killed before this was called
        {
            return;
        }
        // Rotation runs before the started check, so every touch turns the character, and the scan
        // below uses the touched side.
        Character.RotateToSide(side);
        if (_isStarted)
        {
            return;
        }
        // scan enemies and projectiles
        ScanTargets();

        // kill shooters
        foreach (var shooter in Global.Instance.Shooters.ToList())
        {
            // Every shooter without a thrown projectile is reported killed. Only shooters whose
            // orientation differs from the character's are disabled and killed.
            if (!shooter.IsProjectileThrown)
            {
                InteractiveObjectListener.OnInteractiveObjectKilled(shooter);
            }
            if (shooter.Orientation != Character.Orientation)
            {
                shooter.AllowThrowProjectile = false;
                if (!shooter.IsSmokeThrown)
                {
                    shooter.Kill();
                }
            }
        }
        
        // start shader
        var characterMaterialHandler = Character.GetComponent<MaterialHandler>();
        // Only targets that are MonoBehaviours with a MaterialHandler contribute handlers.
        _materialHandlers = _targets.OfType<MonoBehaviour>().Where(x => x.GetComponent<MaterialHandler>() != null)
            .Select(x => x.GetComponent<MaterialHandler>()).ToList();
        // Copied before the character's handler is added, so only target handlers are taken off
        // their parent nodes.
        var exceptHandlers = new List<MaterialHandler>(_materialHandlers);
        _materialHandlers.Add(characterMaterialHandler);
        MaterialController.Instance.StopEvent(this);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.FrostRay, this, _materialHandlers.ToArray());
        MaterialController.Instance.RemoveHandlersFromParentNodes(exceptHandlers.ToArray()); // each element had prefab asset as parent, so we need to remove parent nodes

        // Timer, from the base class, gets the whole skill length, and the freeze comes FrostTimer
        // into it.
        Timer = Profile.SkillTimer;
        _frozenTimer = Profile.FrostTimer;

        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Hit, (int) Profile.HitPose, true);
        // Locked so the hit pose holds; Stop releases the lock.
        Character.LockAnimationChange = true;

        StartFrostRayEffect();
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.FrostRayBeam);
        // The freeze sound plays only when something was found to freeze.
        if (_targets.Count != 0)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.FrostRayFreeze);
        }
        TryHideWeapon();
        _isStarted = true;
    }

    #region Updating

    protected override void Update()
    {
        base.Update();
        if (!_isStarted)
        {
            return;
        }
        _frozenTimer -= Character.DeltaTime;
        if (_frozenTimer <= 0 && !_frostStarted)
        {
            _frostStarted = true;
            KillTargets();
        }
    }

    #endregion

    #region Searching for target

    private void ScanTargets()
    {
        var combatCamera = CombatCamera.Instance;
        var side = Character.Orientation;
        _targets = Global.Instance.AllInteractiveObjects.OfType<ISceneObject>().Where(x =>
        {
            var unit = x as Unit;
            var projectile = x as Projectile;
            // The reach test is limited to the side the character faces. An offset below zero maps
            // to 0, otherwise 1, and it must equal the side's value. Example: side value 1 keeps a
            // target 2 to the right and drops one 2 to the left.
            return x != Character && !x.IsDead && !x.IsDestroyed
                   && (unit != null || projectile != null)
                   && ((x.Pos.x - Character.Pos.x < 0 ? 0 : 1) == (int) side)
                   && (Mathf.Abs(x.Pos.x - Character.Pos.x) - x.ColliderRadius < combatCamera.SceneWidth / 2f);
        }).ToList();
    }

    #endregion

    #region Killing

    private void KillTargets()
    {
        // Runs once, from Update.
        foreach (var target in _targets)
        {
            var enemy = target as Enemy;
            var projectile = target as Projectile;
            if (enemy != null && !enemy.IsDead)
            {
                enemy.DieInstantly(Scoring.HitType.SkillCast, true);
                enemy.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
                enemy.SetMaterial(UnitMaterialUtility.MaterialType.FrostRay);
                var frozenFx = enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Frozen);
                // The frozen body rises to the higher of the enemy's z and the profile height.
                // Example: z 0, height 1.5, SkillTimer 2 and FrostTimer 0.5 give a speed of 1.5 /
                // 1.5 = 1, so it covers the distance in the time left after the freeze.
                var destructibleObjectHeight = Mathf.Max(enemy.Pos.z, enemy.Profile.CommonProfile.DestructibleObjPosZ);
                var speed = (destructibleObjectHeight - enemy.Pos.z)/Mathf.Clamp(Profile.SkillTimer - Profile.FrostTimer, 0, 100);
                DestructibleUnit.Create(enemy, destructibleObjectHeight, speed, this, frozenFx);
                // Unity's Destroy takes effect at the end of the frame, so GetComponent on the
                // enemy still works on the next lines. Only components are destroyed; the game
                // object stays and is forgotten by the object pool.
                Destroy(enemy);
                Destroy(enemy.GetComponent<AnimationEventTimer>());
                Destroy(enemy.GetComponent<FxMap>());
                ObjectPool.ForgetObject(enemy.gameObject);
            }
            if (projectile != null && !projectile.IsDead)
            {
                projectile.CallDestroy();
            }
        }
    }

    #endregion

    public override void Stop()
    {
        StopFx();
        Character.LockAnimationChange = false;
        Character.CurrentState = Unit.UnitState.Idle;
        base.Stop();
        // The character effects from Execute are removed only here.
        if (_characterEffect != null)
        {
            foreach (var characterEffect in _characterEffect)
            {
                FxController.Instance.RemoveFx(characterEffect);
            }
            _characterEffect = null;
        }
        MaterialController.Instance.StopEvent(this);
        Global.Instance.RemoveInputListener(this);
        Character.IsWeaponHidden = false;
    }

    #region Fx

    private void StartFrostRayEffect()
    {
        var fc = FxController.Instance;
        // Existing ray effects are removed first, so a repeat call does not leave old ones
        // running.
        foreach (var effect in _frostRayEffects)
        {
            fc.RemoveFx(effect);
        }
        _frostRayEffects.Clear();
        _frostRayEffects.AddRange(Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FrostRay));
        foreach (var frostRayEffect in _frostRayEffects)
        {
            frostRayEffect.Unlimited = true;
        }
    }

    private void StopFx()
    {
        foreach (var effect in _frostRayEffects)
        {
            FxController.Instance.RemoveFx(effect);
        }
        _frostRayEffects.Clear();
    }

    #endregion
}
