/*
 * Drives the pre-level booster dialog and the boosters' effects in a level through simulated
 * clicks and taps. It then checks local progress, the server's copy of progress and the server
 * call counts. Each test first writes a returning player with SaveBoosterPlayer, so the booted
 * game reads that wallet, won levels and stock. Booster profiles are fetched by name through
 * Resources.Load, which hands back the same loaded asset for a name. That lets Slot compare
 * profiles by reference, and it lets a test set TotalUsages on the very asset the game reads.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UniversalLib;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
	// Boosters as the player picks them in the dialog before a level, and as they play in it.
	public class BoosterTests : ServerMenuTest
	{
		private static AbstractBoosterProfile Booster(string name)
		{
			return Resources.Load<AbstractBoosterProfile>("DesignData/Boosters/" + name);
		}

		// A returning player who won the given levels, with this wallet and these boosters in stock.
		private static void SaveBoosterPlayer(int gold, int silver, (string Level, int Score)[] levels, params (string Booster, int Amount)[] stock)
		{
			// Writes the base save first; the booster stock is then layered onto it by loading
			// that save into a fresh GameProgress and saving it again.
			SavePlayer(gold, silver, null, levels);
			var progress = new GameProgress();
			progress.LoadProgress();
			foreach (var booster in stock)
			{
				// Stock is keyed by the profile's ConsumableType, so a booster name with no asset
				// under DesignData/Boosters fails here rather than being skipped.
				progress.PlayerProgress.SetConsumable(Booster(booster.Booster).ConsumableType, booster.Amount);
			}
			progress.SaveProgress();
		}

		private static UIBoosterSlot Slot(string booster)
		{
			// Single throws unless exactly one slot carries the profile, so the dialog must be
			// open and must list each booster once.
			return Object.FindObjectsOfType<UIBoosterSlot>().Single(s => s.BoosterProfile == Booster(booster));
		}

		// A click on the booster's slot selects it, a second one chooses it.
		private void Choose(string booster)
		{
			UICamera.SimulateClick(Slot(booster).gameObject);
			UICamera.SimulateClick(Slot(booster).gameObject);
			// Two frames pass so the assertions read the dialog after both clicks have been
			// handled.
			Frames(2);
		}

		private void OpenBoosterDialog(string level)
		{
			OpenMap();
			// Script steps: pick the level on the map, then press PlayButton, with half-second
			// waits so each screen is up before the next click.
			Run("click " + level, "wait 0.5", "click PlayButton", "wait 0.5");
		}

		[Fact]
		public void J33_ABoosterInStockIsTakenFromIt_OneWithoutIsBoughtThroughTheStoreAndTheServerHearsOfBoth()
		{
			// Trace: 200 silver, one Health in stock and no Score. Health comes out of stock, and
			// Score is bought, leaving 50, so Score costs 150 silver.
			SaveBoosterPlayer(0, 200, new[] { ("ep1_level_1", 250), ("ep1_level_2", 250) }, ("Health", 1));
			OpenMap();
			// Both choices are made inside the callback, while the dialog is open; by the asserts
			// below, the level is running with both boosters.
			StartFromMap("ep1_level_3", () =>
			{
				Choose("Health");
				Choose("Score");
				Assert.Equal(50, UIBoosterSelectionDialog.Instance.RemainingSilver);
				Assert.Equal(new[] { Booster("Health"), Booster("Score") }, InGameData.Instance.SelectedBoostersProfiles);
			});

			Assert.Equal(new[] { "Health", "Score" }, BoosterController.Instance.Boosters.Select(b => b.AbstractProfile.name));
			// Both amounts end at 0: Health's single unit and Score's freshly bought unit are each
			// spent on this level.
			Assert.Equal(0, Booster("Health").Amount);
			Assert.Equal(0, Booster("Score").Amount);
			Assert.Equal(50, Progress.SilverAmount);
			Assert.Equal(1, Booster("Health").TotalUsages);
			Assert.Equal(1, Booster("Score").TotalUsages);
			// Only Score is bought, but each of the two boosters is reported as used, and the
			// server's silver matches the local 50.
			Assert.Equal(1, Calls("Purchase"));
			Assert.Equal(2, Calls("UseConsumable"));
			Assert.Equal(50, ServerProgress.SilverAmount);
			Assert.Equal(0, ServerProgress.GetConsumable(ConsumableType.StartUpHealth));
			Assert.Equal(0, ServerProgress.GetConsumable(ConsumableType.ScoreMultiplier));
		}

		[Fact]
		public void J19_ChosenBoostersPlayInTheLevelAtTheirUpgradeLevelsEachWithItsPopup()
		{
			// Seven levels up to ep1_gate are saved as won, and each of the seven boosters below
			// gets one unit of stock.
			var levels = new[] { ("ep1_level_1", 250), ("ep1_level_2", 250), ("ep1_level_3", 250), ("ep1_level_4", 250), ("ep1_level_5", 250), ("ep1_level_6", 250), ("ep1_gate", 0) };
			var names = new[] { "Health", "Score", "GetRich", "Painkiller", "Adrenaline", "Resurrection", "DeathStrike" };
			SaveBoosterPlayer(0, 0, levels, names.Select(n => (n, 1)).ToArray());
			var progress = new GameProgress();
			progress.LoadProgress();
			// Exactly one skill is opened and selected, because the RequiredKillCount assertion
			// below uses Single on CurrentSkills.
			progress.PlayerProgress.OpenedSkills.Add("heavenly_swords");
			progress.PlayerProgress.SelectedSkillsModifiable = new List<string> { "heavenly_swords" };
			progress.SaveProgress();
			// Two usages put Health and GetRich at upgrade level 2, by the usages-to-level table
			// checked in the last test.
			Booster("Health").TotalUsages = 2;
			Booster("GetRich").TotalUsages = 2;
			OpenBoosterDialog("ep1_level_1");
			foreach (var name in names)
			{
				Choose(name);
			}
			Run("click PlayButton");
			// Waits up to 600 frames for the tap-to-start prompt and for script prewarming before
			// the level is tapped into.
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			var popups = new List<string>();
			FramesUntil(() =>
			{
				// Popups stay up for many frames, so Except keeps each label text only once; the
				// order they first appear must match the selection order.
				popups.AddRange(Object.FindObjectsOfType<BoosterActivatedPopup>().Select(p => p.GetComponentInChildren<UILabel>().text).Except(popups));
				return Global.IsBattleStarted;
			}, 1200);
			Assert.Equal(names.Select(n => Localization.Get(Booster(n).NameKey)), popups);

			// On ep1_level_1 the hero starts with 3 health (see CombatTests), so the level-2
			// Health booster lifts the maximum to 5.
			Assert.Equal(5, Hero.MaxHealth);
			Assert.Equal(8, SkillsController.Instance.CurrentSkills.Single().RequiredKillCount);
			// GetRich at level 2 turns a silver drop chance of 0.25 into 0.5.
			Assert.Equal(0.5f, EventController.ProcessSilverDropChance(0.25f));
			Assert.Equal(ResurrectionBoosterProfile.ResurrectionType.OneHit, ResurrectionBooster.Instance.ResurrectionType);
			Assert.NotNull(DeathStrikeBooster.Instance);
			PlayUntil(() => Score > 0);
			// The first scoring hit is accepted at either of two amounts.
			Assert.True(Score == 12 || Score == 18, Score.ToString());

			FramesUntil(() => Hero.Health < 5, 1200);
			// Once the hero is hurt, every interactive object runs at a SkillTimeFactor of 0.5.
			Assert.All(Global.AllInteractiveObjects, o => Assert.Equal(0.5f, o.SkillTimeFactor));
			var clock = TimeWarpContoller.Instance;
			float hurt = clock.CharacterTime;
			int health = Hero.Health;
			PlayUntil(() => Enemies.Any() && Enemies.All(e => e.SkillTimeFactor == 1f), 600, () =>
			{
				// hurt keeps the character-time stamp of the latest health drop, so later hurts
				// during the wait restart the measure.
				hurt = Hero.Health < health ? clock.CharacterTime : hurt;
				health = Hero.Health;
			});
			// The slow-down lasts 2 to 2.1 seconds of character time after the latest hurt.
			Assert.InRange(clock.CharacterTime - hurt, 2f, 2.1f);
		}

		[Fact]
		public void ABoostersLevelFollowsItsUsages_TheDialogTellsOfANewLevelOnce_WithoutMoneyNothingIsChosenAndTheShopOpens()
		{
			SaveBoosterPlayer(0, 100, new[] { ("ep1_level_1", 250), ("ep1_level_2", 250) });
			var health = Booster("Health");
			var levels = new List<int>();
			var told = new List<bool>();
			// Trace of the loop: levels read 1,1,2,2,2,3,3 for 0 to 6 usages, so level 2 starts at
			// 2 usages and level 3 at 5; the new-level flag turns true at 2 and stays true.
			for (int usages = 0; usages <= 6; usages++)
			{
				health.TotalUsages = usages;
				levels.Add(health.Level);
				told.Add(health.IsRecievedNewUpgradeLevel);
			}
			Assert.Equal(new[] { 1, 1, 2, 2, 2, 3, 3 }, levels);
			Assert.Equal(new[] { false, false, true, true, true, true, true }, told);
			// At 3 usages: level 2, and 5 − 3 = 2 usages are still needed for level 3.
			health.TotalUsages = 3;
			Assert.Equal(2, health.Level);
			Assert.Equal(2, health.PrevUsageLevel);
			Assert.Equal(2, health.RemainingUsagesToLevelUp);

			OpenBoosterDialog("ep1_level_3");
			var popup = Object.FindObjectOfType<BoosterUpgradePopup>();
			// The popup shows DescriptionKeys[1], the level-2 text, and opening it clears the
			// new-level flag.
			Assert.Equal(Localization.Get(health.DescriptionKeys[1]), popup.DescriptionLabel.text);
			Assert.False(health.IsRecievedNewUpgradeLevel);
			Run("click OkButton", "wait 0.1");
			Assert.Null(Object.FindObjectOfType<BoosterUpgradePopup>());

			// With 100 silver, Score (150 in the first test) can't be bought: nothing is chosen,
			// silver stays the same, and the no-money popup leads to the shop opened on silver.
			Choose("Score");
			Assert.Empty(InGameData.Instance.SelectedBoostersProfiles);
			Assert.Equal(100, UIBoosterSelectionDialog.Instance.RemainingSilver);
			Assert.NotNull(Object.FindObjectOfType<FatalFight.Shop.NoMoneyPopup>());
			Run("wait 1.5");
			Assert.Equal(UniversalLib.ItemType.Silver, Object.FindObjectOfType<FatalFight.Shop.MainShopDialog>().StartType);
			Assert.Equal(100, Progress.SilverAmount);
		}
	}
}
