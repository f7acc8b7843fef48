/*
 * Drives the arena through the host's scenes and clicks, against a server started for each test
 * instance and stopped in Dispose. SetClock fixes time by shifting the device clock's offset and
 * giving the server the same offset, so both agree on the UTC day. OnArenaDay steps that clock one
 * day at a time until the wanted arena is up. SaveArenaPlayer writes the save before
 * GameHost.Start loads it. Fight and DieAndSeeResults then take a run from the dialog to its
 * results, and Row, Saved and ConditionSprites read back what the screens and the save show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FatalFight.Arena;
using FatalFight.Shop;
using GameServer;
using Host;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UniversalLib;
using Xunit;
using ZentaRia.Utility;

namespace Game.Tests
{
	// The arena: its event collection by the UTC day, the arena dialog, and survival runs, as the host
	// builds the scenes, with the server's stand-in running.
	public class ArenaTests : MenuTest
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own server.
		/// </summary>
		private readonly Server _server = Server.Start();

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		private static EventCollectionProfile.Event DailyEvent
		{
			get { return EventCollectionProfile.Profile.Events[0]; }
		}

		// Sets both clocks the game trusts (the device's and the server's) to this UTC time.
		private void SetClock(DateTime utc)
		{
			// The offset is taken once from the current time, and the server adds it to its own
			// current time, so both clocks keep running from the set point. For example, a target
			// one day ahead gives an offset of one day on every later reading.
			var offset = UnbiasedTime.Offset = utc - DateTime.UtcNow;
			_server.UtcClock = () => DateTime.UtcNow + offset;
		}

		// Moves the clocks on by whole days until the daily event's arena of the day is this one.
		private EventCollectionProfile.Arena OnArenaDay(int index)
		{
			// Each pass adds one day to the trusted current time, which already holds the last
			// offset, so the steps add up.
			while (DailyEvent.ActiveArena != DailyEvent.Arenas[index])
			{
				SetClock(TimeUtility.UtcNow.AddDays(1));
			}
			return DailyEvent.Arenas[index];
		}

		// A returning player who has won episode 1's boss level (it opens the arena and gives a
		// day's stamina), with what the change sets.
		private static void SaveArenaPlayer(Action<PlayerProgress> change = null)
		{
			// The returning player's save is written first, then loaded into a new GameProgress,
			// changed and saved again, so the change lands on top of it; with no change the same
			// data is simply written back.
			SaveReturningPlayer(("ep1_level_10", 300));
			var progress = new GameProgress();
			progress.LoadProgress();
			if (change != null)
			{
				change(progress.PlayerProgress);
			}
			progress.SaveProgress();
		}

		// From the arena dialog: Fight, the boosters' Play, the preloader's tap, until the fight starts.
		private void Fight()
		{
			Run("click FightButton", "wait 0.5", "click PlayButton");
			// This wait's result is not checked: if it runs out, the tap still comes and only the
			// battle-start check fails.
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			Assert.True(FramesUntil(() => Global.IsBattleStarted, 600));
		}

		// The hero stands still until he dies; then the results dialog has shown all its rows.
		private static List<ArenaRewardsStatsItem> DieAndSeeResults()
		{
			Assert.True(FramesUntil(() => GameHost.FindActive("DoneButton") != null, 6000));
			Frames(300);
			// Only rows active in the hierarchy are kept, so hidden row objects are not counted.
			return Object.FindObjectsOfType<ArenaRewardsStatsItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
		}

		private static ArenaRewardsStatsItem Row(List<ArenaRewardsStatsItem> rows, string nameKey)
		{
			// Rows are matched by their localized label text; Single throws when no row or more
			// than one row matches.
			return rows.Single(r => r.NameLabel.text == Localization.Get(nameKey));
		}

		private static int Saved(ArenaStats stat)
		{
			var saved = new GameProgress();
			saved.LoadProgress();
			// The value is read from the saved data, not from memory. A stat with no entry gives
			// the default pair, so it reads 0.
			return saved.PlayerProgress.ArenaStatistics.Find(kv => kv.Key == stat).Value;
		}

		private static string[] ConditionSprites()
		{
			// Sprite names of the active condition icons, in the order the objects are found.
			return Object.FindObjectsOfType<ArenaCondition>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.IconSprite.spriteName).ToArray();
		}

		[Fact]
		public void J29_TheStartScreensArenaShowsTheArenaOfTheUtcDayAndItsRules_FightSpendsStaminaThroughTheBoosters_WithNoneLeftTheMapsArenaOpensTheStaminaShop()
		{
			SaveArenaPlayer();
			GameHost.Start();
			Run("wait 2");
			var arena = OnArenaDay(1);
			Run("click ArenaButton", "wait 1");
			Assert.Same(arena, SurvivalController.Arena);
			Assert.Equal(new[] { "+X-Enemies-speed", "+X-Stummina" }, ConditionSprites());
			// The saved boss win gives one stamina, and Play spends it before the fight starts.
			Assert.Equal(1, StaminaController.Instance.StaminaAmount);

			Run("click FightButton", "wait 0.5");
			Assert.NotNull(UIBoosterSelectionDialog.Instance);
			Run("click PlayButton");
			Assert.True(FramesUntil(() => Global.Instance != null && Global.IsScriptsPrewarmed, 600));
			Assert.True(Global.IsSurvival);
			Assert.Equal(0, StaminaController.Instance.StaminaAmount);

			Run("tap left", "wait 1", "click PauseButton", "wait 0.5", "click MenuButton", "click YesButton", "wait 3");
			Assert.Equal("Map", SceneManager.activeSceneName);
			Run("click ArenaButton", "wait 1", "click FightButton", "wait 0.5");
			// With no stamina left, Fight opens the shop on its stamina items and skips the
			// booster dialog.
			Assert.Equal(ItemType.Stamina, Object.FindObjectOfType<MainShopDialog>().StartType);
			Assert.Null(UIBoosterSelectionDialog.Instance);
		}

		[Fact]
		public void J30_ARunsStagesGetFasterCycleByCycleWithTheArenasRules_ItEndsAtDeath_ResultsShowTheRunsStats_BestsAreSavedAndTheScoreSent()
		{
			SaveArenaPlayer();
			GameHost.Start();
			Run("wait 2");
			OnArenaDay(0);
			Run("click ArenaButton", "wait 1");
			Fight();
			Assert.Equal(5, Hero.MaxHealth);
			// Under arena 0's rules, a reward of 3 silver becomes 6 and 3 gold stays 3.
			Assert.Equal((6, 3), (EventController.ProcessTotalSilver(3), EventController.ProcessTotalGold(3)));
			var background = CombatCamera.Instance.BackgroundSwitchController.CurrentBackground;

			var speeds = new List<(float Speed, bool HintsHidden)>();
			PlayUntil(() => SurvivalController.Instance.TotalStagesPlayed == 2, 6000, () =>
			{
				var stage = (TimeWarpContoller.Instance.EnemySpeedFactor, Global.HideHitHints);
				if (speeds.Count == 0 || !speeds.Last().Equals(stage))
				{
					speeds.Add(stage);
				}
			});
			// The state once the second stage is done is added after the loop, giving 1, then
			// 1.25, then 1.5 with hints hidden.
			speeds.Add((TimeWarpContoller.Instance.EnemySpeedFactor, Global.HideHitHints));
			Assert.Equal(new[] { (1f, false), (1.25f, false), (1.5f, true) }, speeds);
			// Every stage asks for the Dojo, which is already shown.
			Assert.Same(background, CombatCamera.Instance.BackgroundSwitchController.CurrentBackground);
			// The score is taken before the hero dies, and the results must show this same number,
			// so the score does not change between here and death.
			int score = Score;

			var rows = DieAndSeeResults();
			Assert.True(Global.IsGameOver);
			Assert.Equal(9, rows.Count);
			Assert.Equal(6, Row(rows, "arena_stats_kills").ValueLabel.TargetNumber);
			Assert.Equal(score, Object.FindObjectOfType<ArenaResultsDialog>().ScoreLabel.TargetNumber);
			Assert.Equal(6, Saved(ArenaStats.Kills));
			Assert.True(Saved(ArenaStats.Time) > 10);
			// The last score call of the run must carry the run's score as its first argument.
			var sent = _server.ReceivedCalls().Last(c => c.FunctionName == "SetLeaderboardScore");
			Assert.Equal((long)score, Convert.ToInt64(sent.Args[0]));
			Assert.Equal(0, Convert.ToInt32(sent.Args[2]));

			Run("click DoneButton", "wait 0.5", "click NextButton", "wait 3");
			Assert.Equal("Map", SceneManager.activeSceneName);
			Assert.NotNull(Object.FindObjectOfType<ArenaStartDialog>());
		}

		[Fact]
		public void TheEventsArenasTakeTurnsDayByDayFromItsFirstUtcDay_OutsideItsDatesItHasNone()
		{
			GameHost.Start();
			Run("wait 2");
			var arenas = DailyEvent.Arenas;
			// Each clock setting falls half an hour from a UTC midnight, so the turns are shown to
			// change at the day boundary: late on the second day is still arena 1, and just after
			// the next midnight it is arena 0 again.
			SetClock(new DateTime(2015, 1, 1, 0, 30, 0));
			Assert.Same(arenas[0], DailyEvent.ActiveArena);
			SetClock(new DateTime(2015, 1, 2, 23, 30, 0));
			Assert.Same(arenas[1], DailyEvent.ActiveArena);
			SetClock(new DateTime(2015, 1, 3, 0, 30, 0));
			Assert.Same(arenas[0], DailyEvent.ActiveArena);

			// Half an hour before the first day the event is inactive and has no arena; far past
			// its dates it also has none.
			SetClock(new DateTime(2014, 12, 31, 23, 30, 0));
			Assert.False(DailyEvent.IsActive);
			Assert.Null(DailyEvent.ActiveArena);
			SetClock(new DateTime(2100, 1, 1, 0, 30, 0));
			Assert.Null(DailyEvent.ActiveArena);
		}

		[Fact]
		public void ARuleAtItsDailyCapIsOffUntilTheNextUtcDay_ARunThatUsedItCountsOnce()
		{
			SaveArenaPlayer();
			GameHost.Start();
			Run("wait 2");
			var arena = OnArenaDay(0);
			// Single throws unless this arena has exactly one health rule.
			var health = arena.AllMmodifiers.Single(m => m.Type == EventCollectionProfile.ModifierType.HealthAdd);
			// One use is already counted today; the run adds the second.
			health.UsagesToday = 1;
			Run("click ArenaButton", "wait 1");
			Assert.Equal(new[] { "+X-to-Health", "+X-Silver" }, ConditionSprites());
			Fight();
			Assert.Equal(5, Hero.MaxHealth);

			DieAndSeeResults();
			// The run counted the rule once, taking the count from 1 to 2.
			Assert.Equal(2, health.UsagesToday);
			Run("click DoneButton", "wait 0.5", "click NextButton", "wait 3");
			// After the run the health rule is off, and only silver shows.
			Assert.Equal(new[] { "+X-Silver" }, ConditionSprites());

			SetClock(TimeUtility.UtcNow.AddDays(2));
			Assert.Equal(0, health.UsagesToday);
			Assert.Contains(health, arena.ActiveModifiers);
		}

		[Fact]
		public void EachStatKeepsItsBestOfTheSavedAndTheRun_OnlyABetterOneIsMarked_TheArenasLeaderboardShowsTheBests()
		{
			// The saved bests are 40 kills and a time of 2, set so the run loses on kills and wins
			// on time.
			SaveArenaPlayer(p => p.ArenaStatistics = new List<KeyValuePair<ArenaStats, int>>
			{
				new KeyValuePair<ArenaStats, int>(ArenaStats.Kills, 40),
				new KeyValuePair<ArenaStats, int>(ArenaStats.Time, 2),
			});
			GameHost.Start();
			// No day is chosen here, so the fight uses whichever arena is up on the real UTC day.
			Run("wait 2", "click ArenaButton", "wait 1");
			Fight();

			var rows = DieAndSeeResults();
			int time = Row(rows, "arena_stats_time").ValueLabel.TargetNumber;
			Assert.True(time > 2);
			Assert.False(Row(rows, "arena_stats_kills").UpSprite.enabled);
			Assert.True(Row(rows, "arena_stats_time").UpSprite.enabled);
			Assert.False(Row(rows, "arena_stats_combos_used").UpSprite.enabled);
			// The save keeps the better value of each stat: 40 kills from before, and the run's
			// time.
			Assert.Equal((40, time), (Saved(ArenaStats.Kills), Saved(ArenaStats.Time)));

			Run("click DoneButton", "wait 0.5", "click NextButton", "wait 3", "click LeaderboardButton", "wait 4");
			rows = Object.FindObjectsOfType<ArenaRewardsStatsItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
			// The leaderboard shows the saved best of 40 kills, not this run's kills.
			Assert.Equal(40, Row(rows, "arena_stats_kills").ValueLabel.TargetNumber);
			Run("click DoneButton");
			Assert.Null(Object.FindObjectOfType<ArenaResultsDialog>());
		}
	}
}
