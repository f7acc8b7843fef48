/*
 * Scales the kill count that heavenly sword skills need and multiplies the drop chance of one
 * currency type. It does this through processors that are registered with EventController in Awake
 * and removed in OnDestroy.
 */
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class KaiCostumeGeneralItemBuff : ItemBuffBase<KaiCostumeGeneralItemBuffProfile>
	{
		private void Awake()
		{
			EventController.SkillKillCountProcessors.Add(ProcessSkillKillCount);
			EventController.DropChanceProcessors.Add(ProcessDropChance);
		}

		private void OnDestroy()
		{
			EventController.SkillKillCountProcessors.Remove(ProcessSkillKillCount);
			EventController.DropChanceProcessors.Remove(ProcessDropChance);
		}

		private float ProcessSkillKillCount(float currentCount, SkillProfile skillProfile)
		{
			// Only heavenly sword skills need fewer kills: 12 with 0.75 becomes 9.
			return skillProfile.Buff is HeavenlySwordBuffProfile
				? currentCount * Profile.HeavenlySwordsKillCountMultiplier
				: currentCount;
		}

		/// <summary>
		/// Other currency types keep their chance. For example, a chance of 0.2 with a value of 1.5
		/// becomes 0.3.
		/// </summary>
		private float ProcessDropChance([NotNull] CurrencyInfo dropRate)
		{
			return dropRate.Type == Profile.CurrencyDropChanceIncrease.Type
				? dropRate.Value * Profile.CurrencyDropChanceIncrease.Value
				: dropRate.Value;
		}
	}
}
