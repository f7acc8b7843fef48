/*
 * Tests lives, stamina and saved progress across restarts. A Server is started for each test and
 * stopped in Dispose. Advance moves UnbiasedTime.Offset and the server's clock forward together,
 * then runs frames so the game polls them. Restart quits, writes PlayerPrefs to a file, resets the
 * engine and statics, and starts again with the same data folder and clock. Server calls are
 * checked by taking the ReceivedCalls count before an action and reading the function names after
 * it with CallsSince.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniversalLib;
using Xunit;
using ZentaRia.Utility;

namespace Game.Tests
{
	// Progress on the device and lives and stamina over time, with the server's stand-in running. Time
	// passes through the clocks the game trusts (the device's unbiased clock and the server's), not by
	// waiting.
	public class LivesTests : MenuTest
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test has its own server.
		/// </summary>
		private readonly Server _server = Server.Start();

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		// Moves both clocks on, then runs the frames in which the game polls them (once a second for
		// lives, once a minute for stamina).
		private void Advance(TimeSpan span, string wait = "wait 1.5")
		{
			// The offset adds up across calls; the lambda captures the new total, so the server's
			// clock matches the device's.
			var offset = UnbiasedTime.Offset += span;
			_server.UtcClock = () => DateTime.UtcNow + offset;
			Run(wait);
		}

		// Quits the program and starts it again on the same device (the PlayerPrefs file, which the
		// program loads at its start and saves at its end, the clock and the server stay), then leaves
		// the start screen and its special offer for the map.
		private void Restart()
		{
			Run("quit");
			// The prefs are written before the reset and loaded after it, which carries them over.
			string prefs = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			PlayerPrefs.FilePath = prefs;
			PlayerPrefs.Save();
			// The clock offset and data path are read before the reset and set again after it.
			var clock = UnbiasedTime.Offset;
			var dataPath = Application.persistentDataPath;
			EngineLoop.Reset();
			StaticState.Restore();
			EngineLoop.PersistentDataPath = dataPath;
			UnbiasedTime.Offset = clock;
			PlayerPrefs.FilePath = prefs;
			PlayerPrefs.Load();
			GameHost.Start();
			Run("wait 2", "click CloseButton", "click PlayButton", "wait 1");
		}

		// A returning player (ep1_level_1 won) with what the change sets.
		private static void SavePlayer(Action<PlayerProgress> change)
		{
			// ep1_level_1 is won with 250 before the change is applied and saved.
			SaveReturningPlayer(("ep1_level_1", 250));
			var progress = new GameProgress();
			progress.LoadProgress();
			change(progress.PlayerProgress);
			progress.SaveProgress();
		}

		private static LiveController Lives
		{
			get { return LiveController.Instance; }
		}

		private static string MapLabel(string path)
		{
			// The path is relative to the map GUI's clone.
			return GameHost.FindActive("MapGui(Clone)").transform.Find(path).GetComponent<UILabel>().text;
		}

		private string[] CallsSince(int count)
		{
			// Skip(count) keeps only the calls made after a count taken earlier.
			return _server.ReceivedCalls().Skip(count).Select(c => c.FunctionName).ToArray();
		}

		// From the map into the level until its fight starts.
		private void EnterLevel(string level)
		{
			Run("click " + level, "wait 0.5", "click PlayButton", "wait 0.5", "click PlayButton");
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			// FramesUntil must report that the fight started within 600 frames.
			Assert.True(FramesUntil(() => Global.IsBattleStarted, 600));
		}

		// Into the level, then out of it through the pause menu (the leave dialog's yes).
		private void LeaveLevel(string level)
		{
			EnterLevel(level);
			Run("click PauseButton", "wait 0.5", "click MenuButton", "click YesButton", "wait 3");
			Assert.Equal("Map", SceneManager.activeSceneName);
		}

		[Fact]
		public void J31_ANewPlayersWonLevelAndCurrenciesAreThereAtTheNextStart_SavedUnderTheDevicesKey()
		{
			SkipTutorialAndTodaysQuests();
			OpenMap();
			Assert.Equal(5, Lives.Lives);
			Assert.Equal("5/5", MapLabel("Medal/Lives"));

			WinLevel("ep1_level_1");
			var progress = InGameData.Instance.Progress.PlayerProgress;
			int score = progress.Progress["ep1_level_1"].Score, silver = progress.SilverAmount, gold = progress.GoldAmount;
			var stars = Selector("ep1_level_1").Stars.Select(s => s.spriteName).ToArray();
			Assert.Contains("Star_Full", stars);
			Assert.True(silver + gold > 0);

			Restart();
			progress = InGameData.Instance.Progress.PlayerProgress;
			Assert.Equal(score, progress.Progress["ep1_level_1"].Score);
			Assert.Equal(stars, Selector("ep1_level_1").Stars.Select(s => s.spriteName));
			Assert.Equal((silver, gold), (progress.SilverAmount, progress.GoldAmount));
			Assert.Equal(gold.ToString(), MapLabel("Gold/Count"));
			Assert.True(Selector("ep1_level_2").IsLastOpenedLevel);

			// Progress lives under an encrypted key; with another device identifier, the same key
			// is no longer found.
			Assert.False(PlayerPrefs.HasKey("GameProgressJson"));
			Assert.True(EncryptedPlayerPrefs.HasKey("GameProgressJson"));
			SystemInfo.deviceUniqueIdentifier = "another-device";
			Assert.False(EncryptedPlayerPrefs.HasKey("GameProgressJson"));
		}

		[Fact]
		public void J32_ALeftLevelCostsALifeThatTheMapAndServerShow_ItComesBackAfter600sOnTheTrustedClock()
		{
			SaveReturningPlayer(("ep1_level_1", 250));
			OpenMap();
			// One second first, so the calls made while opening the map fall before the baseline
			// count.
			Run("wait 1");
			int received = _server.ReceivedCalls().Length;

			LeaveLevel("ep1_level_2");
			Assert.Equal(4, Lives.Lives);
			Assert.Equal("4/5", MapLabel("Medal/Lives"));
			// Right after the loss the timer shows 09:5x, just under ten minutes.
			Assert.Matches("^09:5\\d$", MapLabel("Medal/Timer/Time"));
			Assert.Contains("UseConsumable", CallsSince(received));
			Assert.Equal(4, _server.GetProgress(SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId).LivesCount);

			Advance(TimeSpan.FromSeconds(300));
			Assert.Matches("^04:5\\d$", MapLabel("Medal/Timer/Time"));
			// After another 300 s the life is back, and the timer label goes inactive.
			Advance(TimeSpan.FromSeconds(300));
			Assert.Equal(5, Lives.Lives);
			Assert.Equal("5/5", MapLabel("Medal/Lives"));
			Assert.False(GameHost.FindActive("Medal").GetComponentInChildren<UITimeLabel>().Active);
		}

		[Fact]
		public void LivesComeBackForWholePeriodsOf600sOnly_NeverPastFive_AndALossAtFiveStartsTheTimeAnew()
		{
			SavePlayer(p =>
			{
				p.LivesCount = 1;
				p.LastLiveUpdateTime = DateTime.UtcNow;
			});
			OpenMap();

			// Starting from 1 life, 599 s adds none. At 1500 s there are two whole periods, giving
			// 3, with 300 s carried over. Another 300 s makes a third period, giving 4. Two hours
			// later it caps at 5.
			Advance(TimeSpan.FromSeconds(599));
			Assert.Equal(1, Lives.Lives);
			Advance(TimeSpan.FromSeconds(901));
			Assert.Equal(3, Lives.Lives);
			Advance(TimeSpan.FromSeconds(300));
			Assert.Equal(4, Lives.Lives);
			Advance(TimeSpan.FromHours(2));
			Assert.Equal(5, Lives.Lives);

			// Losing a life at five starts the time at the loss, so 599 s later there are still 4.
			Lives.OnLiveLost();
			Advance(TimeSpan.FromSeconds(599));
			Assert.Equal(4, Lives.Lives);
			Assert.Equal("4/5", MapLabel("Medal/Lives"));
		}

		[Fact]
		public void AnAmuletRefillsTheLastLife_InfiniteLivesFromTheirPurchaseAreNeverCounted()
		{
			SavePlayer(p =>
			{
				p.LivesCount = 1;
				p.ExtraAmulets = 1;
				p.LastLiveUpdateTime = DateTime.UtcNow;
			});
			OpenMap();
			Assert.Equal("1", MapLabel("Medal/Amulets/Label"));

			// At 1 life, losing it spends the amulet and refills to 5.
			Lives.OnLiveLost();
			Assert.Equal((5, 0), (Lives.Lives, Lives.ExtraAmulets));
			Assert.Equal("0", MapLabel("Medal/Amulets/Label"));

			// As the shop does once the purchase is in the progress.
			InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Add(IngameCurrencyPurchase.IAP_SuperHero_v356);
			// ReloadData(true) rereads the progress, so the purchase turns on infinite lives.
			Lives.ReloadData(true);
			Run("wait 1");
			int received = _server.ReceivedCalls().Length;
			LeaveLevel("ep1_level_2");
			Assert.True(Lives.HasInfinityLives);
			Assert.Equal(5, Lives.Lives);
			// Leaving a level with infinite lives sends no UseConsumable.
			Assert.DoesNotContain("UseConsumable", CallsSince(received));
		}

		[Fact]
		public void LeavingTheProgramMidFightCostsALifeAtTheNextStart_AFinishedFightDoesNot()
		{
			// Lives have been full for an hour: the lost life's time starts at the loss.
			SavePlayer(p => p.LastLiveUpdateTime = DateTime.UtcNow.AddHours(-1));
			OpenMap();
			Run("wait 1");
			EnterLevel("ep1_level_2");
			int received = _server.ReceivedCalls().Length;

			// The restart comes in the middle of the fight; one life is charged and sent at the
			// next start.
			Restart();
			Run("wait 1");
			Assert.Equal(4, Lives.Lives);
			Assert.Contains("UseConsumable", CallsSince(received));

			// A won level charges nothing at the restart, so lives stay at 4.
			WinLevel("ep1_level_2");
			Restart();
			Assert.Equal(4, Lives.Lives);
		}

		[Fact]
		public void StaminaIsFilledToTheBossLevelCountOnceADay_UsesSpendRegularThenExtraStamina()
		{
			// With two boss levels won, the daily refill is 2. One extra stamina is also saved.
			SavePlayer(p =>
			{
				p.Progress["ep1_level_10"] = new LevelProgressData("ep1_level_10", 100, true, true);
				p.Progress["ep2_level_10"] = new LevelProgressData("ep2_level_10", 100, true, true);
				p.LastStaminaUpdateTime = DateTime.UtcNow;
				p.ExtraStaminaAmount = 1;
			});
			OpenMap();
			var stamina = StaminaController.Instance;
			Assert.Equal(0, stamina.StaminaAmount);

			// wait 61 covers the once-a-minute poll. One minute before the new day stamina is
			// still 0; two minutes later, past it, it is 2.
			Advance(TimeUtility.TimeToNewDay - TimeSpan.FromMinutes(1), "wait 61");
			Assert.Equal(0, stamina.StaminaAmount);
			Advance(TimeSpan.FromMinutes(2), "wait 61");
			Assert.Equal(2, stamina.StaminaAmount);

			Run("wait 1");
			int received = _server.ReceivedCalls().Length;
			// Four uses against 2 regular and 1 extra stamina: three of them spend and are sent,
			// and the fourth finds nothing left.
			for (int i = 0; i < 4; i++)
			{
				stamina.ConsumeStamina();
			}
			Assert.Equal((0, 0), (stamina.StaminaAmount, stamina.ExtraStaminaAmount));
			Run("wait 1");
			Assert.Equal(new[] { "UseConsumable", "UseConsumable", "UseConsumable" }, CallsSince(received));

			// 20 hours later it is still 0; 4 more hours reach the next day and refill to 2.
			Advance(TimeSpan.FromHours(20), "wait 61");
			Assert.Equal(0, stamina.StaminaAmount);
			Advance(TimeSpan.FromHours(4), "wait 61");
			Assert.Equal(2, stamina.StaminaAmount);
		}

		[Fact]
		public void AnOldXmlSaveIsReadAtTheStartAndReplacedByTheNewOne()
		{
			SkipTutorialAndTodaysQuests();
			// The old save format: XML stored under the "GameProgress" key.
			EncryptedPlayerPrefs.SetObject("GameProgress",
				"<?xml version=\"1.0\" encoding=\"utf-16\"?>" +
				"<PlayerProgress xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
				"<Progress><LevelProgressData><LevelName>ep1_level_1</LevelName><Score>300</Score>" +
				"<FirstTimeRewardGiven>true</FirstTimeRewardGiven><MasteryRewardGiven>true</MasteryRewardGiven></LevelProgressData></Progress>" +
				"<GoldAmount>40</GoldAmount><SilverAmount>7</SilverAmount><PlayerId>old-player</PlayerId>" +
				"<LastLiveUpdateTime>" + DateTime.UtcNow.ToString("o") + "</LastLiveUpdateTime>" +
				"<OpenedSkills><string>heavenly_swords</string></OpenedSkills><LivesCount>3</LivesCount>" +
				"</PlayerProgress>");

			OpenMap();

			var progress = InGameData.Instance.Progress.PlayerProgress;
			Assert.Equal((40, 7, 3), (progress.GoldAmount, progress.SilverAmount, Lives.Lives));
			Assert.Equal(new[] { "heavenly_swords" }, progress.OpenedSkills);
			Assert.All(Selector("ep1_level_1").Stars, s => Assert.Equal("Star_Full", s.spriteName));
			Assert.Equal("40", MapLabel("Gold/Count"));
			// The old key is removed, and the progress is saved again where GameProgress reads it.
			Assert.False(EncryptedPlayerPrefs.HasKey("GameProgress"));
			var saved = new GameProgress();
			saved.LoadProgress();
			Assert.Equal(300, saved.PlayerProgress.Progress["ep1_level_1"].Score);
		}
	}
}
