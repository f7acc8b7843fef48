namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives with the first critical death; only the arrival is saved.
    /// </summary>
    public class FirstCriticalDeathAchievementHandler : AchievementHandlerBase<FirstCriticalDeathAchievement>
    {
        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return false; }
        }

        public override void OnCriticalDeath()
        {
            base.OnCriticalDeath();
            IsArrived = true;
        }

        public override void MergeServerProgress(string progress) {}
    }
}
