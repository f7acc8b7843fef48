/*
 * Achievement profile with no settings of its own; CreateHandler returns a new
 * FirstCriticalDeathAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class FirstCriticalDeathAchievement : AchievementProfileBase
	{
		public override IAchievementHandler CreateHandler()
		{
			return new FirstCriticalDeathAchievementHandler();
		}
	}
}
