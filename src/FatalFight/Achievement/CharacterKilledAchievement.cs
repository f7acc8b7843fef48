/*
 * Achievement profile with a LoseCount setting; CreateHandler returns a new
 * CharacterKilledAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class CharacterKilledAchievement : AchievementProfileBase
	{
		public int LoseCount;

		public override IAchievementHandler CreateHandler()
		{
			return new CharacterKilledAchievementHandler();
		}
	}
}
