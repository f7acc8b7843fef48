/*
 * Achievement profile with a KillCount setting; CreateHandler returns a new
 * KilledByComboAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class KilledByComboAchievement : AchievementProfileBase
	{
		public int KillCount;

		public override IAchievementHandler CreateHandler()
		{
			return new KilledByComboAchievementHandler();
		}
	}
}
