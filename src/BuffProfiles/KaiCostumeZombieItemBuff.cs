using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	/// <summary>
	/// More health, at start and for every KillsToAddHealth kills of the run, a chance to rise again
	/// once, and skills that need more kills.
	/// </summary>
	public class KaiCostumeZombieItemBuff : ItemBuffBase<KaiCostumeZombieItemBuffProfile>
	{
		/// <summary>
		/// Holds the most recently awakened instance. It is cleared only if it still points here,
		/// so a newer instance is not lost.
		/// </summary>
		public static KaiCostumeZombieItemBuff Instance
		{
			get;
			private set;
		}

		private int _killCount;
		private int _healthAddedByKills;
		private bool _isResurrected;

		/// <summary>
		/// Asked once for every death of the character. Each ask rolls ResurrectionChance until one
		/// succeeds; after that resurrection the answer stays false for the rest of the run.
		/// </summary>
		public bool CanResurrect
		{
			get
			{
				if (_isResurrected || Profile.ResurrectionProfile == null)
				{
					return false;
				}

				_isResurrected = Random.value < Profile.ResurrectionChance;
				if (_isResurrected)
				{
					EffectOn();
				}
				return _isResurrected;
			}
		}

		private void Awake()
		{
			Instance = this;
			EventController.MaxHealthProcessors.Add(ProcessMaxHealth);
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
			EventController.SkillKillCountProcessors.Add(ProcessSkillKillCount);
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
			EventController.MaxHealthProcessors.Remove(ProcessMaxHealth);
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
			EventController.SkillKillCountProcessors.Remove(ProcessSkillKillCount);
		}

		/// <summary>
		/// Health won by kills is part of the extra health too, so a later maximum-health update keeps
		/// it.
		/// </summary>
		private void ProcessMaxHealth(ref int standardHealth, ref int extraHealth)
		{
			extraHealth += Profile.StartHealthAdd + _healthAddedByKills;
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			_killCount++;
			if (Profile.KillsToAddHealth <= 0 || _killCount % Profile.KillsToAddHealth != 0)
			{
				return;
			}

			// With 200 kills a step, the 200th and the 400th kill each raise maximum health and heal
			// by HealthAddPerKills.
			_healthAddedByKills += Profile.HealthAddPerKills;
			Character.MaxHealth += Profile.HealthAddPerKills;
			Character.AddHealth(Profile.HealthAddPerKills);
			EffectOn();
		}

		private float ProcessSkillKillCount(float currentCount, SkillProfile skillProfile)
		{
			return currentCount * Profile.SkillKillCountMultiplier;
		}
	}
}
