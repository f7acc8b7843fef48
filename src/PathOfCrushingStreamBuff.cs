/*
 * Stuns enemies each time EventController reports an enemy action iteration, and slows subbosses
 * instead. Each report restarts a per-enemy coroutine. After one frame, it shows a stun effect and
 * re-stuns the enemy every frame for a random time, pausing while the enemy flips. Subbosses build
 * up a speed reduction that the scenario speed hook applies and that resets when a subboss is
 * killed. Effects are kept per enemy and are cleared when the stun ends or the enemy dies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

public class PathOfCrushingStreamBuff : BuffBase<PathOfCrushingStreamBuffProfile>
{
	public override bool IsReadyToExecute
	{
		get { return false; }
	}

    private List<CoroutineEnemyPair> _stunCoroutines = new List<CoroutineEnemyPair>();
    private Dictionary<Enemy, List<FxController.ParticleSystemContainer>> _stunEffects = new Dictionary<Enemy, List<FxController.ParticleSystemContainer>>();
    private float _subbossSpeedReduction;

    protected override void Awake()
    {
        base.Awake();
        // Registers here only when scripts are prewarmed; RegisterEvents also adds itself to
        // EventsResetProcessors so it runs again after an events reset.
        if (Global.IsScriptsPrewarmed)
            RegisterEvents();
    }

    private void RegisterEvents()
    {
        // Skips registering when the component is already destroyed or the buff is stopped.
        if (this == null || IsStopped)
            return;

        EventController.EventsResetProcessors.Add(RegisterEvents);
        EventController.EnemyActionIterationProcessors.Add(EnemyActionIterationProcessor);
        EventController.SubbossScenarioSpeedProcessors.Add(SubbossScenarioSpeedProcessor);
        EventController.EnemyKilledProcessors.Add(EnemyKilledProcessor);
    }

    private void EnemyActionIterationProcessor(Enemy enemy, EnemyActionBase action)
    {
        // Drops entries whose enemy is gone, dead, or has no coroutine.
        _stunCoroutines.RemoveAll(p => p.Enemy == null || p.Enemy.IsDead || p.Coroutine == null);

        int index = _stunCoroutines.FindIndex(p => p.Enemy == enemy);
        // CoroutineEnemyPair is a struct, so the entry is removed and added again rather than
        // changed in place.
        CoroutineEnemyPair pair = index == -1 ? new CoroutineEnemyPair {Enemy = enemy} : _stunCoroutines[index];
        if (pair.Coroutine != null)
            StopCoroutine(pair.Coroutine);

        // Restarting means each new action resets that enemy's stun time.
        pair.Coroutine = StartCoroutine(StunDelayed(enemy, action));
        if (index != -1)
            _stunCoroutines.RemoveAt(index);
        _stunCoroutines.Add(pair);
    }

    private IEnumerator StunDelayed(Enemy enemy, EnemyActionBase action)
    {
        if (enemy.IsSubboss)
        {
            // The reduction builds up per hit: SubbossSlowPerHit 0.5 over three hits gives 1.5.
            _subbossSpeedReduction += Profile.SubbossSlowPerHit;
            yield break;
        }

        yield return null;
        StartEffect(enemy);

        float stunTime = Random.Range(Profile.MinStunTime, Profile.MaxStunTime);
        // stunTime falls by the enemy's delta each frame and Stun gets the remaining time; frames
        // spent flipping do not count.
        while (stunTime > 0 && !enemy.IsDead)
        {
            if (enemy.CurrentState != Unit.UnitState.Flip)
            {
                stunTime -= enemy.DeltaTime;
                enemy.Stun(stunTime);
            }

            yield return null;
        }

        StopEffects(enemy);
    }

    private void StartEffect(Enemy enemy)
    {
        List<FxController.ParticleSystemContainer> effects;
        if (!_stunEffects.TryGetValue(enemy, out effects))
            _stunEffects[enemy] = effects = new List<FxController.ParticleSystemContainer>();

        // Effects spawn only when the list is empty, so repeated calls do not stack them.
        if (effects.Count == 0)
        {
            foreach (FxController.ParticleSystemContainer particleSystemContainer in effects)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
            effects.Clear();
            effects.AddRange(enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.PathOfCrushingStream));
        }
    }

    protected override void Update()
    {
        base.Update();

        // Catches enemies that die while their effects are still running.
        foreach (KeyValuePair<Enemy, List<FxController.ParticleSystemContainer>> keyValuePair in _stunEffects)
        {
            if (keyValuePair.Key.IsDead)
                StopEffects(keyValuePair.Key);
        }
    }

    private void StopEffects(Enemy enemy)
    {
        List<FxController.ParticleSystemContainer> effects;
        if (_stunEffects.TryGetValue(enemy, out effects))
        {
            foreach (FxController.ParticleSystemContainer particleSystemContainer in effects)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
            effects.Clear();
        }
    }

    private float SubbossScenarioSpeedProcessor(float speed, Enemy enemy)
    {
        StartEffect(enemy);
        // Speed 5 with reduction 1.5 gives 3.5, unless MinSubbossSpeed 4 raises it to 4.
        return Mathf.Max(Profile.MinSubbossSpeed, speed - _subbossSpeedReduction);
    }

    private void EnemyKilledProcessor([NotNull] Enemy enemy, [CanBeNull] ISceneObject killer, bool isCriticalHit,
	    Scoring.HitType? hitType)
	{
		// Only a subboss death clears the slow and its effect.
		if (!enemy.IsSubboss) return;

		StopEffects(enemy);
		_subbossSpeedReduction = 0;
	}

	protected override void OnDestroy()
    {
        EventController.EventsResetProcessors.Remove(RegisterEvents);
        EventController.EnemyActionIterationProcessors.Remove(EnemyActionIterationProcessor);
        EventController.SubbossScenarioSpeedProcessors.Remove(SubbossScenarioSpeedProcessor);
        EventController.EnemyKilledProcessors.Remove(EnemyKilledProcessor);
        base.OnDestroy();
    }

    private struct CoroutineEnemyPair
    {
        public Coroutine Coroutine;
        public Enemy Enemy;
    }
}
