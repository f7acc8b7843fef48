namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when the tutorial is completed; only the arrival is saved.
    /// </summary>
    public class TutorialCompleteAchievementHandler : AchievementHandlerBase<TutorialCompleteAchievement>
    {
        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return false; }
        }

        public override void OnTutorialComplete()
        {
            base.OnTutorialComplete();
            IsArrived = true;
        }

        public override void MergeServerProgress(string progress) {}
    }
}
