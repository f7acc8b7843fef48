/*
 * Achievement profile with a KilledBossesCount setting; CreateHandler returns a new
 * KillBossAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class BossKillAchievement : AchievementProfileBase
	{
		public int KilledBossesCount;
		
		public override IAchievementHandler CreateHandler()
		{
			return new KillBossAchievementHandler();
		}
	}
}
