/*
 * Achievement profile with no settings of its own; CreateHandler returns a new
 * TutorialCompleteAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class TutorialCompleteAchievement : AchievementProfileBase
	{
		public override IAchievementHandler CreateHandler()
		{
			return new TutorialCompleteAchievementHandler();
		}
	}
}
