namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of levels completed without the hero being hurt, merged with the server by
    /// taking the larger value.
    /// </summary>
    public class FlawlessLevelCompleteAchievementHandler : CountingAchievementHandlerBase<FlawlessLevelCompleteAchievement>
    {
        public override string ProgressName
        {
            get { return "FlawlessLevelsCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.FlawlessLevelsCount;
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            MainCharacter character = Global.Instance.Character;
            if (character == null || character.HasBeenHurted)
            {
                return;
            }

            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
