/*
 * Achievement profile with a KilledEnemiesCount setting; CreateHandler returns a new
 * EnemyKilledByWeaponAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class EnemyKilledByWeaponAchievement : AchievementProfileBase
	{
		public int KilledEnemiesCount;
		
		public override IAchievementHandler CreateHandler()
		{
			return new EnemyKilledByWeaponAchievementHandler();
		}
	}
}
