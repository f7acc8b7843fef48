/*
 * Achievement profile with a Health setting; CreateHandler returns a new
 * ForcedVengeanceAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class ForcedVengeanceAchievement : AchievementProfileBase
	{
		public int Health;

		public override IAchievementHandler CreateHandler()
		{
			return new ForcedVengeanceAchievementHandler();
		}
	}
}
