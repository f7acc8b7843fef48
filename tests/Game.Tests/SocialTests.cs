using System;
using System.Linq;
using System.Net.Http;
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
		private const string TokenKey = "FacebookNetwork.AccessToken";
		private const string FacebookId = "100000000000001";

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

		private string[] CallsSince(int count)
		{
			return _server.ReceivedCalls().Skip(count).Select(c => c.FunctionName).ToArray();
		}

		// Another player's device: its calls in one message under its own ids, as the game sends them.
		private void FromAnotherDevice(string facebookId, params RpcCall[] calls)
		{
			var message = new RpcMessage { DeviceId = "device-" + facebookId, FacebookId = facebookId, RpcCalls = calls.ToList() };
			using (var client = new HttpClient())
			{
				client.PostAsync(_server.Url, new ByteArrayContent(message.Serialize())).Result.EnsureSuccessStatusCode();
			}
		}

		// A Facebook friend starts playing: the friend signs in to Facebook in the game on another device.
		private void FriendJoins(string id, string name, params RpcCall[] calls)
		{
			FB.AddFriend(id, name, "", true);
			FromAnotherDevice(id, new[] { new RpcCall("SetFacebookData", null, new object[] { id, name, "" }) }.Concat(calls).ToArray());
		}

		private static int Gold
		{
			get { return InGameData.Instance.Progress.PlayerProgress.GoldAmount; }
		}

		private static string FacebookButtonSprite()
		{
			return GameHost.FindActive("FacebookButton").GetComponent<UISprite>().spriteName;
		}

		[Fact]
		public void J42_LoginFromTheStartScreenKeepsTheTokenLoadsFriendsTellsTheServerAndSyncsAndLogoutForgetsThem()
		{
			SaveReturningPlayer(("ep1_level_1", 100));
			FB.AddFriend("2001", "Ann", "", true);
			GameHost.Start();
			Run("wait 2");
			int received = _server.ReceivedCalls().Length;

			Run("click FacebookButton", "wait 1");

			Assert.True(Facebook.IsLoggedIn);
			Assert.True(EncryptedPlayerPrefs.HasKey(TokenKey));
			Assert.Equal(new[] { "Ann" }, Facebook.CurrentPlayer.Friends.Select(f => f.Name));
			Assert.Equal("Social_On", FacebookButtonSprite());
			string[] calls = CallsSince(received);
			Assert.Contains("SetFacebookData", calls);
			Assert.Contains("SyncPlayerProgress", calls.SkipWhile(c => c != "SetFacebookData"));
			Assert.Equal(InGameData.Instance.Progress.PlayerProgress.Progress.Count, _server.GetProgress(FacebookId).Progress.Count);

			Run("click FacebookButton", "wait 1");

			Assert.False(Facebook.IsLoggedIn);
			Assert.Null(Facebook.CurrentPlayer);
			Assert.False(EncryptedPlayerPrefs.HasKey(TokenKey));
			Assert.Equal(0, PlayerPrefs.GetInt("LoggedToFacebook"));
			Assert.Equal("Social_Off", FacebookButtonSprite());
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

			Assert.False(Facebook.IsLoggedIn);
			Assert.False(Facebook.IsLoggingIn);
			Assert.False(EncryptedPlayerPrefs.HasKey(TokenKey));
			Assert.Equal(0, PlayerPrefs.GetInt("LoggedToFacebook"));
			Assert.Equal("Social_Off", FacebookButtonSprite());
			Assert.DoesNotContain("SetFacebookData", CallsSince(received));
		}

		[Fact]
		public void LoginPromptAsksAtMostOnceADayAndItsYesLogsIn()
		{
			SaveReturningPlayer();
			OpenMap();
			Assert.True(EncryptedPlayerPrefs.HasKey(LoginPromptKey));
			Assert.NotEqual(MainMenuController.MainMenuState.Popup, Menu.MenuState);

			EncryptedPlayerPrefs.SetObject(LoginPromptKey, DateTime.Now - TimeSpan.FromHours(25));
			InGameData.Instance.SyncProgress();
			Run("wait 1");
			Assert.Equal(MainMenuController.MainMenuState.Popup, Menu.MenuState);
			Run("click YesButton", "wait 1");
			Assert.True(Facebook.IsLoggedIn);

			Run("key Escape", "wait 0.2", "click FacebookButton", "wait 1");
			Assert.False(Facebook.IsLoggedIn);
			InGameData.Instance.SyncProgress();
			Run("wait 1");
			Assert.NotEqual(MainMenuController.MainMenuState.Popup, Menu.MenuState);
		}

		[Fact]
		public void J43_PostsScreenshotsAndInvitesGoThroughFacebook()
		{
			SaveReturningPlayer();
			FB.AddFriend("2001", "Ann", "", false);
			FB.AddFriend("2002", "Bob", "", false);
			OpenMap();
			bool? failed = null;

			Facebook.PostToWall(null, error => failed = error != null);
			Run("wait 0.5");
			Assert.True(Facebook.IsLoggedIn);
			Assert.False(failed);
			Assert.Equal(new[] { "market://details?id=fatal.fight" }, FB.Posts);

			Facebook.ShareScreenshot();
			Run("wait 0.2");
			UnityEngine.Object.FindObjectOfType<UIInput>().value = "my score";
			Run("click ShareButton", "wait 0.2");
			Assert.Equal("me/photos", FB.Posts.Last());

			Run("click GiftsButton", "wait 1", "click InviteButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.FriendsInviteDialog, Menu.MenuState);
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
			InGameData.Instance.Progress.PlayerProgress.InvitedFacebookFriendsIds.Add("2001");
			Run("click GiftsButton", "wait 1", "click CloseButton", "wait 0.5");
			int gold = Gold;

			FriendJoins("2001", "Ann");
			Run("click GiftsButton", "wait 1", "click InviteButton", "wait 0.5");
			Assert.Equal(gold + Calls.GoldPerInvitedFriend, Gold);

			InGameData.Instance.SyncProgress();
			Run("wait 1", "click CloseButton", "wait 0.5", "click GiftsButton", "wait 1", "click CloseButton", "wait 0.5");
			Assert.Equal(gold + Calls.GoldPerInvitedFriend, Gold);
			Assert.Equal(Gold, _server.GetProgress(FacebookId).GoldAmount);
		}
	}
}
