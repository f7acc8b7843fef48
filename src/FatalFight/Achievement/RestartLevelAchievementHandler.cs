namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of levels broken off and restarted, merged with the server by taking the
    /// larger value.
    /// </summary>
    public class RestartLevelAchievementHandler : CountingAchievementHandlerBase<RestartLevelAchievement>
    {
        public override string ProgressName
        {
            get { return "RestartCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.RestartCount;
        }

        public override void OnBreakLevelAndRestart()
        {
            base.OnBreakLevelAndRestart();
            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
