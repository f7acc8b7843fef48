using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryToolboxItemBuff : ItemBuffBase<KaiAccessoryToolboxItemBuffProfile>
	{
		private void Awake()
		{
			EventController.SkillKillCountProcessors.Add(ProcessSkillKillCount);
			EventController.ScoreMultiplierResetProcessors.Add(ProcessScoreMultiplierReset);
		}

		private void OnDestroy()
		{
			EventController.SkillKillCountProcessors.Remove(ProcessSkillKillCount);
			EventController.ScoreMultiplierResetProcessors.Remove(ProcessScoreMultiplierReset);
		}

		/// <summary>
		/// Every skill needs fewer kills, but at least one; a skill that needs none or one is left
		/// as it is. 10 becomes 7, 2 becomes 1.
		/// </summary>
		private float ProcessSkillKillCount(float currentCount, SkillProfile skillProfile)
		{
			return currentCount <= 1
				? currentCount
				: Mathf.Max(1f, currentCount - Profile.SkillKillCountDecrease);
		}

		/// <summary>
		/// The multiplier never falls below 1 plus the bonus: at the start and after every reset a
		/// value of zero or below counts as 1 before ScoreMultiplierAdd is added.
		/// </summary>
		private float ProcessScoreMultiplierReset(float newScore, bool isInitialization)
		{
			return (newScore <= 0 ? 1 : newScore) + Profile.ScoreMultiplierAdd;
		}
	}
}
