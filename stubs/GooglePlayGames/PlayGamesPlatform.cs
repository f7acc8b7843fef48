// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: the Play Games social platform.
// Activate makes it UnityEngine.Social's platform; its one local player signs in at once; its
// screens show nothing (Social notes them).
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform _instance;

		private readonly LocalUser _localUser = new LocalUser("local-googleplay-player");

		private PlayGamesPlatform()
		{
		}

		public static PlayGamesPlatform Instance
		{
			get { return _instance ?? (_instance = new PlayGamesPlatform()); }
		}

		public ILocalUser localUser
		{
			get { return _localUser; }
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Activate(Instance._localUser);
			return Instance;
		}

		public void Authenticate(Action<bool> callback)
		{
			_localUser.Authenticate(callback);
		}

		public bool IsAuthenticated()
		{
			return _localUser.authenticated;
		}

		public string GetUserDisplayName()
		{
			return _localUser.userName;
		}

		// The player has no avatar.
		public string GetUserImageUrl()
		{
			return null;
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Social.ShowLeaderboardUI(leaderboardId);
		}
	}
}
