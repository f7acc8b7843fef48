/*
 * Achievement profile with a KillCount setting; CreateHandler returns a new
 * KilledByOneSkillAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class KilledByOneSkillAchievement : AchievementProfileBase
	{
		public int KillCount;
		
		public override IAchievementHandler CreateHandler()
		{
			return new KilledByOneSkillAchievementHandler();
		}
	}
}
