/*
 * Achievement profile with a RestartCount setting; CreateHandler returns a new
 * RelentlessAchievementHandler.
 */
namespace FatalFight.Achievement
{
	public class RelentlessAchievement : AchievementProfileBase
	{
		public int RestartCount;

		public override IAchievementHandler CreateHandler()
		{
			return new RelentlessAchievementHandler();
		}
	}
}
