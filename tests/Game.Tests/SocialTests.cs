/*
 * Drives the program's Facebook, Google Play and level-leaderboard flows from the start screen and
 * the map, while an in-process server records every call and keeps each player's progress. Other
 * players come in as calls posted to that server from their own devices and as entries on the FB
 * friend list, and a local listener serves their pictures. Restart saves PlayerPrefs, resets the
 * engine and static state, and starts the game again, so a test can check what survives. Each test
 * then reads back the Facebook state, the saved keys, the server's calls and progress, and the
 * menu's visible rows and sprites.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Facebook.Unity;
using GameServer;
using Host;
using UnityEngine;
using UniversalLib;
using UniversalLib.Messages;
using Xunit;

namespace Game.Tests
{
	// Facebook, Google Play and the level leaderboards as the program joins them with the sign-in
	// stand-ins and the server's stand-in (in-process, on the game's Local address).
	public class SocialTests : MenuTest
	{
		// InGameData's key for the time the Facebook login prompt last asked.
		private const string LoginPromptKey = "bn92hb02n96b94h3o4i696hv";
		/// <summary>
		/// Its presence in EncryptedPlayerPrefs is how the tests see that a login is kept for the
		/// next start.
		/// </summary>
		private const string TokenKey = "FacebookNetwork.AccessToken";
		/// <summary>
		/// The id under which the logged-in player's progress is read back from the server.
		/// </summary>
		private const string FacebookId = "100000000000001";
		/// <summary>
		/// ServePictures binds its listener to this prefix, and each friend's picture URL is this
		/// prefix plus an id.
		/// </summary>
		private const string PictureServer = "http://localhost:7490/";

		/// <summary>
		/// Each test instance starts its own server, and Dispose stops it before the base teardown
		/// runs.
		/// </summary>
		private readonly Server _server = Server.Start();

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		private static FacebookNetwork Facebook
		{
			get { return SocialNetworkManager.FacebookController; }
		}

		/// <summary>
		/// A test takes the call count before an action and passes it here, so it sees only the
		/// calls that action caused.
		/// </summary>
		private string[] CallsSince(int count)
		{
			return _server.ReceivedCalls().Skip(count).Select(c => c.FunctionName).ToArray();
		}

		// Another player's device: its calls in one message under its own ids, as the game sends them.
		private void FromAnotherDevice(string facebookId, params RpcCall[] calls)
		{
			// The device id is built from the Facebook id, so each simulated player arrives as a
			// device of its own.
			var message = new RpcMessage { DeviceId = "device-" + facebookId, FacebookId = facebookId, RpcCalls = calls.ToList() };
			using (var client = new HttpClient())
			{
				// Blocks until the post completes and throws on a failure status, so the calls are
				// applied before the test goes on.
				client.PostAsync(_server.Url, new ByteArrayContent(message.Serialize())).Result.EnsureSuccessStatusCode();
			}
		}

		// A Facebook friend starts playing: the friend signs in to Facebook in the game on another device.
		private void FriendJoins(string id, string name, params RpcCall[] calls)
		{
			// SetFacebookData goes first in the message, so the server knows the friend before any
			// further calls in the same message.
			FB.AddFriend(id, name, PictureServer + id, true);
			FromAnotherDevice(id, new[] { Call("SetFacebookData", id, name, PictureServer + id) }.Concat(calls).ToArray());
		}

		private static RpcCall Call(string name, params object[] args)
		{
			return new RpcCall(name, null, args);
		}

		// Players' pictures, served on this machine as Facebook's picture server would (any path, a
		// blank image).
		private static HttpListener ServePictures()
		{
			var pictures = new HttpListener();
			pictures.Prefixes.Add(PictureServer);
			pictures.Start();
			// A worker thread answers each request and closes it. When the listener stops,
			// GetContext throws and the catch ends the loop.
			Task.Run(() =>
			{
				while (pictures.IsListening)
				{
					try
					{
						HttpListenerContext context = pictures.GetContext();
						context.Response.OutputStream.Write(new byte[8], 0, 8);
						context.Response.Close();
					}
					catch (Exception)
					{
						return;
					}
				}
			});
			// The caller disposes the listener, which stops it and ends the worker's loop.
			return pictures;
		}

		// The program ends and starts again with what it saved (PlayerPrefs, its files, the server's state).
		private void Restart()
		{
			string data = Application.persistentDataPath;
			string prefs = Path.Combine(data, "PlayerPrefs.json");
			// The file path is set before Save and again after the reset, so Load reads the same
			// file that Save wrote.
			PlayerPrefs.FilePath = prefs;
			PlayerPrefs.Save();
			EngineLoop.Reset();
			StaticState.Restore();
			// The data path is restored as well, so the restarted game finds its saved files where
			// it left them.
			EngineLoop.PersistentDataPath = data;
			PlayerPrefs.FilePath = prefs;
			PlayerPrefs.Load();
			GameHost.Start();
		}

		// The rows the open leaderboard shows: place, name, score, and whether it is the player's.
		private static string[] Rows()
		{
			// Each row reads place, then "me" when its highlight is on or the name otherwise, then
			// the score; for example "3 me 0".
			return GameHost.FindActive("Grid").GetComponentsInChildren<PlayerHighscoreItem>()
				.Select(r => r.PlaceLabel.text + " " + (r.Highlight.activeSelf ? "me" : r.NameLabel.text) + " " + r.ScoreLabel.text).ToArray();
		}

		private static int Gold
		{
			get { return InGameData.Instance.Progress.PlayerProgress.GoldAmount; }
		}

		private static string FacebookButtonSprite()
		{
			return GameHost.FindActive("FacebookButton").GetComponent<UISprite>().spriteName;
		}

		// Logged out: no token or login kept for the next start, and the start screen's button shows it.
		private static void AssertLoggedOut()
		{
			Assert.False(Facebook.IsLoggedIn);
			Assert.False(EncryptedPlayerPrefs.HasKey(TokenKey));
			Assert.Equal(0, PlayerPrefs.GetInt("LoggedToFacebook"));
			Assert.Equal("Social_Off", FacebookButtonSprite());
		}

		[Fact]
		public void J42_LoginFromTheStartScreenKeepsTheTokenLoadsFriendsTellsTheServerAndSyncsAndLogoutForgetsThem()
		{
			SaveReturningPlayer(("ep1_level_1", 100));
			// A friend is on the FB list before login, so the friend list loaded on login can be
			// checked.
			FB.AddFriend("2001", "Ann", "", true);
			GameHost.Start();
			Run("wait 2");
			// Calls sent during start-up are counted here, so only the calls caused by the login
			// are checked.
			int received = _server.ReceivedCalls().Length;

			Run("click FacebookButton", "wait 1");

			Assert.True(Facebook.IsLoggedIn);
			Assert.True(EncryptedPlayerPrefs.HasKey(TokenKey));
			Assert.Equal(new[] { "Ann" }, Facebook.CurrentPlayer.Friends.Select(f => f.Name));
			Assert.Equal("Social_On", FacebookButtonSprite());
			string[] calls = CallsSince(received);
			Assert.Contains("SetFacebookData", calls);
			// Progress must be synced after the Facebook data is sent, so the search starts at
			// SetFacebookData.
			Assert.Contains("SyncPlayerProgress", calls.SkipWhile(c => c != "SetFacebookData"));
			Assert.Equal(InGameData.Instance.Progress.PlayerProgress.Progress.Count, _server.GetProgress(FacebookId).Progress.Count);

			// A second click on the same button logs out.
			Run("click FacebookButton", "wait 1");

			AssertLoggedOut();
			Assert.Null(Facebook.CurrentPlayer);

			Run("click PlayButton", "wait 1");
			// The map's login dialog is opened directly, and its Facebook button logs in without
			// leaving the campaign map state.
			Menu.ShowAskFacebookLoginDialog();
			Run("click FacebookButton", "wait 1");
			Assert.True(Facebook.IsLoggedIn);
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
		}

		[Fact]
		public void DeclinedLoginLeavesThePlayerLoggedOut()
		{
			SaveReturningPlayer();
			FB.DeclineLogin = true;
			GameHost.Start();
			Run("wait 2");
			int received = _server.ReceivedCalls().Length;

			Run("click FacebookButton", "wait 1");

			AssertLoggedOut();
			Assert.False(Facebook.IsLoggingIn);
			// A refused login sends no Facebook data to the server.
			Assert.DoesNotContain("SetFacebookData", CallsSince(received));
		}

		[Fact]
		public void LoginPromptAsksAtMostOnceADayAndItsYesLogsIn()
		{
			SaveReturningPlayer();
			OpenMap();
			// After the map opens, the prompt's time is stored, yet no popup is open.
			Assert.True(EncryptedPlayerPrefs.HasKey(LoginPromptKey));
			Assert.NotEqual(MainMenuController.MainMenuState.Popup, Menu.MenuState);

			// Moving the stored time back 25 hours puts it more than a day ago, so the next
			// progress sync shows the prompt.
			EncryptedPlayerPrefs.SetObject(LoginPromptKey, DateTime.Now - TimeSpan.FromHours(25));
			InGameData.Instance.SyncProgress();
			Run("wait 1");
			Assert.Equal(MainMenuController.MainMenuState.Popup, Menu.MenuState);
			Run("click YesButton", "wait 1");
			Assert.True(Facebook.IsLoggedIn);

			// Escape closes the dialog before logging out. The prompt's time was renewed when it
			// was shown, so the next sync does not show it again.
			Run("key Escape", "wait 0.2", "click FacebookButton", "wait 1");
			Assert.False(Facebook.IsLoggedIn);
			InGameData.Instance.SyncProgress();
			Run("wait 1");
			Assert.NotEqual(MainMenuController.MainMenuState.Popup, Menu.MenuState);
		}

		[Fact]
		public void J43_TheMapAndShopShareButtonsAndInvitesGoThroughFacebook()
		{
			SaveReturningPlayer();
			FB.AddFriend("2001", "Ann", "", false);
			FB.AddFriend("2002", "Bob", "", false);
			OpenMap();

			// Sharing from the map logs in first, then posts the store link as its only post.
			Run("click ShareButton", "wait 0.5");
			Assert.True(Facebook.IsLoggedIn);
			Assert.Equal(new[] { "market://details?id=fatal.fight" }, FB.Posts);

			Run("click CustomizeShopButton", "wait 1", "click ShareButton", "wait 0.2");
			// The dialog's text field gets a message, and its post goes to the photos endpoint.
			UnityEngine.Object.FindObjectOfType<UIInput>().value = "my score";
			// The dialog's share button, listed after the shop's.
			Run("click ShareButton#2", "wait 0.2");
			Assert.Equal("me/photos", FB.Posts.Last());

			Run("click ExitButton", "wait 1", "click GiftsButton", "wait 1", "click InviteButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.FriendsInviteDialog, Menu.MenuState);
			// The dialog's invite sends requests to both friends and stores their ids as invited,
			// in list order.
			Run("click InviteButton", "wait 0.5");
			Assert.Equal(new[] { "2001", "2002" }, FB.RequestedIds);
			Assert.Equal(new[] { "2001", "2002" }, InGameData.Instance.Progress.PlayerProgress.InvitedFacebookFriendsIds);
		}

		[Fact]
		public void InvitedFriendWhoJoinedGivesTheirGoldOnce()
		{
			SaveReturningPlayer();
			FB.AddFriend("2001", "Ann", "", false);
			OpenMap();
			// The friend is marked invited by hand. Opening and closing the gifts dialog once then
			// gives a gold reading taken before anything is due.
			InGameData.Instance.Progress.PlayerProgress.InvitedFacebookFriendsIds.Add("2001");
			Run("click GiftsButton", "wait 1", "click CloseButton", "wait 0.5");
			int gold = Gold;

			// The friend now joins from another device, and the next gifts visit pays
			// GoldPerInvitedFriend.
			FriendJoins("2001", "Ann");
			Run("click GiftsButton", "wait 1", "click InviteButton", "wait 0.5");
			Assert.Equal(gold + Calls.GoldPerInvitedFriend, Gold);

			// After a sync and another gifts visit the amount is unchanged, so the reward is not
			// paid twice, and the server holds the same gold.
			InGameData.Instance.SyncProgress();
			Run("wait 1", "click CloseButton", "wait 0.5", "click GiftsButton", "wait 1", "click CloseButton", "wait 0.5");
			Assert.Equal(gold + Calls.GoldPerInvitedFriend, Gold);
			Assert.Equal(Gold, _server.GetProgress(FacebookId).GoldAmount);
		}

		[Fact]
		public void J44_GooglePlaySignsInAtTheStartItsButtonsOpenThePlatformScreensAndAWinPostsTheGlobalScore()
		{
			SaveReturningPlayer();
			OpenMap();
			// Google Play signs in without a click, and the server already holds progress under
			// the platform's local user id.
			Assert.True(SocialNetworkManager.GooglePlayController.IsLoggedIn);
			Assert.Equal(1, PlayerPrefs.GetInt("LoggedToGooglePlay"));
			Assert.NotNull(_server.GetProgress(Social.localUser.id));

			Run("click HighScoresButton", "click AchievementsButton");
			// The two buttons open the platform's screens, recorded in click order.
			Assert.Equal(new[] { GPGIds.leaderboard_main_leaderboard, "achievements" }, Social.ShownScreens);

			WinLevel("ep1_level_1");
			// Winning a level reports the player's total score to the main leaderboard.
			Assert.Equal(InGameData.Instance.Progress.PlayerProgress.Score, Social.ReportedScores[GPGIds.leaderboard_main_leaderboard]);
		}

		[Fact]
		public void J45_LevelLeaderboardShowsDailyOverallAndFriendsRowsAndFriendsProgressShowsOnTheMap()
		{
			using (ServePictures())
			{
				SaveReturningPlayer(("ep1_level_1", 300));
				// The friend's progress holds only ep1_level_3, so the friend's picture should
				// appear on that level's selector alone.
				var annProgress = new PlayerProgress();
				annProgress.OnDeserialized();
				annProgress.Progress["ep1_level_3"] = new LevelProgressData("ep1_level_3", 100, true, false);
				// The friend sends a score of 500 and that progress along with its Facebook data.
				// A player who is not on the friend list sends 900.
				FriendJoins("2001", "Ann", Call("SetLeaderboardScore", 500L, new string[0], 1),
					Call("SyncPlayerProgress", annProgress, ProgressHandling.UseBackupProgress));
				FromAnotherDevice("3001", Call("SetFacebookData", "3001", "Carl", PictureServer + "carl"),
					Call("SetLeaderboardScore", 900L, new string[0], 1));
				GameHost.Start();
				// Logging in here links the player to Facebook and the server before the restart.
				Run("wait 2", "click FacebookButton", "wait 1");

				Restart();
				// After the restart the friend is added to FB again, this time with a picture
				// under the local prefix.
				FB.AddFriend("2001", "Ann", PictureServer + "2001", true);
				Run("wait 2", "click PlayButton", "wait 1");
				UITexture[] annIcons = Selector("ep1_level_3").GetComponentsInChildren<UITexture>();
				// Only the first icon on the friend's level is shown, with a loaded picture, and
				// the player's own level shows none.
				Assert.True(annIcons[0].enabled && annIcons[0].mainTexture != null);
				Assert.All(annIcons.Skip(1), icon => Assert.False(icon.enabled));
				Assert.All(Selector("ep1_level_1").GetComponentsInChildren<UITexture>(), icon => Assert.False(icon.enabled));

				Run("click ep1_level_1", "wait 1");
				// The overall and daily tabs rank 900, 500, then the player's 0. The friends tab
				// drops the non-friend, so the player moves up to second.
				Assert.Equal(new[] { "1 Carl 900", "2 Ann 500", "3 me 0" }, Rows());
				Run("click DailyTab", "wait 0.2");
				Assert.Equal(new[] { "1 Carl 900", "2 Ann 500", "3 me 0" }, Rows());
				Run("click FriendsTab", "wait 0.2");
				Assert.Equal(new[] { "1 Ann 500", "2 me 0" }, Rows());
			}
		}
	}
}
