/*
 * Achievement profile whose CurrentMode field selects one of the five game modes in the nested
 * ModeType enum; CreateHandler returns a new ModeFlawlessCompleteAchievementHandler.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public class ModeFlawlessCompleteAchievement : AchievementProfileBase
	{
		public enum ModeType
		{
			MobRound,
			WeaponMode,
			ThunderStormMode,
			DefenderMode,
			TimedMode,
		}

		public ModeType CurrentMode;

		public override IAchievementHandler CreateHandler()
		{
			return new ModeFlawlessCompleteAchievementHandler();
		}
	}
}
