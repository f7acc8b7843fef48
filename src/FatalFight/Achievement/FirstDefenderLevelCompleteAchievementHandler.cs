namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when a level is first completed in DefenderMode; only the arrival is saved.
    /// </summary>
    public class FirstDefenderLevelCompleteAchievementHandler : AchievementHandlerBase<FirstDefenderLevelCompleteAchievement>
    {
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
            if (GameModeController.Instance.CurrentGameMode is DefenderMode)
            {
                IsArrived = true;
            }
        }

        public override void MergeServerProgress(string progress) {}
    }
}
