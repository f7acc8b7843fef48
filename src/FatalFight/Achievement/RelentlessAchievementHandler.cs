namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when a level is completed after being broken off and restarted the profile's
    /// RestartCount times in a row. Another level, or completing this one, starts the count again;
    /// it is never saved.
    /// </summary>
    public class RelentlessAchievementHandler : AchievementHandlerBase<RelentlessAchievement>
    {
        private string _levelName;
        private int _restartCount;

        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return false; }
        }

        public override void OnBreakLevelAndRestart()
        {
            base.OnBreakLevelAndRestart();
            string levelName = AchievementController.Instance.CurrentLevelName;
            if (levelName == _levelName)
            {
                _restartCount++;
            }
            else
            {
                _levelName = levelName;
                _restartCount = 1;
            }
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            if (AchievementController.Instance.CurrentLevelName != _levelName)
            {
                _restartCount = 0;
            }

            CheckArrive();

            _levelName = null;
            _restartCount = 0;
        }

        public override void CheckArrive()
        {
            if (_restartCount >= Profile.RestartCount && _restartCount > 0)
            {
                IsArrived = true;
            }
        }

        public override void MergeServerProgress(string progress) {}
    }
}
