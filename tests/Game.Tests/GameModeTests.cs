/*
 * Starts one level of each special mode and follows it frame by frame with PlayUntil or
 * FramesUntil. It checks what each mode changes: the boss's forms and their timing, the defender
 * mode's counter and fixed weapon, the weapon mode's rising speed factor, the timed mode's clock
 * and penalties, and the thunderstorm's scene modes. A Log registered with
 * InteractiveObjectListener keeps object events with their frame numbers, so tests can compare
 * when one form died and the next one started. Per-frame callbacks collect sequences of counter
 * texts, time factors and scene modes, which are checked after the level ends.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using MasterGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using SceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode;

namespace Game.Tests
{
	// One level of each game mode (ep1_level_7..10, ep2_level_7), played as the host builds the combat scene.
	public class GameModeTests : MenuTest
	{
		// Records what the game reports of its interactive objects, in order: "started Boss_1",
		// "killed Projectile", ... with the frame it happened in.
		private class Log : IInteractiveObjectListener
		{
			/// <summary>
			/// Events are appended as the callbacks arrive; Frame is Time.frameCount at that
			/// moment.
			/// </summary>
			public readonly List<(string Event, string Name, int Frame)> Events = new List<(string, string, int)>();

			private void Add(string e, IInteractiveObject o)
			{
				var enemy = o as Enemy;
				// Enemies are named by their profile, and other objects by their class name.
				Events.Add((e, enemy != null ? enemy.Profile.name : o.GetType().Name, Time.frameCount));
			}

			public void OnInteractiveObjectKilled(IInteractiveObject o) { Add("killed", o); }
			public void OnInteractiveObjectDestroyed(IInteractiveObject o) { Add("destroyed", o); }
			/// <summary>
			/// Hurt events are not recorded.
			/// </summary>
			public void OnInteractiveObjectHurt(IInteractiveObject o) { }
			public void OnInteractiveObjectStarted(IInteractiveObject o) { Add("started", o); }
		}

		/// <summary>
		/// The log stays registered for the rest of the test.
		/// </summary>
		private static Log Listen()
		{
			var log = new Log();
			InteractiveObjectListener.AddInteractiveObjectListener(log);
			return log;
		}

		[Fact]
		public void J24_BossComesBackThroughItsForms_WaveAndThrowsOpenTheRounds_LastFormsDeathCompletes()
		{
			StartLevel("ep1_level_10");
			var log = Listen();
			var formsDeadWhenComplete = new HashSet<int>();
			// Each frame after the objectives are met, the number of boss form kills so far goes
			// into the set. A set holding only 6 means the objectives were met exactly at the
			// sixth kill.
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () =>
			{
				if (Global.IsLevelObjectivesComplete && log.Events.Count > 0)
				{
					formsDeadWhenComplete.Add(log.Events.Count(e => e.Event == "killed" && e.Name.StartsWith("Boss_")));
				}
			});

			Assert.True(Global.IsLevelComplete);
			var started = log.Events.Where(e => e.Event == "started").Select(e => e.Name).ToList();
			// The boss body starts first, then the forms, with a wave of two Ninjas and later two
			// Projectiles in between.
			Assert.Equal(new[] { "BossPrefab", "Boss_1", "Boss_2", "Boss_1", "Ninja", "Ninja", "Boss_2", "Boss_1", "Projectile", "Projectile", "Boss_2" }, started);
			// A form killed inside a round is replaced at once; the round's last form is replaced once
			// its body is gone, after the boss profile's DeathDuration.
			int FrameOf(string e, string name, int nth) => log.Events.Where(x => x.Event == e && x.Name == name).ElementAt(nth).Frame;
			Assert.Equal(FrameOf("killed", "Boss_1", 0), FrameOf("started", "Boss_2", 0));
			Assert.Equal(FrameOf("destroyed", "Boss_2", 0), FrameOf("started", "Boss_1", 1));
			Assert.True(FrameOf("started", "Boss_1", 1) - FrameOf("killed", "Boss_2", 0) >= 55);
			// Only the sixth form's death meets the level's objectives.
			Assert.Equal(new[] { 6 }, formsDeadWhenComplete);
		}

		[Fact]
		public void J25_DefenderHeroKeepsHisWeaponAndOnlyStruckProjectilesCount()
		{
			StartLevel("ep1_level_8");
			var log = Listen();
			var sword = Hero.CurrentWeapon;
			Assert.IsType<DefenderMode>(GameModeController.Instance.CurrentGameMode);
			Assert.Equal("ModeSword", sword.Profile.name);
			// The counter starts at 6, the number of projectiles to strike.
			Assert.Equal("6", CombatSceneGuiMap.Instance.EnemyCounter.text);

			var counts = new List<string>();
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () =>
			{
				// No enemies appear in this mode; only projectiles do.
				Assert.Empty(Enemies);
				// The text is recorded only when it changes, so the list reads as a countdown
				// without repeats.
				if (counts.LastOrDefault() != CombatSceneGuiMap.Instance.EnemyCounter.text)
				{
					counts.Add(CombatSceneGuiMap.Instance.EnemyCounter.text);
				}
				if (Global.Shooters.Any())
				{
					// While shooters are present, the hero must keep the very same weapon object.
					Assert.Same(sword, Hero.CurrentWeapon);
				}
			});

			Assert.True(Global.IsLevelComplete);
			// Six projectiles are killed, one for each step of the counter.
			Assert.Equal(6, log.Events.Count(e => e.Event == "killed" && e.Name == "Projectile"));
			Assert.Equal(new[] { "6", "5", "4", "3", "2", "1", "0" }, counts);
		}

		// From the map (past the gate and ep2_level_6): the weapon level's start dialog, the preloader,
		// then the fight.
		[Fact]
		public void J26_WeaponLevelFromTheMap_TheWeaponDoesNotBreakAndEnemiesSpeedUp()
		{
			// A won ep1_level_6 opens the way to ep1_level_7.
			SaveReturningPlayer(("ep1_level_6", 100));
			OpenMap();
			Run("click ep1_level_7", "wait 0.5", "click PlayButton", "wait 0.5", "click PlayButton");
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			FramesUntil(() => Global.IsBattleStarted, 600);

			Assert.Equal("ep1_level_7", Global.CurrentLevel.name);
			var mode = Assert.IsType<WeaponMode>(GameModeController.Instance.CurrentGameMode);
			var sword = Hero.CurrentWeapon;
			Assert.Equal("ModeSword", sword.Profile.name);
			var factors = new List<float>();
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () =>
			{
				if (Enemies.Any())
				{
					Assert.Same(sword, Hero.CurrentWeapon);
					// The weapon mode's time factor is sampled on each frame that has enemies.
					factors.Add(mode.WeaponModeTimeFactor);
				}
			});

			Assert.True(Global.IsLevelComplete);
			Assert.Equal(SceneMode.WeaponMode, MaterialController.Instance.CurrentSceneMode);
			// The fight lasted longer than the sword's UsingTime, yet its timer never expired.
			Assert.True(EnemySpawner.Instance.CurrentTime > sword.Profile.UsingTime);
			Assert.False(sword.IsTimerExpired);
			// The factor starts between 1 and 1.2 and ends between 1.4 and 2. It never falls,
			// because sorting the samples leaves their order unchanged.
			Assert.InRange(factors.First(), 1f, 1.2f);
			Assert.InRange(factors.Last(), 1.4f, 2f);
			Assert.Equal(factors.OrderBy(f => f), factors);

			Run("wait 3", "click NextButton", "wait 1");
			Assert.Equal("Map", SceneManager.activeSceneName);
			int score;
			// Back on the map, the level has saved progress.
			Assert.True(InGameData.Instance.Progress.GetProgress("ep1_level_7", out score));
		}

		[Fact]
		public void J27_TimedLevelCountsDownWhileThePlayerFights_AndStopsAtTheWin()
		{
			StartLevel("ep1_level_9");
			Frames(2);
			Assert.True(TimeModeWidget.Instance.gameObject.activeSelf);
			// This mode shows no health bar.
			Assert.Null(GameHost.FindActive("HealthBar"));
			float limit = TimedMode.Instance.Profile.TimeLimit;
			Assert.Equal(limit, TimeModeWidget.FullTime);
			// The label shows the time left cut to whole seconds; 42.7 shows as "42".
			Assert.Equal(((int)TimeModeWidget.TimeLeft).ToString(), GameHost.FindActive("TimeLeft").GetComponent<UILabel>().text);

			PlayUntil(() => Global.IsLevelComplete);

			Assert.True(Global.IsLevelComplete);
			float left = TimeModeWidget.TimeLeft;
			// The win left at least one second and used at least one.
			Assert.InRange(left, 1f, limit - 1f);
			Run("wait 1");
			// After the win the clock stays frozen.
			Assert.Equal(left, TimeModeWidget.TimeLeft);
		}

		// With no taps: each hit costs the profile's HurtFine a damage point and the health is given
		// back; once the time is out the hero stands idle and ignores taps, and the next hit is fatal.
		[Fact]
		public void TimedMode_HitsCostTime_AtItsEndTheHeroStopsAndTheNextHitKills()
		{
			StartLevel("ep1_level_9");
			var mode = TimedMode.Instance;
			var hits = new List<(float Before, float After)>();
			float before = 0f;
			// The handler pairs the time read in the last poll with the time just after the hit.
			Hero.HurtEvent += () => hits.Add((before, TimeModeWidget.TimeLeft));
			// before is refreshed on every poll, so each hurt event sees the time from at most one
			// frame earlier.
			FramesUntil(() =>
			{
				before = TimeModeWidget.TimeLeft;
				return mode.IsTimerExpired;
			}, 1200);

			Assert.True(hits.Count >= 2);
			foreach (var hit in hits)
			{
				// Each hit costs between HurtFine and HurtFine + 0.1 s; the margin covers the time
				// since the last poll.
				Assert.InRange(hit.Before - hit.After, mode.Profile.HurtFine, mode.Profile.HurtFine + 0.1f);
			}
			Assert.Equal(Hero.MaxHealth, Hero.Health);
			Assert.Equal(0f, TimeModeWidget.TimeLeft);
			Assert.Equal(Unit.UnitState.Idle, Hero.CurrentState);

			int enemies = Enemies.Count();
			// An enemy is within reach on one side, yet the taps below kill nothing.
			Assert.NotNull(InReach(UnitBase.Side.Left) ?? InReach(UnitBase.Side.Right));
			Run("tap left", "tap right");
			Assert.Equal(enemies, Enemies.Count());
			Assert.Equal(Unit.UnitState.Idle, Hero.CurrentState);

			// The next hit ends the game.
			FramesUntil(() => Global.IsGameOver, 600);
			Assert.True(Hero.IsDead);
		}

		[Fact]
		public void J28_ThunderstormFlashesSwitchTheSceneBetweenDarkAndLight()
		{
			StartLevel("ep2_level_7");
			var modes = new List<SceneMode>();
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () =>
			{
				var current = MaterialController.Instance.CurrentSceneMode;
				// A mode is recorded only when it differs from the last one.
				if (modes.Count == 0 || modes.Last() != current)
				{
					modes.Add(current);
				}
			});

			Assert.True(Global.IsLevelComplete);
			// There are at least six switches between the two modes.
			Assert.True(modes.Count >= 6);
			// No modes other than the two thunderstorm ones appear.
			Assert.Equal(new[] { SceneMode.ThunderstormDark, SceneMode.ThunderstormLight }, modes.Distinct().OrderBy(m => m));
		}
	}
}
