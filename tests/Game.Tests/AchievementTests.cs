using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FatalFight.Achievement;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Achievements as the program joins them: the controller builds a handler for each asset, hears
	// the events of combat and the menus, keeps its state in its file, reports to the platform and
	// syncs with the server. The rules are driven through the controller's calls, as combat makes them.
	public class AchievementTests : MenuTest
	{
		private static AchievementController Controller
		{
			get { return AchievementController.Instance; }
		}

		// The controller's handler for the asset of that name.
		private static IAchievementHandler Handler(string name)
		{
			var handlers = typeof(AchievementController).GetField("_achievementHandlers", BindingFlags.Instance | BindingFlags.NonPublic);
			return ((Dictionary<string, IAchievementHandler>)handlers.GetValue(Controller))[name];
		}

		private static T Profile<T>() where T : AchievementProfileBase
		{
			return Resources.Load<T>("DesignData/Achievements/" + typeof(T).Name);
		}

		// The persistent count of a counting handler, as it is saved and sent.
		private static string Count(string name)
		{
			return ((dynamic)Handler(name)).ServerProgress;
		}

		private static void Repeat(int times, System.Action action)
		{
			for (int i = 0; i < times; i++)
			{
				action();
			}
		}

		[Fact]
		public void J40_AFlawlessWinMeetsItsAchievement_ItIsReportedOnceSavedInItsFileAndSentToTheServer()
		{
			Application.platform = RuntimePlatform.Android;
			SaveReturningPlayer();
			OpenMap();
			Assert.All(Resources.LoadAll<AchievementProfileBase>("DesignData/Achievements"), p => Assert.Equal(p.name, Handler(p.name).Name));
			Assert.False(Handler("ModeFlawlessCompleteAchievement").IsArrived);

			WinLevel("ep1_level_1");
			var flawless = Handler("ModeFlawlessCompleteAchievement");
			Assert.True(flawless.IsArrived);
			Assert.True(flawless.IsSocialPlatformSynchronized);
			Assert.Equal(100.0, Social.ReportedProgress[Profile<ModeFlawlessCompleteAchievement>().GoogleId]);

			string file = Controller.LoadDataFile();
			Assert.Contains("<Achievement Name=\"ModeFlawlessCompleteAchievement\" IsArrived=\"True\" IsSocialPlatformSynchronized=\"True\"", file);
			Assert.Contains("FlawlessLevelsCount=\"1\"", file);

			// The next check (each level end makes one) reports nothing again.
			Social.ResetStandIn();
			Controller.CheckAchievements();
			Run("wait 0.5");
			Assert.Empty(Social.ReportedProgress);

			// Online again: the first sync with a server that holds nothing of this player sends the file.
			using (var server = Server.Start())
			{
				InGameData.Instance.SyncProgress();
				FramesUntil(() => server.ReceivedCalls().Any(c => c.FunctionName == "SyncAchievements"), 600);
				var sent = (string)server.ReceivedCalls().Single(c => c.FunctionName == "SyncAchievements").Args[0];
				Assert.Contains("<Achievement Name=\"ModeFlawlessCompleteAchievement\" IsArrived=\"True\"", sent);
			}
		}

		[Fact]
		public void KillCounts_TheWeaponTheProjectileAndTheVictimDecideWhichCountAKillRaises_CountsAreKept()
		{
			StartLevel();
			FramesUntil(() => Enemies.Any(), 120);
			var enemy = Enemies.First();

			// Bare-handed strikes, quick enough, make the bare-hand achievement and raise no weapon count.
			Repeat(Profile<EnemyKilledWithoutWeaponAchievement>().KillCount - 1, () => Controller.OnEnemyKilled(Hero, enemy, null));
			Assert.False(Handler("EnemyKilledWithoutWeaponAchievement").IsArrived);
			Controller.OnEnemyKilled(Hero, enemy, null);
			Assert.True(Handler("EnemyKilledWithoutWeaponAchievement").IsArrived);

			// With a weapon in hand: a strike counts for the weapon, a thrown one for the projectile, an
			// instant kill by a skill for neither.
			var shuriken = Resources.Load<WeaponProfile>("DesignData/Weapons/Shuriken");
			Weapon.SpawnWeapon(shuriken, Hero, true);
			Controller.OnEnemyKilled(Hero, enemy, null);
			var projectile = Projectile.SpawnAndThrowProjectile(shuriken.Projectile, Hero, Hero.Pos, null, shuriken);
			Controller.OnEnemyKilled(Hero, enemy, projectile);
			Controller.OnInstantKill(enemy);
			Controller.OnEnemyKilled(Hero, enemy, null);
			Assert.Equal("1", Count("EnemyKilledByWeaponAchievement"));
			Assert.Equal("1", Count("KilledByProjectileAchievement"));
			Assert.Equal("0", Count("SubBossKilledByProjectileAchievement"));

			// A sub-boss counts when a projectile kills it; a boss when the level it fell in is won.
			enemy.Profile = Object.Instantiate(enemy.Profile);
			enemy.Profile.EnemyType = Unit.UnitType.SubBoss;
			Controller.OnEnemyKilled(Hero, enemy, null);
			Assert.False(Handler("SubBossKilledByProjectileAchievement").IsArrived);
			Controller.OnEnemyKilled(Hero, enemy, projectile);
			Assert.True(Handler("SubBossKilledByProjectileAchievement").IsArrived);
			enemy.Profile.EnemyType = Unit.UnitType.Boss;
			Controller.OnEnemyKilled(Hero, enemy, null);
			Assert.False(Handler("BossKillAchievement").IsArrived);
			Controller.OnLevelComplete();
			Controller.OnLevelComplete();
			Assert.Equal("1", Count("BossKillAchievement"));
			Assert.True(Handler("BossKillAchievement").IsArrived);

			// Deaths and critical deaths.
			Controller.OnCriticalDeath();
			Assert.True(Handler("FirstCriticalDeathAchievement").IsArrived);
			Assert.Equal("1", Count("CriticalDeathAchievement"));
			Repeat(Profile<CharacterKilledAchievement>().LoseCount - 1, Controller.OnCharacterKilled);
			Assert.False(Handler("CharacterKilledAchievement").IsArrived);
			Controller.OnCharacterKilled();
			Assert.True(Handler("CharacterKilledAchievement").IsArrived);

			// Saved, the counts and arrivals come back with the next start's controller.
			string[] counted = { "EnemyKilledByWeaponAchievement", "KilledByProjectileAchievement", "SubBossKilledByProjectileAchievement", "BossKillAchievement", "CharacterKilledAchievement" };
			var counts = counted.Select(Count).ToArray();
			Run("wait 0.5");
			Object.Destroy(Controller.gameObject);
			Frames(1);
			AchievementController.Init();
			Frames(2);
			Assert.Equal(counts, counted.Select(Count).ToArray());
			Assert.True(Handler("CharacterKilledAchievement").IsArrived);
		}

		[Fact]
		public void LevelEndings_HealthLeftRestartsInARowAndTheModeDecideTheirAchievements()
		{
			StartLevel();
			Controller.OnLevelComplete();
			Assert.False(Handler("ForcedVengeanceAchievement").IsArrived);
			Hero.RemoveHealth(Hero.Health - Profile<ForcedVengeanceAchievement>().Health);
			Controller.OnLevelComplete();
			Assert.True(Handler("ForcedVengeanceAchievement").IsArrived);

			// Relentless wants its restarts in a row before a win; a win starts the row again.
			int row = Profile<RelentlessAchievement>().RestartCount;
			Repeat(row - 1, Controller.OnBreakLevelAndRestart);
			Controller.OnLevelComplete();
			Repeat(row - 1, Controller.OnBreakLevelAndRestart);
			Controller.OnLevelComplete();
			Assert.False(Handler("RelentlessAchievement").IsArrived);
			Repeat(row, Controller.OnBreakLevelAndRestart);
			Controller.OnLevelComplete();
			Assert.True(Handler("RelentlessAchievement").IsArrived);
			Assert.Equal((3 * row - 2).ToString(), Count("RestartLevelAchievement"));

			// Misses and wins in a mob level make none of the other modes' achievements.
			Repeat(Profile<BlindFuryAchievement>().MissCount, Controller.OnCharacterMissed);
			Controller.OnLevelComplete();
			Assert.False(Handler("BlindFuryAchievement").IsArrived);
			Assert.False(Handler("CompleteThunderStormWithMissAchievement").IsArrived);
			Assert.False(Handler("FirstDefenderLevelCompleteAchievement").IsArrived);

			Controller.OnTutorialComplete();
			Assert.True(Handler("TutorialCompleteAchievement").IsArrived);
		}

		[Fact]
		public void Flawless_OnlyWinsWithoutAHurtCount_ARestartClearsTheHurt()
		{
			StartLevel();
			FramesUntil(() => Hero.HasBeenHurted, 600);
			Controller.OnLevelComplete();
			Assert.Equal("0", Count("FlawlessLevelCompleteAchievement"));
			Assert.False(Handler("ModeFlawlessCompleteAchievement").IsArrived);

			Run("click PauseButton", "wait 0.5", "click RestartButton", "click YesButton", "wait 2", "click PlayButton", "wait 0.5");
			Assert.False(Hero.HasBeenHurted);
			int levels = Profile<FlawlessLevelCompleteAchievement>().FlawlessLevelsCount;
			Repeat(levels - 1, Controller.OnLevelComplete);
			Assert.False(Handler("FlawlessLevelCompleteAchievement").IsArrived);
			Assert.True(Handler("ModeFlawlessCompleteAchievement").IsArrived);
			Controller.OnLevelComplete();
			Assert.True(Handler("FlawlessLevelCompleteAchievement").IsArrived);
		}

		[Fact]
		public void Skills_KillsCountForTheRunningSkillOrCombo_SkillsOpenedByALevelCount()
		{
			StartLevel("ep1_level_5", () =>
			{
				InGameData.Instance.UnlockSkill("frost_ray");
				InGameData.Instance.UnlockSkill("tornado");
			});
			Assert.False(Handler("OpenSkillAchiement").IsArrived);
			FramesUntil(() => Enemies.Any(), 120);
			var enemy = Enemies.First();
			System.Action kill = () => Controller.OnEnemyKilled(Hero, enemy, null);
			var frostRay = Resources.Load<SkillProfile>("DesignData/Skills/frost_ray");
			var skillBuff = frostRay.Buff.CreateBuff(Hero.gameObject, new Skill(frostRay), false);
			var comboBuff = frostRay.Buff.CreateBuff(Hero.gameObject, ComboController.Instance, false);
			int kills = Profile<KilledByOneSkillAchievement>().KillCount;

			Controller.OnBuffStarted(skillBuff);
			Repeat(kills - 1, kill);
			Controller.OnBuffStopped(skillBuff);
			kill();
			Assert.False(Handler("KilledByOneSkillAchievement").IsArrived);

			Controller.OnBuffStarted(comboBuff);
			Repeat(kills, kill);
			Controller.OnBuffStopped(comboBuff);
			kill();
			Assert.False(Handler("KilledByOneSkillAchievement").IsArrived);
			Assert.Equal(kills.ToString(), Count("KilledByComboAchievement"));

			Controller.OnBuffStarted(skillBuff);
			Repeat(kills, kill);
			Assert.True(Handler("KilledByOneSkillAchievement").IsArrived);
			Controller.OnBuffStopped(skillBuff);
			Object.Destroy(skillBuff);
			Object.Destroy(comboBuff);

			// The level opens its skill, the third.
			PlayUntil(() => Global.IsLevelComplete);
			Assert.True(Handler("OpenSkillAchiement").IsArrived);
		}
	}
}
