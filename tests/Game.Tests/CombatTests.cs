/*
 * Plays first-episode levels through CombatTest's helpers and checks fights end to end. The checks
 * cover completion and saving, tap targeting and misses, enemy behaviours, health and game over,
 * scoring and stars, pause and the life cost of leaving, and the HUD. They also cover a
 * resurrection booster, the rule for completing a level, and shooters taken from a pool. Each test
 * boots its own level and plays it frame by frame, with bounded waits before each assertion.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class CombatTests : CombatTest
	{
		[Fact]
		public void J07_LevelPlaysFromBothSidesToItsEnd_SavesItsScoreAndShowsTheCompleteDialog_ThenTheMap()
		{
			StartLevel("ep1_level_1");
			var sides = new HashSet<UnitBase.Side>();
			// Each frame records which sides of the hero the living enemies stand on; both sides
			// must turn up over the level.
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () => sides.UnionWith(Enemies.Select(e => Hero.GetOrientationTo(e))));

			Assert.True(Global.IsLevelComplete);
			Assert.Equal(new[] { UnitBase.Side.Left, UnitBase.Side.Right }, sides.OrderBy(s => s));
			// ep1_level_1 spawns eight enemies in all, matching the counter of 8 the HUD test
			// sees.
			Assert.Equal(8, EnemySpawner.Instance.SpawnedEnemiesCount);
			int saved;
			Assert.True(InGameData.Instance.Progress.GetProgress("ep1_level_1", out saved));
			Assert.Equal(Global.CurrentScore, saved);
			Assert.True(saved > 0);
			// Stars come from LevelInfo.GetStarsCount applied to the saved score.
			Assert.Equal(Resources.Load<LevelInfo>("DesignData/LevelInfos/ep1_level_1").GetStarsCount(saved), Global.CurrentStarsCount);
			Assert.NotNull(GameHost.FindActive("LevelCompleteDialog(Clone)"));

			Run("wait 3", "click NextButton", "wait 1");
			Assert.Equal("Map", SceneManager.activeSceneName);
			Assert.Null(Global.Instance);
		}

		[Fact]
		public void J08_TapHitsTheNearestEnemyOnItsSide_TapWithNoneInReachIsAMiss()
		{
			StartLevel("ep1_level_2");
			FramesUntil(() => Enemies.Count() == 2 && InReach(UnitBase.Side.Right) != null, 600);
			// Distances are taken before the tap, so the nearer enemy is known before it dies.
			var byDistance = Enemies.OrderBy(e => Mathf.Abs(e.Pos.x - Hero.Pos.x)).ToList();

			Run("tap right");
			Assert.True(byDistance[0].IsDead);
			Assert.False(byDistance[1].IsDead);
			Assert.True(Score > 0);
			Assert.False(Hero.IsMissed);

			Frames(40);
			int score = Score;
			// Forty frames on, nothing is in reach on the left, so the left tap is a miss that
			// scores nothing and spares the other enemy.
			Assert.Null(InReach(UnitBase.Side.Left));
			Run("tap left");
			Assert.True(Hero.IsMissed);
			Assert.Equal(score, Score);
			Assert.False(byDistance[1].IsDead);
		}

		[Fact]
		public void J09_EnemiesWalkAttackBlockAndFlipAsTheirProfilesSay_AndAShooterThrows()
		{
			StartLevel("ep1_level_2");
			FramesUntil(() => Enemies.Any(), 120);
			// Single requires the first spawn to be one lone enemy.
			var first = Enemies.Single();
			float distance = Mathf.Abs(first.Pos.x - Hero.Pos.x);
			Frames(30);
			Assert.Equal(Unit.UnitState.WalkToCharacter, first.CurrentState);
			Assert.True(Mathf.Abs(first.Pos.x - Hero.Pos.x) < distance);

			var seen = new Dictionary<string, List<Unit.UnitState>>();
			var flipperSides = new List<UnitBase.Side>();
			Projectile thrown = null;
			float thrownDistance = 0f;
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () =>
			{
				foreach (var enemy in Enemies)
				{
					List<Unit.UnitState> states;
					if (!seen.TryGetValue(enemy.Profile.name, out states))
					{
						seen[enemy.Profile.name] = states = new List<Unit.UnitState>();
					}
					states.Add(enemy.CurrentState);
					// A flipper's side is added only when it differs from the last one recorded,
					// so the list counts side changes.
					if (enemy.Profile.name == "Flipper" && (flipperSides.Count == 0 || flipperSides.Last() != Hero.GetOrientationTo(enemy)))
					{
						flipperSides.Add(Hero.GetOrientationTo(enemy));
					}
				}
				var projectile = Global.AllInteractiveObjects.OfType<Projectile>().FirstOrDefault(p => p.Team == Unit.Team.Enemy && !p.IsDead);
				// The first enemy projectile's distance is taken once; on a later frame, the same
				// projectile must be nearer.
				if (thrown == null && projectile != null)
				{
					thrown = projectile;
					thrownDistance = Mathf.Abs(projectile.Pos.x - Hero.Pos.x);
				}
				else if (thrown != null && thrown == projectile && thrownDistance > 0f)
				{
					Assert.True(Mathf.Abs(projectile.Pos.x - Hero.Pos.x) < thrownDistance);
					// The value −1 marks the approach check as done, which the assertion after the
					// level requires.
					thrownDistance = -1f;
				}
			});

			Assert.Contains(Unit.UnitState.Block, seen["Blocker"]);
			Assert.Contains(Unit.UnitState.Flip, seen["Flipper"]);
			Assert.DoesNotContain(Unit.UnitState.Flip, seen["Ninja"]);
			Assert.DoesNotContain(Unit.UnitState.Block, seen["Ninja"]);
			Assert.True(flipperSides.Count >= 2);
			Assert.NotNull(thrown);
			Assert.Equal(-1f, thrownDistance);
			Assert.True(Global.IsLevelComplete);
		}

		[Fact]
		public void J10_EnemyHitsTakeTheHerosHealth_AtZeroTheGameIsOver_OfferThenFailDialog()
		{
			StartLevel("ep1_level_1");
			Assert.Equal(3, Hero.Health);
			FramesUntil(() => Hero.Health < 3, 600);
			// One enemy hit takes one of the hero's three health.
			Assert.Equal(2, Hero.Health);
			Assert.Contains(Enemies, e => e.CurrentState == Unit.UnitState.PostAction || e.CurrentState == Unit.UnitState.Attack);

			FramesUntil(() => Hero.IsDead, 1200);
			Assert.Equal(0, Hero.Health);
			// At zero health the hero is dead, but game over follows only later, with the offer
			// and lose dialogs.
			Assert.False(Global.IsGameOver);
			FramesUntil(() => Global.IsGameOver, 600);
			Assert.NotNull(GameHost.FindActive("SpecialOffersDialog(Clone)"));
			Assert.NotNull(GameHost.FindActive("LoseDialogContainer(Clone)"));
			// Losing takes one of the five lives.
			Assert.Equal(4, LiveController.Instance.Lives);

			Run("click RetryButton", "wait 1");
			Assert.False(Global.IsGameOver);
			Assert.Equal(3, Hero.Health);
		}

		[Fact]
		public void J13_ScoreIsBaseTimesMultiplier_HitsWithoutAMissRaiseIt_StarsFollowTheThresholds()
		{
			StartLevel("ep1_level_1");
			var profile = Hero.CurrentScoring.Profile;
			int score = 0, multiplier = 1, maxMultiplier = 1;
			PlayUntil(() => Global.IsLevelComplete, eachFrame: () =>
			{
				if (Score != score)
				{
					int gained = Score - score;
					// The multiplier is the one read on the frame before the points arrive; for
					// example, a normal value of 10 at x2 must add 20.
					Assert.True(gained == profile.NormalUnarmedScoreCount * multiplier || gained == profile.FlawlessUnarmedScoreCount * multiplier,
						gained + " at x" + multiplier);
					score = Score;
				}
				multiplier = Multiplier;
				maxMultiplier = Mathf.Max(maxMultiplier, multiplier);
			});
			Assert.True(maxMultiplier > 1);

			var level = Global.CurrentLevel;
			// The level's flawless bonus is added to the total only if the hero was never hurt.
			Assert.Equal(score + (Hero.HasBeenHurted ? 0 : level.FlawlessCompleteScore), Global.CurrentScore);
			// Stars: 3 from the gold threshold, 2 from silver, 1 from bronze, else 0.
			int stars = Global.CurrentScore >= level.GoldStarScore ? 3 : Global.CurrentScore >= level.SilverStarScore ? 2 : Global.CurrentScore >= level.BronzeStarScore ? 1 : 0;
			Assert.Equal(stars, Global.CurrentStarsCount);
		}

		[Fact]
		public void J21_PauseStopsTheFightAndResumesIt_RestartingOrLeavingCostsALifeAsTheLeaveDialogSays()
		{
			StartLevel("ep1_level_1");
			Frames(30);
			var enemy = Enemies.Single();
			Run("click PauseButton", "wait 0.5");
			Assert.True(Global.GamePause);
			Assert.NotNull(GameHost.FindActive("PauseScreen(Clone)"));
			float x = enemy.Pos.x, spawnTime = EnemySpawner.Instance.CurrentTime;
			Run("wait 2");
			// During two seconds of pause, neither the enemy nor the spawner clock moves.
			Assert.Equal(x, enemy.Pos.x);
			Assert.Equal(spawnTime, EnemySpawner.Instance.CurrentTime);

			Run("click ResumeButton", "wait 0.5");
			Assert.False(Global.GamePause);
			Assert.Null(GameHost.FindActive("PauseScreen(Clone)"));
			Run("wait 0.5");
			Assert.NotEqual(x, enemy.Pos.x);

			Run("click PauseButton", "wait 0.5", "click RestartButton");
			var dialog = GameHost.FindActive("LeaveDialogContainer(Clone)").GetComponent<LeaveDialogController>();
			Assert.Equal("Restarting costs a life.", dialog.Message.text);
			Assert.Equal("5/5", dialog.LiveCounter.text);
			Run("click YesButton", "wait 2");
			// Confirming the restart spends a life, 5 to 4, and the new attempt's spawner clock
			// starts near zero.
			Assert.Equal(4, LiveController.Instance.Lives);
			Run("click PlayButton", "wait 0.5");
			Assert.False(Global.GamePause);
			Assert.True(EnemySpawner.Instance.CurrentTime < 1f);

			Run("click PauseButton", "wait 0.5", "click MenuButton");
			dialog = GameHost.FindActive("LeaveDialogContainer(Clone)").GetComponent<LeaveDialogController>();
			Assert.Equal("You will lose a life.", dialog.Message.text);
			Assert.Equal("4/5", dialog.LiveCounter.text);
			Run("click YesButton", "wait 2");
			Assert.Equal("Map", SceneManager.activeSceneName);
			// Leaving to the map spends another life, 4 to 3.
			Assert.Equal(3, LiveController.Instance.Lives);
		}

		// A restart from the pause screen during the victory pose cancels the win: the new attempt
		// plays on and is won on its own.
		[Fact]
		public void J21_RestartDuringTheVictoryPoseStartsAFreshAttempt()
		{
			StartLevel("ep1_level_1");
			// IsCompleteLevelCalled is true during the victory pose, before IsLevelComplete.
			PlayUntil(() => Global.IsCompleteLevelCalled);
			Run("click PauseButton", "wait 0.5", "click RestartButton", "click YesButton", "wait 2", "click PlayButton", "wait 5");

			Assert.False(Global.IsLevelComplete);
			Assert.False(Global.IsCompleteLevelCalled);
			// The restarted attempt has reset both completion flags and spawns enemies again.
			Assert.NotEmpty(Enemies);

			PlayUntil(() => Global.IsLevelComplete);
			Assert.True(Global.IsLevelComplete);
		}

		[Fact]
		public void J22_HudShowsHealthScoreAndHitZonesAsTheyChange()
		{
			StartLevel("ep1_level_1");
			var gui = CombatSceneGuiMap.Instance;
			Frames(2);
			Assert.Equal(3, gui.HealthGrid.GetChildList().Count);
			// The counter starts at the level's eight enemies.
			Assert.Equal("8", gui.EnemyCounter.text);
			Assert.True(gui.LeftHitZone.gameObject.activeSelf && gui.RightHitZone.gameObject.activeSelf);
			Assert.Equal(1f, gui.LeftHitZoneCanvasGroup.alpha);
			Assert.True(gui.LeftHitZone.sizeDelta.x > 0f && gui.RightHitZone.sizeDelta.x > 0f);
			Assert.False(gui.LeftRangeHighlight.gameObject.activeSelf);

			var hint = Enemies.Single().HitHint;
			Assert.Equal("1", hint.GetComponentInChildren<UnityEngine.UI.Text>().text);
			FramesUntil(() => InReach(UnitBase.Side.Left) != null, 600);
			// One extra frame lets the left range highlight show once an enemy is in reach there.
			Frames(1);
			Assert.True(gui.LeftRangeHighlight.gameObject.activeSelf);
			Assert.False(gui.RightRangeHighlight.gameObject.activeSelf);
			Run("tap left", "wait 0.1");
			Assert.Equal(Score.ToString(), gui.ScoreController.ScoreLabels[0].text);
			Assert.Equal("7", gui.EnemyCounter.text);

			FramesUntil(() => Hero.Health < 3, 900);
			Frames(2);
			Assert.Equal(2, gui.HealthGrid.GetChildList().Count);
			// After the hurt, the grid holds two health icons and the flawless label reads x1.
			Assert.Equal("x1", gui.FlawlessController.GetComponentInChildren<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void AMissLocksInputBriefly()
		{
			StartLevel("ep1_level_1");
			// Waits until the enemy is within 2.2 units; the left tap at that point is a miss.
			FramesUntil(() => Enemies.Any(e => Mathf.Abs(e.Pos.x - Hero.Pos.x) < 2.2f), 600);
			var enemy = Enemies.Single();
			Run("tap left");
			Assert.True(Hero.IsMissed);

			FramesUntil(() => InReach(UnitBase.Side.Left) == enemy, 120);
			// A tap during the miss lockout does nothing even with the enemy in reach.
			Run("tap left");
			Assert.False(enemy.IsDead);

			FramesUntil(() => !Hero.IsMissed, 60);
			Run("tap left");
			Assert.True(enemy.IsDead);
		}

		[Fact]
		public void TheMultiplierFallsBackToOneOnAMissAndOnAHurt()
		{
			StartLevel("ep1_level_1");
			PlayUntil(() => Multiplier > 1);
			Assert.True(Multiplier > 1);
			// Waits until no enemy is in reach on its own side, so a tap toward the hero's facing
			// is a miss.
			FramesUntil(() => Enemies.All(e => InReach(Hero.GetOrientationTo(e)) == null), 300);
			Run(Tap(Hero.Orientation));
			Assert.Equal(1, Multiplier);

			PlayUntil(() => Multiplier > 1);
			int health = Hero.Health;
			FramesUntil(() => Hero.Health < health, 1200);
			Assert.Equal(1, Multiplier);
		}

		[Fact]
		public void WithAResurrectionBoosterTheHeroRevivesInsteadOfTheGameEnding()
		{
			// The profile is made in memory with only the OneHit type and is added on the map
			// before the level loads.
			var booster = ScriptableObject.CreateInstance<ResurrectionBoosterProfile>();
			booster.ResurrectionTypes = new[] { ResurrectionBoosterProfile.ResurrectionType.OneHit };
			StartLevel("ep1_level_1", () => InGameData.Instance.SelectedBoostersProfiles.Add(booster));

			FramesUntil(() => Hero.IsDead, 1800);
			FramesUntil(() => !Hero.IsDead, 600);
			// The hero revives with one health instead of reaching game over.
			Assert.Equal(1, Hero.Health);
			Assert.False(Global.IsGameOver);

			FramesUntil(() => Hero.IsDead, 1200);
			FramesUntil(() => Global.IsGameOver, 600);
			// A second death ends the game, so the booster revives only once.
			Assert.True(Global.IsGameOver);
		}

		[Fact]
		public void TheLevelCompletesOnlyOnceEveryEnemyIsSpawnedAndDead()
		{
			StartLevel("ep1_level_1");
			// The field is empty, the mode's objective (no living hostile) is met, but spawns remain.
			PlayUntil(() => EnemySpawner.Instance.SpawnedEnemiesCount == 2 && !Enemies.Any());
			Assert.True(Global.IsLevelObjectivesComplete);
			Assert.False(EnemySpawner.Instance.IsAllEnemiesSpawned);
			Frames(30);
			// Thirty frames with the objective met still don't call completion.
			Assert.False(Global.IsCompleteLevelCalled);

			PlayUntil(() => Global.IsCompleteLevelCalled);
			Assert.True(EnemySpawner.Instance.IsAllEnemiesSpawned);
			Assert.Empty(Enemies);
			Assert.True(Global.IsLevelObjectivesComplete);
		}

		[Fact]
		public void AFightTakesTheShooterThatThePoolCreatedUpFront()
		{
			StartLevel("ep1_level_1");
			// Collects the shooters the pool parked under BloodContainer before the fight; the
			// shooter that enters the fight must be one of them.
			var waiting = Global.BloodContainer.Cast<Transform>().Where(t => t.GetComponent<Shooter>() != null).Select(t => t.gameObject).ToList();
			PlayUntil(() => Object.FindObjectOfType<Shooter>() != null);
			Assert.Contains(Object.FindObjectOfType<Shooter>().gameObject, waiting);
		}
	}
}
