/*
 * Runs on each completed level: if the hero is present, was never hurt and the running game mode
 * matches the profile's mode type, the achievement is marked arrived. No count is kept between
 * levels, so a single qualifying level is enough.
 */
namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when a level of the profile's mode is completed without the hero being hurt; only
    /// the arrival is saved.
    /// </summary>
    public class ModeFlawlessCompleteAchievementHandler : AchievementHandlerBase<ModeFlawlessCompleteAchievement>
    {
        /// <summary>
        /// Empty because this handler has no progress value of its own to send.
        /// </summary>
        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return false; }
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            MainCharacter character = Global.Instance.Character;
            // A missing character fails the check, so a level completed with no hero never
            // arrives.
            if (character != null && !character.HasBeenHurted && IsCurrentMode(Profile.CurrentMode))
            {
                IsArrived = true;
            }
        }

        /// <summary>
        /// Maps the profile's enum to a mode class by type test; for example, MobRound matches a
        /// MobMode instance and ThunderStormMode matches ThunderstormMode.
        /// </summary>
        private static bool IsCurrentMode(ModeFlawlessCompleteAchievement.ModeType modeType)
        {
            object mode = GameModeController.Instance.CurrentGameMode;
            switch (modeType)
            {
                case ModeFlawlessCompleteAchievement.ModeType.MobRound:
                    return mode is MobMode;
                case ModeFlawlessCompleteAchievement.ModeType.WeaponMode:
                    return mode is WeaponMode;
                case ModeFlawlessCompleteAchievement.ModeType.ThunderStormMode:
                    return mode is ThunderstormMode;
                case ModeFlawlessCompleteAchievement.ModeType.DefenderMode:
                    return mode is DefenderMode;
                case ModeFlawlessCompleteAchievement.ModeType.TimedMode:
                    return mode is TimedMode;
                // A mode type without a case here never arrives, even on a flawless level.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Nothing to merge, since ServerProgress is always empty.
        /// </summary>
        public override void MergeServerProgress(string progress) {}
    }
}
