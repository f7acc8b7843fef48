/*
 * Scales drop chances for the profile's currency type by its multiplier, and scales every score
 * increase by ScoreMultiplier. A drop chance of 0.1 with multiplier 2 becomes 0.2, while other
 * currency types pass through unchanged.
 */
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiHatTraditionalItemBuff : ItemBuffBase<KaiHatTraditionalItemBuffProfile>
	{
		private void Awake()
		{
			EventController.DropChanceProcessors.Add(ProcessDropRate);
			EventController.ScoreIncreaseProcessors.Add(ProcessScoreIncrease);
		}

		private void OnDestroy()
		{
			EventController.DropChanceProcessors.Remove(ProcessDropRate);
			EventController.ScoreIncreaseProcessors.Remove(ProcessScoreIncrease);
		}

		private float ProcessDropRate([NotNull] CurrencyInfo dropRate)
		{
			return dropRate.Type == Profile.CurrencyMultiplier.Type
				? dropRate.Value * Profile.CurrencyMultiplier.Value
				: dropRate.Value;
		}

		private float ProcessScoreIncrease(float scoreAdd)
		{
			return scoreAdd * Profile.ScoreMultiplier;
		}
	}
}
