// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform: there is no Game
// Center banner to show here.
namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}
