/*
 * Gives the character a shield that absorbs up to a profile number of hits; each absorbed hit
 * kills the enemy or projectile that dealt it. Init sets a near-endless timer, so only running out
 * of hits or a bad hit ends the buff.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MasterGame;
using UnityEngine;

public class LesserDeflectionBuff : BuffBase<LesserDeflectionBuffProfile>
{
	/// <summary>
	/// Invoked after every absorbed hit.
	/// </summary>
	public Action OnReflect;

	public override bool IsReadyToExecute
	{
		get { return true; }
	}

	public override bool CanBeParallellyExecuted
	{
		get { return true; }
	}

    private int _hitCount;
    private List<FxController.ParticleSystemContainer> _effects = new List<FxController.ParticleSystemContainer>();

    public override void Execute()
    {
        base.Execute();

        // When more than one of these buffs sits on the GameObject, the one executing destroys
        // itself before any effects start.
        LesserDeflectionBuff[] components = GetComponents<LesserDeflectionBuff>();
        if (components.Count() != 1)
        {
            CallDestroy();
            return;
        }

        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.LesserDeflection, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.LesserDeflectionActivation);

        _effects = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.LesserDeflection);
    }

    /// <summary>
    /// Returns true when the hit is absorbed. It returns false, stops the buff and plays the
    /// bad-hit effect when no charges are left or when the dealer is neither an Enemy nor a
    /// Projectile.
    /// </summary>
    public bool ReflectHit(ISceneObject damageDealer, int damage)
    {
        if (_hitCount <= 0)
        {
            Stop();
            CallDestroy();
            Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionBadHit, true);
            return false;
        }

        Enemy enemy = damageDealer as Enemy;
        Projectile projectile = damageDealer as Projectile;
        if (enemy == null && projectile == null)
        {
            Stop();
            CallDestroy();
            Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionBadHit, true);
            return false;
        }

        // With ReflectedHitCount 2, the first hit leaves 1; the second reaches 0 and stops the
        // buff, yet that hit is still absorbed and returns true.
        _hitCount--;

        if (_hitCount <= 0)
        {
            Stop();
            CallDestroy();
        }

        // Subbosses survive the reflection but still get the material flash below.
        if (enemy != null && !enemy.IsSubboss)
            enemy.Die(Character, Scoring.HitType.SkillCast);
        if (projectile != null)
            projectile.DieInstantly(Character, Scoring.HitType.SkillCast);

        Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionDefendedHit, true);

        // Runs on the enemy, so the flash lives with the enemy rather than this buff.
        if (enemy != null)
            enemy.StartCoroutine(EnemyMaterialCoroutine(enemy));

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.LesserDeflectionDeflect);

        if (OnReflect != null)
            OnReflect();

        return true;
    }

    private IEnumerator EnemyMaterialCoroutine(Enemy enemy)
    {
        MaterialHandler matHandler = enemy.GetComponent<MaterialHandler>();
        MaterialController.Instance.StopEvent(matHandler);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.LesserDeflectionEnemy, enemy,
            matHandler);
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(Profile.EnemyMaterialChangeTimer);

        if (!enemy.IsDestroyed)
            MaterialController.Instance.StopEvent(enemy);
    }

    public override bool Init(BuffProfile buffProfile)
    {
        if (!base.Init(buffProfile))
            return false;

        _hitCount = Profile.ReflectedHitCount;
        // 1e20 seconds keeps the timer from expiring in practice.
        Timer = 1e20f;
        return true;
    }

    public override void Stop()
    {
        MaterialController.Instance.StopEvent(this);
        foreach (FxController.ParticleSystemContainer particleSystemContainer in _effects)
            FxController.Instance.RemoveFx(particleSystemContainer, true);
        base.Stop();
    }
}
