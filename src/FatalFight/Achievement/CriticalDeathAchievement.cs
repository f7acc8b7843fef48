/*
 * Achievement profile with a CriticalDeathsCount setting; CreateHandler returns a new
 * CriticalDeathAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class CriticalDeathAchievement : AchievementProfileBase
	{
		public int CriticalDeathsCount;

		public override IAchievementHandler CreateHandler()
		{
			return new CriticalDeathAchievementHandler();
		}
	}
}
