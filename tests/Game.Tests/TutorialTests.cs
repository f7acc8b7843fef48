using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests : MenuTest
	{
		private static GameObject Bubble
		{
			get { return GameHost.FindActive("TutorialBubble(Clone)"); }
		}

		private static GameObject Note
		{
			get { return GameHost.FindActive("TutorialNote(Clone)"); }
		}

		private static GameObject Finger
		{
			get { return GameHost.FindActive("TutorialFinger(Clone)"); }
		}

		private static string BossBubble
		{
			get
			{
				var bubble = Object.FindObjectOfType<TutorialBubble>();
				return bubble == null ? null : bubble.MessageLabel.text;
			}
		}

		private static GameTuturialController Tutorial
		{
			get { return GameTuturialController.Instance; }
		}

		private static bool Locked
		{
			get { return Tutorial.IsEnemiesLocked && Tutorial.IsLeftTouchLocked && Tutorial.IsRightTouchLocked; }
		}

		// A new player's Play goes to the tutorial level. Its notes come in the profile's order: the
		// hero's bubble, the enemy's bubble, the hit (a tap on the wrong side does nothing), the weapon,
		// the health bar, the blocker, the projectile, the sub-boss, the fight; each holds the game until
		// the right action. The end saves that the tutorial was done and leads to the map.
		[Fact]
		public void J52_FirstStartPlaysTheTutorial_EachNoteWaitsForTheRightAction_ThenTheMap()
		{
			GameHost.Start();
			Run("wait 2", "click PlayButton");
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			FramesUntil(() => Global.IsBattleStarted, 600);
			Assert.Equal("Tutorial", Global.CurrentLevel.name);
			Assert.True(Tutorial.IsRunning);
			var health = GameHost.FindActive("HealthBar").GetComponent<UIWidget>();
			Assert.Equal(0f, health.alpha);

			// The hero's bubble holds everything until a tap.
			Assert.True(FramesUntil(() => Bubble != null, 120));
			Run("wait 1");
			Assert.True(Locked);
			Assert.Empty(Enemies);
			Run("tap right");
			Assert.Null(Bubble);

			// The first enemy comes, then its bubble holds the game until a tap.
			Assert.True(FramesUntil(() => Bubble != null, 300));
			var enemy = Enemies.Single();
			Assert.True(Locked);
			Run("wait 1");
			var pos = enemy.Pos;
			Run("tap right", "wait 0.2");
			Assert.Null(Bubble);
			Assert.NotEqual(pos, enemy.Pos);

			// In reach, the enemy stops; the finger shows its side and only that side can be tapped.
			Assert.True(FramesUntil(() => Finger != null, 300));
			Assert.NotNull(Note);
			Assert.Equal(UnitBase.Side.Left, Hero.GetOrientationTo(enemy));
			Assert.True(Finger.transform.localPosition.x < 0f);
			Assert.True(Tutorial.IsEnemiesLocked && Tutorial.IsRightTouchLocked && !Tutorial.IsLeftTouchLocked);
			Run("tap right", "wait 0.5");
			Assert.False(Hero.IsMissed);
			Assert.False(enemy.IsDead);
			Assert.NotNull(Finger);
			Run("tap left");
			Assert.True(enemy.IsDead);
			Assert.Null(Finger);

			// Its katana lies in reach: the bubble and the finger on its side hold the game until the hero
			// takes it.
			Assert.True(FramesUntil(() => Finger != null, 60));
			var katana = Object.FindObjectOfType<Weapon>();
			Run("wait 1");
			Assert.True(Tutorial.IsEnemiesLocked && Tutorial.IsRightTouchLocked && !Tutorial.IsLeftTouchLocked);
			Assert.Null(Hero.CurrentWeapon);
			Run("tap left", "wait 0.1");
			Assert.Same(katana, Hero.CurrentWeapon);
			Assert.Null(Finger);

			// The health bar shows with its bubble until a tap.
			Assert.True(FramesUntil(() => Bubble != null, 60));
			Assert.Equal(1f, health.alpha);
			Assert.True(Locked);
			Run("tap left");

			// The blocker: its side's tap releases the game, then the fight goes on until it dies.
			Assert.True(FramesUntil(() => Finger != null, 600));
			var blocker = Enemies.Single();
			Assert.Equal("Blocker", blocker.Profile.name);
			Assert.True(Tutorial.IsEnemiesLocked);
			Run(Tap(Hero.GetOrientationTo(blocker)));
			Assert.False(Tutorial.IsEnemiesLocked);
			Assert.Null(Finger);
			PlayUntil(() => blocker.IsDead);

			// A shooter's projectile in reach holds the game; only its side strikes it.
			Assert.True(FramesUntil(() => Finger != null, 600));
			var projectile = Global.AllInteractiveObjects.OfType<Projectile>().Single();
			var side = Hero.GetOrientationTo(projectile);
			Assert.True(Tutorial.IsEnemiesLocked && Tutorial.IsLeftTouchLocked == (side != UnitBase.Side.Left));
			Run(Tap(side), "wait 0.2");
			Assert.True(projectile.IsDead);
			Assert.Null(Finger);
			Assert.True(Tutorial.IsRunning);

			// The sub-boss: the hero's first strike starts its fight, whose note holds the game; then the
			// first hint of each side waits for a tap on that side.
			PlayUntil(() => BossGUI.Instance != null);
			Assert.Equal("SubBoss", Global.CurrentBoss.Profile.name);
			Assert.True(Locked);
			Assert.True(FramesUntil(() => BossBubble == "Tap left!", 200));
			Run("wait 1");
			Assert.True(Tutorial.IsEnemiesLocked && Tutorial.IsRightTouchLocked && !Tutorial.IsLeftTouchLocked);
			Run("tap left");
			Assert.False(Tutorial.IsEnemiesLocked);
			PlayUntil(() => BossBubble == "Tap right!");
			Assert.True(Tutorial.IsEnemiesLocked && Tutorial.IsLeftTouchLocked && !Tutorial.IsRightTouchLocked);

			// The last note sends the player to fight; the tutorial ends with the level.
			PlayUntil(() => Global.IsLevelComplete);
			Assert.False(Tutorial.IsRunning);
			Assert.False(GameTuturialController.IsTutorialComplete);
			Run("wait 4", "click OkButton", "wait 2");

			Assert.Equal("Map", SceneManager.activeSceneName);
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.True(GameTuturialController.IsTutorialComplete);
			Assert.Null(GameTuturialController.Instance);
		}
	}
}
