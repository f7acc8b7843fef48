using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	/// <summary>
	/// Each unarmed kill may start ActivatedBuff, with BuffActivationProbability; no new roll is made
	/// while a buff it started has not completed.
	/// </summary>
	public class KaiCostumeBlackBeltItemBuff : ItemBuffBase<KaiCostumeBlackBeltItemBuffProfile>
	{
		private bool _isBuffStarted;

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
			if (_isBuffStarted || hitType != Scoring.HitType.Unarmed || Profile.ActivatedBuff == null)
			{
				return;
			}

			if (Random.value < Profile.BuffActivationProbability)
			{
				_isBuffStarted = true;
				EffectOn();
				Character.AddReadyBuff(Profile.ActivatedBuff, this);
			}
		}

		public override void OnBuffComplete()
		{
			_isBuffStarted = false;
		}
	}
}
