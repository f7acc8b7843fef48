/*
 * Achievement profile with a MissCount setting; CreateHandler returns a new
 * BlindFuryAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class BlindFuryAchievement : AchievementProfileBase
	{
		public int MissCount;
		
		public override IAchievementHandler CreateHandler()
		{
			return new BlindFuryAchievementHandler();
		}
	}
}
