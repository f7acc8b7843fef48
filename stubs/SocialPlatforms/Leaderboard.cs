// Part of the UnityEngine.Social stand-in: the leaderboard handle CreateLeaderboard gives.
namespace UnityEngine.SocialPlatforms
{
	internal sealed class Leaderboard : ILeaderboard
	{
		public string id { get; set; }
	}
}
