/*
 * Turns the next hits into instant kills. After Execute, the buff listens to interactive objects;
 * each hurt or kill event on a new enemy that a projectile did not hit makes that enemy explode,
 * die and be destroyed, and counts down HitCount. The first such kill starts a time warp and a FOV
 * change, and reaching zero stops and destroys the buff. Its flags forbid starting a boss fight,
 * keep killed enemies from dropping weapons, and turn off counting of killed units.
 */
using System.Collections.Generic;
using MasterGame;
using UnityEngine;

public class LethalBlowBuff : BuffBase<LethalBlowBuffProfile>, IInteractiveObjectListener
{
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

    private int _hitCount;
    private Enemy _lastEnemy;
    private List<FxController.ParticleSystemContainer> _characterEffect;
    private bool _isMaterialschanged;

    public override void Execute()
    {
        base.Execute();
        _hitCount = Profile.HitCount;

        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _characterEffect = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.LethalBlowCharacter);

        ChangeMaterial();

        // A profile HitCount of zero or less ends the buff at once.
        if (_hitCount <= 0)
        {
            Stop();
            CallDestroy();
        }

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.LethalBlowActivation);
    }

    protected override void OnDestroy()
    {
        // The listener is removed only when the object is destroyed, not in Stop.
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        base.OnDestroy();
    }

    private void ChangeMaterial()
    {
        // Keeps the material event from being started twice.
        if (_isMaterialschanged)
            return;

        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.LethalBlow, this);
        _isMaterialschanged = true;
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

    private void UseBuff(IInteractiveObject interactiveObject)
    {
        // Equivalent to IsExecuted and not a boss fight; otherwise events are ignored.
        if (!((Global.Instance.IsBossFight || !IsExecuted)))
        {
            Enemy enemy = interactiveObject as Enemy;

            // _lastEnemy stops one enemy from being counted twice, for example by a hurt event
            // followed by a kill event; projectile hits are left out.
            if (enemy != null && !enemy.IsDestroyed && enemy != _lastEnemy && enemy.LastHurtedProjectile == null)
            {
                _lastEnemy = enemy;

                enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.LethalBlowExplosion);
                enemy.LockAnimationChange = true;
                enemy.RemoveAllWeapons();
                enemy.DieInstantly(Scoring.HitType.SkillHit, true);
                ObjectPool.ForgetObject(enemy.gameObject);
                Destroy(enemy.gameObject);

                // The count is still full only on the first kill.
                if (_hitCount == Profile.HitCount)
                {
                    StartTimeWarp();
                    StartFovChange();
                }

                _hitCount--;
                SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.LethalBlowHit);

                // Tested with equality, so the buff ends exactly when the last hit is spent.
                if (_hitCount == 0)
                {
                    Stop();
                    CallDestroy();
                }
            }
        }
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    public override void Stop()
    {
        MaterialController.Instance.StopEvent(this);
        if (_characterEffect != null)
            foreach (FxController.ParticleSystemContainer particleSystemContainer in _characterEffect)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
        base.Stop();
    }
}
