/*
 * Achievement profile with a RestartCount setting; CreateHandler returns a new
 * RestartLevelAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class RestartLevelAchievement : AchievementProfileBase
	{
		public int RestartCount;

		public override IAchievementHandler CreateHandler()
		{
			return new RestartLevelAchievementHandler();
		}
	}
}
