/*
 * Arms a one-shot strike that fires on the first qualifying enemy kill or hurt reported after
 * Execute. Execute starts looping flame effects, a shader event and a sound, and registers as an
 * interactive object listener. UseBuff then kills every enemy and projectile in hit range on that
 * enemy's side, runs the time warp and field-of-view change, and calls Stop. Stop removes the
 * effects and destroys the component, and OnDestroy then unregisters the listener.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MasterGame;

public class FlamingStrikeBuff : BuffBase<FlamingStrikeBuffProfile>, IInteractiveObjectListener
{
    #region IInteractiveObjectListener implementation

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

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject) { }

    #endregion

    private List<FxController.ParticleSystemContainer> _effects;
    private bool _stop;


    public FlamingStrikeBuff()
    {

    }

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override bool IsCanKillFlippers
    {
        get { return true; }
    }

    public override bool KilledEnemiesDropWeapons
    {
        get { return false; }
    }

    public override bool CanStartBossFight
    {
        get { return false; }
    }

    public override bool DestroyOnMissOrHurt
    {
        get { return true; }
    }

    public override bool CalculateKilledUnits
    {
        get { return false; }
    }

    public override bool IsReadyToTimeWarp
    {
        get { return false; }
    }

    public override bool IsReadyToFovChange
    {
        get { return false; }
    }

    /// <summary>
    /// Reports started only after the strike has fired.
    /// </summary>
    public override bool IsStarted
    {
        get { return _stop; }
    }

    public override void Execute()
    {
        base.Execute();
        StartFx();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.FlamingStrike, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.FlamingStrikeActivation);
    }

    public override void Stop()
    {
        MaterialController.Instance.StopEvent(this);
        StopFx();
        base.Stop();
        // Destroying the component leads to OnDestroy, which removes the listener registration.
        Destroy(this);
    }

    protected override void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        base.OnDestroy();
    }

    private void StartFx()
    {
        // OnEvent may give null; _effects then stays null and StopFx returns early.
        _effects = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FlamingFlame);
        if (_effects == null)
        {
            return;
        }
        foreach (var e in _effects)
        {
            e.Unlimited = true;
        }
    }

    private void StopFx()
    {
        if (_effects == null)
        {
            return;
        }
        var fc = FxController.Instance;
        foreach (var e in _effects)
        {
            fc.RemoveFx(e);
        }
        _effects = null;
    }

    private void UseBuff(IInteractiveObject interactiveObject)
    {
        // _stop lets the strike fire only once, and boss fights never trigger it.
        if (_stop || Global.Instance.IsBossFight)
        {
            return;
        }
        var enemy = interactiveObject as Enemy;
        // Only a live Enemy whose LastHurtedProjectile is null can trigger the strike.
        if (enemy == null || enemy.IsDestroyed || enemy.LastHurtedProjectile != null)
        {
            return;
        }

        // Set before any kill, so a kill or hurt reported back to this listener during the loop
        // returns at the first check.
        _stop = true;
        Character.OnFxEvent(Character.Orientation == UnitBase.Side.Left ? FxEventMapProfile.FxEvent.FlamingStrikeTrailLeft : FxEventMapProfile.FxEvent.FlamingStrikeTrailRight, false);
        Character.OnFxEvent(FxEventMapProfile.FxEvent.FlameHit, true);

        // destroy objects
        var orientation = Character.GetOrientationTo(enemy);
        // The side comes from the triggering enemy, and other objects count only if they are on
        // that same side and in hit range. A copy is iterated, so deaths that change the object
        // list don't break the loop.
        foreach (var x in Global.Instance.AllInteractiveObjects.ToList())
        {
            if (x == null || x.IsDead || Character.GetOrientationTo(x) != orientation 
                || !Character.IsInHitRangeWithoutChainingAndThrowing(x))
            {
                continue;
            }

            enemy = x as Enemy;
            if (enemy != null && !enemy.IsDead)
            {
                enemy.RemoveAllWeapons();
                enemy.DieInstantly(Scoring.HitType.SkillHit, true);
            }

            var projectile = x as Projectile;
            if (projectile != null && !projectile.IsDead)
            {
                // Projectiles are killed with the character passed as the source of the hit.
                projectile.DieInstantly(Character, Scoring.HitType.SkillHit);
            }
        }

        StartTimeWarp();
        StartFovChange();
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.FlamingStrikeHit);
        Stop();
    }

    /// <summary>
    /// Both weapon changes rebuild the flame effects from the character's fx event map.
    /// </summary>
    public override void OnWeaponAggregated(Weapon weapon)
    {
        base.OnWeaponAggregated(weapon);
        StopFx();
        StartFx();
    }

    public override void OnWeaponDropped(Weapon weapon)
    {
        base.OnWeaponDropped(weapon);
        StopFx();
        StartFx();
    }
}
