namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when a level is completed while the hero has no more than the profile's Health
    /// left; only the arrival is saved.
    /// </summary>
    public class ForcedVengeanceAchievementHandler : AchievementHandlerBase<ForcedVengeanceAchievement>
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
            MainCharacter character = Global.Instance.Character;
            if (character != null && !character.IsDead && character.Health <= Profile.Health)
            {
                IsArrived = true;
            }
        }

        public override void MergeServerProgress(string progress) {}
    }
}
