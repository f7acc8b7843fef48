// Stand-in for Unity's UnityEngine.SocialPlatforms.ILeaderboard: a leaderboard handle (the game only
// names it).
namespace UnityEngine.SocialPlatforms
{
	public interface ILeaderboard
	{
		string id { get; set; }
	}
}
