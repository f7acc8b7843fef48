/*
 * Achievement profile with a FlawlessLevelsCount setting; CreateHandler returns a new
 * FlawlessLevelCompleteAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class FlawlessLevelCompleteAchievement : AchievementProfileBase
	{
		public int FlawlessLevelsCount;

		public override IAchievementHandler CreateHandler()
		{
			return new FlawlessLevelCompleteAchievementHandler();
		}
	}
}
