/*
 * Achievement profile with no settings of its own; CreateHandler returns a new
 * FirstDefenderLevelCompleteAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class FirstDefenderLevelCompleteAchievement : AchievementProfileBase
	{
		public override IAchievementHandler CreateHandler()
		{
			return new FirstDefenderLevelCompleteAchievementHandler();
		}
	}
}
