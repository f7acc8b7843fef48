/*
 * Achievement profile with KillCount and KillDuration settings; CreateHandler returns a new
 * EnemyKilledWithoutWeaponAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class EnemyKilledWithoutWeaponAchievement : AchievementProfileBase
	{
		public int KillCount;
		public float KillDuration;

		public override IAchievementHandler CreateHandler()
		{
			return new EnemyKilledWithoutWeaponAchievementHandler();
		}
	}
}
