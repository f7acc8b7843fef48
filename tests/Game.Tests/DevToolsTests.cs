/*
 * Tests the developer tools: the debug panel's buttons that open all levels, refill lives and
 * clear progress, the benchmark toggle that records a self-played level's frame count, the pause
 * screen's auto-play, and a diagnostics object whose leader board and example menus call the
 * Facebook SDK. Each test uses MenuTest's helpers to save a player and open the map or a level. It
 * then drives the game with typed commands such as "key Asterisk" and "click ...". Finally it
 * checks active objects, saved progress and PlayerPrefs.
 */
using System;
using System.Linq;
using Facebook.Unity;
using Facebook.Unity.Example;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class DevToolsTests : MenuTest
	{
		/// <summary>
		/// Loads a new GameProgress from storage, so the asserts check what was written and not
		/// only the state in memory.
		/// </summary>
		private static GameProgress Saved()
		{
			var saved = new GameProgress();
			saved.LoadProgress();
			return saved;
		}

		[Fact]
		public void J54_TheDebugPanelOpensAllLevelsAddsLivesAndResetsProgress()
		{
			SaveReturningPlayer(("ep1_level_1", 250));
			OpenMap();
			// Lowers the lives first, so that AddLivesButton's refill to 5 can be seen below.
			LiveController.Instance.SetLivesData(1, DateTime.UtcNow, 0, false);
			// The panel starts closed; the asterisk key opens it.
			Assert.Null(GameHost.FindActive("OpenAllButton"));

			// Half a second of frames passes before the map's selectors and the gate are read.
			Run("key Asterisk", "click OpenAllButton", "wait 0.5");
			Assert.True(Selector("ep1_level_6").IsAvaliable);
			Assert.True(Selector("ep1_gate").GetComponent<Gate>().IsOpened);
			// The unlock is saved: ep1_level_6, never played, now has a progress entry.
			Assert.True(Saved().PlayerProgress.Progress.ContainsKey("ep1_level_6"));

			Run("click AddLivesButton");
			Assert.Equal(5, LiveController.Instance.Lives);

			// Reset empties the saved progress, so even the level after the won one locks again.
			Run("click ResetProgressButton", "wait 0.5");
			Assert.False(Selector("ep1_level_2").IsAvaliable);
			Assert.Empty(Saved().PlayerProgress.Progress);
		}

		// Three quick taps toggle it as the key does; a production build has no panel.
		[Fact]
		public void TheDebugPanelTogglesOnThreeQuickTapsAndNeverOpensOnAProductionServer()
		{
			SaveReturningPlayer();
			OpenMap();
			Run("tap left", "tap left", "tap left");
			Assert.NotNull(GameHost.FindActive("OpenAllButton"));
			// Taps a second apart do not count as three quick taps, so the panel stays open.
			Run("wait 1", "tap left", "wait 1", "tap left", "wait 1", "tap left");
			Assert.NotNull(GameHost.FindActive("OpenAllButton"));
			Run("key Asterisk");
			Assert.Null(GameHost.FindActive("OpenAllButton"));

			// The server type is changed in the running profile; after that, neither the key nor
			// the three taps open the panel.
			BuildSettings.AppVersionProfile.Profile.ServerType = ServerController.ServerType.Production;
			Run("key Asterisk", "tap left", "tap left", "tap left");
			Assert.Null(GameHost.FindActive("OpenAllButton"));
		}

		[Fact]
		public void J55_AutoPlayFromThePauseScreenWinsTheLevelWithoutATap()
		{
			StartLevel("ep1_level_1");
			// When auto-play is on, the pause screen shows the Green_Btn sprite on its button.
			Run("click PauseButton", "wait 0.5", "click AutoPlayButton");
			Assert.Equal("Green_Btn", GameHost.FindActive("AutoPlayButton").GetComponent<UIButton>().normalSprite);
			Run("click ResumeButton");

			// Up to 6000 frames pass with no taps; a game over instead of a win fails the next
			// assert.
			FramesUntil(() => Global.IsLevelComplete || Global.IsGameOver, 6000);
			Assert.True(Global.IsLevelComplete);
		}

		[Fact]
		public void J55_TheBenchmarkTogglePlaysTheNextLevelByItselfAndShowsItsFrameCount()
		{
			SaveReturningPlayer();
			OpenMap();
			Run("key Asterisk", "click BenchmarkToggle");
			var toggle = GameHost.FindActive("BenchmarkToggle").GetComponent<UnityEngine.UI.Text>();
			// Before any benchmark run, the toggle shows a result of -1.
			Assert.Equal("R: -1(1)", toggle.text);

			// PlayButton is clicked twice: once on the level's start dialog and once on the screen
			// after it.
			Run("click ep1_level_1", "wait 0.5", "click PlayButton", "wait 0.5", "click PlayButton");
			// Waits for the tap-to-start prompt and the prewarmed scripts before the tap that
			// starts the fight.
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			FramesUntil(() => Global.IsLevelComplete || Global.IsGameOver, 6000);
			Assert.True(Global.IsLevelComplete);
			Run("wait 3", "click NextButton", "wait 1");
			Assert.Equal("Map", SceneManager.activeSceneName);

			// This is the frame count the benchmark stored under its PlayerPrefs key; it must
			// exceed 600.
			int frames = PlayerPrefs.GetInt(Benchmark.LastScoreResultKey);
			Assert.True(frames > 600);
			// Reopening the panel refreshes the toggle, whose text now begins with that stored
			// count.
			Run("key Asterisk");
			toggle = GameHost.FindActive("BenchmarkToggle").GetComponent<UnityEngine.UI.Text>();
			Assert.StartsWith("R: " + frames + "(", toggle.text);
		}

		[Fact]
		public void J55_LeaderBoardSignsInAndReadsTheNameOnItsFlag_TheFacebookExampleMenusCallTheSdk()
		{
			// The program runs for two seconds before the diagnostic components are added.
			GameHost.Start();
			Run("wait 2");
			var go = new GameObject("Diagnostics");
			var board = go.AddComponent<LeaderBoard>();
			var assembly = typeof(LeaderBoard).Assembly;
			// The example menus are looked up by name in LeaderBoard's assembly and added to the
			// same object.
			go.AddComponent(assembly.GetType("Facebook.Unity.Example.AppEvents"));
			go.AddComponent(assembly.GetType("Facebook.Unity.Example.AppLinks"));
			// One frame lets the leader board sign in.
			Frames(1);
			Assert.True(board.AuthResult);

			// Both flags ask the board for data; two frames later both are cleared and a name is
			// set.
			board.GetName = true;
			board.GetAvatar = true;
			// MenuBase.Press triggers the example menus' buttons by their labels; one app event is
			// logged, and the app link result is written to the log as JSON.
			MenuBase.Press("Log FB App Event");
			MenuBase.Press("Get App Link");
			Frames(2);
			Assert.False(string.IsNullOrEmpty(board.Name));
			Assert.False(board.GetName || board.GetAvatar);
			Assert.Equal(new[] { "fb_mobile_achievement_unlocked" }, FB.LoggedAppEvents);
			Assert.Contains(EngineLoop.Logs, l => l == "You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
			Assert.Contains(EngineLoop.Logs, l => l == "{\"url\":\"\"}");
		}
	}
}
