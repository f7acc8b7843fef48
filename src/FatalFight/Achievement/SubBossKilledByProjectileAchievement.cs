/*
 * Achievement profile with a SubBossCount setting; CreateHandler returns a new
 * SubBossKilledByProjectileAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class SubBossKilledByProjectileAchievement : AchievementProfileBase
	{
		public int SubBossCount;

		public override IAchievementHandler CreateHandler()
		{
			return new SubBossKilledByProjectileAchievementHandler();
		}
	}
}
