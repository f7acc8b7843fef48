/*
 * Turns the next enemy that is killed or hurt into a projectile thrown from the character. Execute
 * arms the buff right after Start, sets a near-endless timer, adds character effects and sound,
 * and registers for interactive object events. The first qualifying enemy in UseBuff has its unit
 * component removed, is thrown as a projectile whose hits kill enemies or destroy projectiles, and
 * gets coroutines run on Global for its material and for crashing props. The buff then stops and
 * destroys itself, and a miss or hurt also ends it.
 */
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using MasterGame;
using UnityEngine;

public class CorpseThrowBuff : BuffBase<CorpseThrowBuffProfile>, IInteractiveObjectListener
{
    /// <summary>
    /// Guards UseBuff so only one corpse is thrown per buff.
    /// </summary>
    private bool _corpseThrown;
    private List<FxController.ParticleSystemContainer> _characterEffects; 
    private EventInstance _activationEffect; 

    public override bool IsReadyToExecute
    {
        get
        {
            return true;
        }
    }

    public override bool IsCanKillFlippers
    {
        get
        {
            return true;
        }
    }

    public override bool KilledEnemiesDropWeapons
    {
        get
        {
            return false;
        }
    }

    public override bool CanStartBossFight
    {
        get
        {
            return false;
        }
    }

    public override bool DestroyOnMissOrHurt
    {
        get
        {
            return true;
        }
    }

    public override bool CalculateKilledUnits
    {
        get
        {
            return false;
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

    public override bool IsStarted
    {
        get { return _corpseThrown; }
    }

    public override void Execute()
    {
        base.Execute();
        // A huge timer keeps the base countdown from ending the buff, so it ends through use, a
        // miss or a hurt.
        Timer = 999999;

        Character.PreHitEnemyEvent += OnCharacterAboutToHit;

        _characterEffects = Character.OnFxEvent(FxEventMapProfile.FxEvent.CorpseThrowCharacter, true);

        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CorpseThrow, this,
            Character.GetComponent<MaterialHandler>());

        _activationEffect = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.CorpseThrowActivation);

        // Killed and hurt events from here call UseBuff.
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        UseBuff(interactiveObject);
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        UseBuff(interactiveObject);
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }
    
    private void OnCharacterAboutToHit(Enemy enemy)
    {
        // Forces hit animation 8 and locks it until Stop releases the lock.
        Character.SetAnimation(Unit.MainAnimationState.Hit, 8);
        Character.LockAnimationChange = true;
    }

    private void UseBuff(IInteractiveObject interactiveObject)
    {
        AbstractGameMode modeInstance = GameModeController.Instance.CurrentGameMode;
        // In these two modes the buff ends without throwing anything.
        if (modeInstance is WeaponMode || modeInstance is DefenderMode)
        {
            Stop();
            CallDestroy();
            return;
        }

        if (Global.Instance.IsBossFight || _corpseThrown)
            return;

        Enemy enemy = interactiveObject as Enemy;
        // Enemies already destroyed or last hurt by a projectile are skipped and the buff keeps
        // waiting.
        if (enemy == null || enemy.IsDestroyed || enemy.LastHurtedProjectile != null)
            return;

        _corpseThrown = true;
        
        enemy.SetAnimation(Unit.MainAnimationState.Buff, 7);
        enemy.FxEventMap.OnEvent((FxEventMapProfile.FxEvent.CorpseThrow));
        enemy.LockAnimationChange = true;
        enemy.RemoveAllWeapons();
        enemy.DieInstantly(Scoring.HitType.SkillHit);
        // Only the Enemy component and its material handler are destroyed; the game object stays
        // and becomes the projectile body.
        ObjectPool.ForgetObject(enemy.gameObject);
        Destroy(enemy.GetComponent<MaterialHandler>());
        Destroy(enemy);
        
        Projectile proj = Projectile.ThrowAsProjectile(Profile.ProjectileProfile, enemy.gameObject, Character, null, null);
        proj.CollidingAction = OnEnemyHit;
        // Faces the corpse away from the character, e.g. enemy x 5 and character x 2 give 3 > 0
        // and a yaw of -90.
        enemy.transform.rotation = Quaternion.Euler(0, enemy.transform.position.x - Character.transform.position.x > 0 ? -90 : 90, 0);

        // Both coroutines run on Global because this buff is destroyed at the end of this method,
        // which would stop its own coroutines.
        Global.Instance.StartCoroutine(ChangeMaterial(proj));
        Global.Instance.StartCoroutine(DestroyPropsCoroutine(proj));
        
        // Called directly because IsReadyToTimeWarp and IsReadyToFovChange are false, so the base
        // never starts them; the profile enabled flags still apply.
        StartTimeWarp();
        StartFovChange();

        if (_activationEffect != null)
        {
            _activationEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.CorpseThrowAction);

        if (_characterEffects != null)
        {
            foreach (FxController.ParticleSystemContainer fx in _characterEffects)
            {
                FxController.Instance.RemoveFx(fx, true);
            }
            _characterEffects = null;
        }

        Stop();
        CallDestroy();
    }

    private IEnumerator ChangeMaterial(MonoBehaviour obj)
    {
        if (obj == null)
        {
            yield break;
        }

        MaterialHandler matHandler = obj.gameObject.GetComponent<MaterialHandler>();
        if (matHandler == null)
        {
            Debug.LogError("No matertial handler");
            matHandler = obj.gameObject.AddComponent<MaterialHandler>();
        }

        // The handler is unregistered, retyped as an enemy and registered again before the
        // corpse-throw material event is applied to it alone.
        MaterialController.Instance.OnMaterialHandlerDestroyed(matHandler);
        matHandler.ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Enemy;
        MaterialController.Instance.OnMaterialHandlerStarted(matHandler);

        MaterialHandler[] handlers = { matHandler };
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CorpseThrow, this,
            handlers);
        MaterialController.Instance.RemoveHandlersFromParentNodes(handlers);
        // The event runs for one frame before every event owned by this buff is stopped.
        yield return null;
        MaterialController.Instance.StopEvent(this);
    }

    private IEnumerator DestroyPropsCoroutine(Projectile proj)
    {
        while (true)
        {
            yield return null;

            // Unity's null check becomes true once the projectile is destroyed, which ends the
            // loop.
            if (proj == null)
            {
                yield break;
            }

            DestructibleObject destrObj = DestructibleObject.CheckPoint(proj.Pos);
            if (destrObj != null)
            {
                destrObj.Crash(proj.FlightSide);
            }
        }
    }

    private void OnEnemyHit(ISceneObject obj)
    {
        Enemy enemy = obj as Enemy;
        Projectile proj = obj as Projectile;
        // A living enemy dies and its object is destroyed; any other living projectile it meets is
        // destroyed instead.
        if (enemy != null && !enemy.IsDead)
        {
            enemy.FxEventMap.OnEvent((FxEventMapProfile.FxEvent.CorpseExplosion));
            enemy.LockAnimationChange = true;
            enemy.RemoveAllWeapons();
            enemy.DieInstantly(Scoring.HitType.SkillCast);
            ObjectPool.ForgetObject(enemy.gameObject);
            Destroy(enemy.gameObject);
        }
        else if (proj != null && !proj.IsDead)
        {
            proj.CallDestroy();
        }
    }

    public override void Stop()
    {
        MaterialController.Instance.StopEvent(this);
        if (_characterEffects != null)
        {
            foreach (FxController.ParticleSystemContainer fx in _characterEffects)
            {
                FxController.Instance.RemoveFx(fx, true);
            }
            _characterEffects = null;
        }
        // Removes the pre-hit handler and releases the animation lock it may have set.
        Character.PreHitEnemyEvent -= OnCharacterAboutToHit;
        Character.LockAnimationChange = false;
        base.Stop();
    }

    protected override void OnDestroy()
    {
        // Unregisters first so no kill or hurt reaches a destroyed buff.
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        
        base.OnDestroy();
    }
}
