/*
 * Achievement profile with a KillCount setting; CreateHandler returns a new
 * KilledByProjectileAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class KilledByProjectileAchievement : AchievementProfileBase
	{
		public int KillCount;

		public override IAchievementHandler CreateHandler()
		{
			return new KilledByProjectileAchievementHandler();
		}
	}
}
