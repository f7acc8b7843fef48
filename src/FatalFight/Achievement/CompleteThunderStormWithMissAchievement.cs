/*
 * Achievement profile with a MissCount setting; CreateHandler returns a new
 * CompleteThunderStormWithMissAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class CompleteThunderStormWithMissAchievement : AchievementProfileBase
	{
		public int MissCount;
		
		public override IAchievementHandler CreateHandler()
		{
			return new CompleteThunderStormWithMissAchievementHandler();
		}
	}
}
