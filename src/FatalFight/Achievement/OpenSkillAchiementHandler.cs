namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when the player's progress holds the profile's SkillCount opened skills. The count
    /// is read from the progress, since the event also comes for skills that were already open.
    /// </summary>
    public class OpenSkillAchiementHandler : AchievementHandlerBase<OpenSkillAchiement>
    {
        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return false; }
        }

        public override void OnSkillOppened()
        {
            base.OnSkillOppened();
            CheckArrive();
        }

        public override void CheckArrive()
        {
            if (InGameData.Instance == null || !InGameData.Instance.ProgressLoaded)
            {
                return;
            }

            IsArrived = InGameData.Instance.Progress.PlayerProgress.OpenedSkills.Count >= Profile.SkillCount;
        }

        public override void MergeServerProgress(string progress) {}
    }
}
