/*
 * Counts the character's misses during one level and, when a level is completed outside any game
 * mode, reports that count as a Steam stat and marks arrival if it reached the profile's
 * MissCount. Keeps no server progress and saves only the base flags.
 */
namespace FatalFight.Achievement
{
    public class BlindFuryAchievementHandler : AchievementHandlerBase<BlindFuryAchievement>
    {
        private int _missCount;

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
            // Each level starts again from zero, so misses never add up across levels.
            _missCount = 0;
        }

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
            // If a game mode is active, the level is ignored: no stat is set and arrival is
            // unchanged.
            if (GameModeController.Instance.CurrentGameMode != null)
            {
                return;
            }
            AchievementController.SetSteamStat(StatType.BlindFury, _missCount);
            // A count below the threshold sets IsArrived back to false.
            IsArrived = (_missCount >= Profile.MissCount);
        }

        public override void OnCharacterMissed()
        {
            _missCount++;
        }
        
        public override void MergeServerProgress(string progress) {}
    }
}
