/*
 * Counts misses during one level and, when the level is completed in ThunderstormMode, reports the
 * count as a Steam stat and marks arrival if it reached the profile's MissCount. In any other
 * mode, each check sets arrival to false. Has no server progress to merge.
 */
namespace FatalFight.Achievement
{
    public class CompleteThunderStormWithMissAchievementHandler : AchievementHandlerBase<CompleteThunderStormWithMissAchievement>
    {
        private int _missCount;

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
            // The count starts again for each level, so only misses within a single Thunderstorm
            // run count.
            _missCount = 0;
        }

        public override void OnCharacterMissed()
        {
            base.OnCharacterMissed();
            _missCount++;
        }

        public override void MergeServerProgress(string progress)
        {
        }

        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return true; }
        }

        public override void CheckArrive()
        {
            // Needs GameModeController.Instance to exist, because IterateHandlers can call this at
            // any time and not only at level end.
            if (GameModeController.Instance.CurrentGameMode is ThunderstormMode)
            {
                AchievementController.SetSteamStat(StatType.CompleteThunderStormWithMiss, _missCount);
                IsArrived = (_missCount >= Profile.MissCount);
            }
            else
            {
                // Outside Thunderstorm this clears arrival; clearing does not mark the handler
                // dirty.
                IsArrived = false;
            }
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            
            CheckArrive();
        }
    }
}
