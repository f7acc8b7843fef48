/*
 * Achievement profile with a SkillCount setting; CreateHandler returns a new
 * OpenSkillAchiementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class OpenSkillAchiement: AchievementProfileBase
	{
		public int SkillCount;
		
		public override IAchievementHandler CreateHandler()
		{
			return new OpenSkillAchiementHandler();
		}
	}
}
