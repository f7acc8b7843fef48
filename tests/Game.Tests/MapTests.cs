/*
 * Drives the campaign map through the shared menu helpers. Each test saves a returning player's
 * level scores before OpenMap starts the program, so the map begins from that saved progress. It
 * then clicks level selectors or the gate by name and checks the menu state, the current level and
 * the dialogs that appear. Together the tests cover star display, which levels open a start
 * dialog, the lives shop when no life is left, the gate opening or showing its shop, and the path
 * from the start dialog through the booster selector into the preloader.
 */
using System.Linq;
using FatalFight.Shop;
using UniversalLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MapTests : MenuTest
	{
		[Fact]
		public void J03_MapShowsStarsAndOpensTheStartDialogOfAnOpenLevelOnly()
		{
			SaveReturningPlayer(("ep1_level_1", 250));
			OpenMap();

			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			// A score of 250 is expected to show two full stars out of three.
			Assert.Equal(new[] { "Star_Full", "Star_Full", "Star_Empty" }, Selector("ep1_level_1").Stars.Select(s => s.spriteName));
			// Only level 1 is won, so level 2 is the last opened level and level 3 is still
			// closed.
			Assert.True(Selector("ep1_level_2").IsLastOpenedLevel);
			Assert.False(Selector("ep1_level_3").IsAvaliable);

			// Clicking a closed level must leave the map in place and keep the current level
			// unchanged.
			Run("click ep1_level_3", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.NotEqual("ep1_level_3", InGameData.Instance.CurrentLevelName);

			Run("click ep1_level_2", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.LevelObjectives, Menu.MenuState);
			Assert.Equal("ep1_level_2", InGameData.Instance.CurrentLevelName);
			Assert.Equal("ep1_level_2", Object.FindObjectOfType<LevelInfoController>().LevelInfo.name);

			// Closing the dialog and picking level 1 swaps the dialog's level, and the camera is
			// expected to end within half a unit of x = 0.
			Run("click CloseButton", "click ep1_level_1", "wait 1");
			Assert.Equal("ep1_level_1", Object.FindObjectOfType<LevelInfoController>().LevelInfo.name);
			Assert.InRange(MainMenuCameraController.Instance.Pos.x, -0.5f, 0.5f);
		}

		[Fact]
		public void J03_WithNoLifeLeftAnOpenLevelOpensTheLivesShop()
		{
			SaveReturningPlayer(("ep1_level_1", 250));
			OpenMap();
			// Lives are set to zero after the map has opened, so the next click on an open level
			// finds none left.
			LiveController.Instance.SetLivesData(0, System.DateTime.UtcNow, 0, false);

			Run("click ep1_level_2", "wait 0.5");

			Assert.Equal(MainMenuController.MainMenuState.HealthShop, Menu.MenuState);
			Assert.Null(Object.FindObjectOfType<LevelInfoController>());
			// Instead of a start dialog, the lives shop opens on the aura items with the gold
			// medal offer shown.
			Assert.Equal(ItemType.Aura, Object.FindObjectOfType<MainShopDialog>().StartType);
			Assert.NotNull(Host.GameHost.FindActive("shop_gold_medal"));
		}

		[Fact]
		public void J04_GateOpensOnTheMapWhenThePlayerHasItsStarsAndIsSaved()
		{
			// If 300, 200 and 100 points count as three, two and one stars, these scores total 14,
			// which is the full count in the next test's 13/14 label.
			SaveReturningPlayer(("ep1_level_1", 300), ("ep1_level_2", 300), ("ep1_level_3", 300), ("ep1_level_4", 200), ("ep1_level_5", 200), ("ep1_level_6", 100),
				("ep1_level_7", 0), ("ep1_level_8", 0), ("ep1_level_9", 0), ("ep1_level_10", 0));
			OpenMap();
			// The extra second gives the gate time to open by itself before it is checked.
			Run("wait 1");

			Assert.True(Selector("ep1_gate").GetComponent<Gate>().IsOpened);
			// A fresh GameProgress loaded from storage shows that the opening was saved, not only
			// held in memory.
			var saved = new GameProgress();
			saved.LoadProgress();
			Assert.True(saved.PlayerProgress.Progress.ContainsKey("ep1_gate"));
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
		}

		[Fact]
		public void J04_GateWithoutItsStarsStaysClosedAndOpensItsShop()
		{
			// Level 3 scores 200 here instead of 300, which leaves the player one star short at 13
			// of 14.
			SaveReturningPlayer(("ep1_level_1", 300), ("ep1_level_2", 300), ("ep1_level_3", 200), ("ep1_level_4", 200), ("ep1_level_5", 200), ("ep1_level_6", 100),
				("ep1_level_7", 0), ("ep1_level_8", 0), ("ep1_level_9", 0), ("ep1_level_10", 0));
			OpenMap();

			Run("click ep1_gate", "wait 0.5");

			// Clicking a gate that lacks stars opens the gate shop with its key offer and leaves
			// the gate closed.
			Assert.Equal(MainMenuController.MainMenuState.GateShop, Menu.MenuState);
			Assert.False(Selector("ep1_gate").GetComponent<Gate>().IsOpened);
			Assert.NotNull(Host.GameHost.FindActive("shop_gate_key"));
			Assert.Equal("13/14", Selector("ep1_gate").GetComponent<Gate>().StarsLabel.text);
		}

		[Fact]
		public void J05_PlayGoesThroughThePreloaderToTheCombatSceneWithTheChosenLevel()
		{
			SaveReturningPlayer(("ep1_level_1", 250), ("ep1_level_2", 100));
			OpenMap();

			// The first PlayButton is in the start dialog and leads to the booster selector.
			Run("click ep1_level_2", "wait 0.5", "click PlayButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.BoosterSelector, Menu.MenuState);

			// The second PlayButton leaves the menu: the preloader appears, CombatScene is
			// pending, and the menu controller's instance is gone.
			Run("click PlayButton");
			Assert.NotNull(Object.FindObjectOfType<MainMenuPreloaderController>());
			Assert.Equal("CombatScene", EngineLoop.PendingSceneName);
			Assert.Equal("ep1_level_2", InGameData.Instance.CurrentLevelName);
			Assert.Null(MainMenuController.Instance);
		}
	}
}
