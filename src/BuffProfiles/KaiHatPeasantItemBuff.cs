/*
 * Item buff that raises the starting score multiplier and keeps later resets from dropping below
 * 1. It also counts kills to decide whether one currency total is multiplied.
 */
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatPeasantItemBuff : ItemBuffBase<KaiHatPeasantItemBuffProfile>
	{
		private int _killCount;

		private void Awake()
		{
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
			EventController.ScoreMultiplierResetProcessors.Add(ProcessScoreMultiplierReset);
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void OnDestroy()
		{
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
			EventController.ScoreMultiplierResetProcessors.Remove(ProcessScoreMultiplierReset);
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		private float ProcessScoreMultiplierReset(float newScore, bool isInitialization)
		{
			// On initialization the profile bonus is added, so a starting value of 1 with
			// StartScoreMultiplier 2 gives 3. Later resets clamp zero or negative values up to 1.
			if (isInitialization)
			{
				return newScore + Profile.StartScoreMultiplier;
			}

			if (newScore <= 0)
			{
				newScore = 1;
			}
			return newScore;
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, [NotNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			_killCount++;
		}

		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			// Multiplied when the type matches and either the kill count has reached
			// MinKillsToMultiplyCurrency or the character's health is not zero. With a minimum of
			// 20, five kills and nonzero health still qualify.
			return totalCurrency.Type == Profile.EndCurrencyMultiplier.Type
				&& (_killCount >= Profile.MinKillsToMultiplyCurrency || Global.Instance.Character.Health != 0)
				? totalCurrency.Value * Profile.EndCurrencyMultiplier.Value
				: totalCurrency.Value;
		}
	}
}
