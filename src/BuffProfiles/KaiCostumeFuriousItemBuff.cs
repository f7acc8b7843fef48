using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	/// <summary>
	/// Each kill by the character's own blow rolls both chances on their own, so one kill can start
	/// a flaming strike and an earthquake. No roll is made while a buff it started has not
	/// completed.
	/// </summary>
	public class KaiCostumeFuriousItemBuff : ItemBuffBase<KaiCostumeFuriousItemBuffProfile>
	{
		private int _startedBuffs;

		private void Awake()
		{
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
		}

		private void OnDestroy()
		{
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			// Kills by skills and projectiles do not count.
			if (_startedBuffs > 0 || (hitType != Scoring.HitType.Unarmed && hitType != Scoring.HitType.MeleeWeapon))
			{
				return;
			}

			TryStartBuff(Profile.FlamingStrike, Profile.FlamingStrikeChance);
			TryStartBuff(Profile.Eartquake, Profile.EarthquakeChance);
		}

		private void TryStartBuff(BuffProfile buffProfile, float chance)
		{
			if (buffProfile == null || Random.value >= chance)
			{
				return;
			}

			_startedBuffs++;
			EffectOn();
			Character.AddReadyBuff(buffProfile, this);
		}

		public override void OnBuffComplete()
		{
			_startedBuffs = Mathf.Max(0, _startedBuffs - 1);
		}
	}
}
