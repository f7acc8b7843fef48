/*
 * Runs a two-phase skill buff. Execute starts a material event, an activation sound and a
 * character flame, and registers the buff as an input listener. Until a touch arrives, the flags
 * below lock input and hide the ranged weapon. OnTouch calls StartSkill, which runs once: it fixes
 * the side, rolls a duration and swaps the character flame for ground flames aimed at that side.
 * While that timer runs, Update hands enemies and enemy projectiles on that side and in range to
 * Kill, which burns them, then kills and destroys them; enough kills heal the character once. Stop
 * removes any remaining flames, the material event and the listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using MasterGame;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = System.Object;

public class HellfireBuff : BuffBase<HellfireBuffProfile>, IInputListener
{
	/// <summary>
	/// These flags follow _isStarted. Before the touch, input is locked, the ranged weapon is
	/// hidden and DestroyOnMissOrHurt reports true; after it, throwing is allowed and all three
	/// report the opposite.
	/// </summary>
	public override bool LockInput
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
		get { return !_isStarted; }
	}

	public override bool DestroyOnMissOrHurt
	{
		get { return !_isStarted; }
	}

	public override bool EnemiesCanHit
	{
		get { return true; }
	}

    private bool _isStarted;
    private UnitBase.Side _side;
    private List<FxController.ParticleSystemContainer> _characterFlame;

    private EventInstance _activationSound;

    /// <summary>
    /// Objects already given to Kill; it keeps Update from starting a second burn on the same
    /// object, and its count drives TryHeal.
    /// </summary>
    private List<ISceneObject> _burningEnemies = new List<ISceneObject>();
    private List<FxController.ParticleSystemContainer> _killingFlame;
    /// <summary>
    /// Makes the heal in TryHeal happen at most once per buff.
    /// </summary>
    private bool _isHealed;

    public override void Execute()
    {
        base.Execute();
        // Clears any material event already held by this buff before starting the one on the
        // character's MaterialHandler.
        MaterialController.Instance.StopEvent(this);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WingsOfThePhoenix, this,
            Character.GetComponent<MaterialHandler>());

        _activationSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.WingsOfThePhoenixActivation);

        _characterFlame = Character.OnFxEvent(FxEventMapProfile.FxEvent.WingsOfThePhoenixCharacterFlame, true);
        // Registering is what lets a touch reach OnTouch and so StartSkill.
        Global.Instance.AddInputListener(this);
    }

    protected override void Update()
    {
        base.Update();

        // Scans only in the started phase; Timer is first set in StartSkill.
        if (Timer > 0 && _isStarted)
        {
            // Iterates a copy, because Kill runs up to its first yield inside this loop and
            // removes the object from AllInteractiveObjects.
            foreach (IInteractiveObject interactiveObject in Global.Instance.AllInteractiveObjects.ToList())
            {
                float distance = Mathf.Abs(interactiveObject.Pos.x - Character.Pos.x);
                // Per-frame kill chance grows with the object's horizontal speed over the width
                // of the probabilistic band, for example speed 5, band 2 and delta 0.02 give
                // 0.05.
                float chance = TimeWarpContoller.Instance.EnemyDeltaTime
                    * (Mathf.Abs(interactiveObject.Velocity.x) / (Profile.MaxKillRange - Profile.MinKillRange));

                // True for any Enemy and for projectiles on the enemy team; any other object is
                // ignored.
                bool projectileIsEnemyWeapon = interactiveObject is Enemy
                    || interactiveObject is Projectile && ((Projectile) interactiveObject).Team == Unit.Team.Enemy;
                if (!_burningEnemies.Contains(interactiveObject) && projectileIsEnemyWeapon && Character.GetOrientationTo(interactiveObject) == _side
                    && distance < Profile.MaxKillRange)
                {
                    // Inside MinKillRange the burn is certain; between Min and Max it is a
                    // per-frame roll against chance, so faster objects are caught sooner.
                    if (distance < Profile.MinKillRange || Random.value < chance)
                    {
                        // The current boss is never burned; with no boss the first test already
                        // passes.
                        if (!Global.Instance.CurrentBoss || Global.Instance.CurrentBoss != interactiveObject)
                            ((MonoBehaviour) interactiveObject).StartCoroutine(Kill(interactiveObject));
                    }
                }
            }
        }
    }

    private void StartSkill(UnitBase.Side side)
    {
        // Later touches are ignored once the skill has started.
        if (_isStarted)
            return;

        _isStarted = true;

        _side = side;
        Timer = Random.Range(Profile.MinDuration, Profile.MaxDuration);

        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, (int)Unit.BuffState.Hellfire, false);
        // The character turns right whichever side was touched; only the ground flames below
        // follow side.
        Character.RotateToSide(UnitBase.Side.Right);

        _killingFlame = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.HellfireGround);
        foreach (FxController.ParticleSystemContainer particleSystemContainer in _killingFlame)
        {
            // Pitch -90 with yaw +90 or -90 points each ground flame toward the chosen side.
            particleSystemContainer.Effect.transform.rotation = Quaternion.Euler(-90,
                side == UnitBase.Side.Right ? 90 : -90, 0);
        }

        // Relies on Execute having filled _characterFlame; clearing it afterwards makes Stop skip
        // these flames.
        foreach (FxController.ParticleSystemContainer particleSystemContainer in _characterFlame)
            FxController.Instance.RemoveFx(particleSystemContainer, true);
        _characterFlame = null;

        if (_activationSound != null)
            _activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.WingsOfThePhoenix);
    }

    private IEnumerator Kill(IInteractiveObject t)
    {
        if (t.IsDead || t.IsDestroyed)
            yield break;

        // Added before TryHeal so this object counts; with CharacterHealKillCount 3, the third
        // burn heals.
        _burningEnemies.Add(t);
        TryHeal();
        // Removing it takes it out of Update's scan and out of the global list while it burns.
        Global.Instance.AllInteractiveObjects.Remove(t);
        if (t.FxEventMap != null)
            t.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FlamingPhoenix);

        Unit unit = t as Unit;
        if (unit != null)
        {
            unit.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
            // Holds the hurt pose for the whole burn.
            unit.LockAnimationChange = true;
        }

        ((MonoBehaviour) t).enabled = false;
        // Counted in enemy delta time, so a time warp stretches the burn.
        float timer = Profile.BurnTime;
        while (timer > 0)
        {
            timer -= TimeWarpContoller.Instance.EnemyDeltaTime;
            yield return null;
        }
        
        // The object may have died from another cause during the burn.
        if (t.IsDead || t.IsDestroyed)
            yield break;

        Enemy enemy = t as Enemy;
        if (enemy != null)
        {
            // Animation is unlocked first so the death can play.
            enemy.LockAnimationChange = false;
            enemy.RemoveAllWeapons();
        }
        
        if (enemy != null)
            enemy.DieInstantly(Scoring.HitType.SkillCast, true);
        else
            t.DieInstantly(Character, Scoring.HitType.SkillCast);

        // Bosses are killed but not destroyed; objects that are not MonoBehaviours are skipped.
        if (enemy == null || enemy.Type != Unit.UnitType.Boss)
        {
            MonoBehaviour mb = t as MonoBehaviour;
            if (mb != null)
            {
                // The object is taken out of ObjectPool before its GameObject is destroyed.
                ObjectPool.ForgetObject(mb.gameObject);
                Destroy(mb.gameObject);
            }
        }
    }

    private void TryHeal()
    {
        if (_isHealed || _burningEnemies.Count < Profile.CharacterHealKillCount)
            return;

        _isHealed = true;
        Character.AddHealth(Profile.CharacterHeal);
        Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.InternalReserves);
    }

    /// <summary>
    /// Called through the input listener with the touched side.
    /// </summary>
    public void OnTouch(UnitBase.Side side)
    {
        StartSkill(side);
    }

    public override void Stop()
    {
        base.Stop();

        // Both lists are null-checked, so Stop works whether or not StartSkill ran.
        if (_characterFlame != null)
        {
            foreach (FxController.ParticleSystemContainer particleSystemContainer in _characterFlame)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
            _characterFlame = null;
        }

        if (_killingFlame != null)
        {
            foreach (FxController.ParticleSystemContainer particleSystemContainer in _killingFlame)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
            _killingFlame = null;
        }

        MaterialController.Instance.StopEvent(this);
        Global.Instance.RemoveInputListener(this);
        // Undoes the weapon hiding done in StartSkill.
        Character.IsWeaponHidden = false;
    }
}
