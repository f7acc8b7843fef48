/*
 * Checks the menu's one-time tutorials. The first test wins level 5 from the map: it expects the
 * map's skill note, then a skill selector that teaches and highlights the new skill, and nothing
 * at all on a second win. The second test plays from a fresh start into the tutorial fight, marks
 * the tutorial done by hand, and loads the map directly to time its two notes. The third test
 * starts the item tutorial from the debug panel and follows it through the customization shop
 * until the peasant hat is bought, worn and kept on the way back to the map.
 */
using FatalFight.Shop;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniversalLib;
using Xunit;

namespace Game.Tests
{
	public class MenuTutorialTests : MenuTest
	{
		// Winning the fifth level opens the first skill: the map explains skills, then the skill selector
		// teaches the new skill. Winning a level again later shows neither.
		[Fact]
		public void J53_SkillTutorialShowsOnceWhenItsLevelIsReached()
		{
			// Levels 1 to 4 are won, so level 5 is the next open level, and winning it reaches the
			// skill tutorial.
			SaveReturningPlayer(("ep1_level_1", 250), ("ep1_level_2", 250), ("ep1_level_3", 250), ("ep1_level_4", 250));
			OpenMap();

			WinLevel("ep1_level_5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			// The map's skill note comes first, and the skill selector is not open yet.
			Assert.NotNull(GameHost.FindActive("SkillTutorialMap(Clone)"));
			Assert.Null(Object.FindObjectOfType<SkillSelectorDialogController>());

			// OK on the note switches to the skills state, where heavenly_swords is the only
			// highlighted skill and is already stored among the opened skills.
			Run("click OkButton", "wait 0.5");
			Assert.Null(GameHost.FindActive("SkillTutorialMap(Clone)"));
			Assert.Equal(MainMenuController.MainMenuState.Skills, Menu.MenuState);
			Assert.NotNull(Object.FindObjectOfType<SkillTutorialDialog>());
			Assert.NotNull(GameHost.FindActive("DragHint"));
			Assert.Equal(new[] { "heavenly_swords" }, HighlightedSkills());
			Assert.Contains("heavenly_swords", InGameData.Instance.Progress.PlayerProgress.OpenedSkills);

			Run("click CloseButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);

			// A second win of the same level checks that neither tutorial shows again.
			WinLevel("ep1_level_5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.Null(GameHost.FindActive("SkillTutorialMap(Clone)"));
			Assert.Null(Object.FindObjectOfType<SkillSelectorDialogController>());
		}

		[Fact]
		public void J53_AfterTheTutorialLevelTheMapExplainsItself()
		{
			// Without SaveReturningPlayer the tutorial is not complete, so Play goes straight into
			// CombatScene instead of the map.
			GameHost.Start();
			Run("wait 2", "click PlayButton", "wait 0.5");
			Assert.Equal("CombatScene", SceneManager.activeSceneName);
			Run("wait 1", "tap left");
			// Rather than playing the fight, the tutorial is marked complete with progress 0 and
			// the map is loaded by hand.
			GameTuturialController.IsTutorialComplete = true;
			InGameData.Instance.SetCurrentLevelProgress(0);

			SceneManager.LoadScene("Map");
			Run("wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.Equal("This is the map of your journey.", Object.FindObjectOfType<TutorialGuiNote>().Note.text);

			// The notes are timed: the second note appears after 2 seconds, and 2.5 seconds later
			// no note is left.
			Run("wait 2");
			Assert.Equal("Tap the next level to fight on.", Object.FindObjectOfType<TutorialGuiNote>().Note.text);
			Run("wait 2.5");
			Assert.Null(Object.FindObjectOfType<TutorialGuiNote>());
		}

		// The debug panel's button shows the map's note on the shop; after it the customization shop
		// shows its hints one by one, opens the hats, puts the peasant hat on and goes back to the map.
		[Fact]
		public void J53_TheItemTutorialFromTheDebugPanelPutsOnThePeasantHat()
		{
			SaveReturningPlayer(("ep1_level_1", 250));
			OpenMap();
			// The Asterisk key opens the debug panel; OpenAllButton being gone afterwards shows
			// the panel closed once its button was used.
			Run("key Asterisk", "click ItemTutorialButton", "wait 1");
			Assert.Null(GameHost.FindActive("OpenAllButton"));
			Assert.NotNull(GameHost.FindActive("ItemTutorialMap(Clone)"));

			Run("click OkButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CustomizeShop, Menu.MenuState);
			Assert.NotNull(GameHost.FindActive("Tutorial/Characters"));
			// No hat is worn before the tutorial, so the hat checked later must come from it.
			Assert.Null(EquipItems.GetEquippedItem(ItemType.Hat));

			// After 8 seconds the hints have reached the unlock step, and the peasant hat is both
			// purchased and equipped.
			Run("wait 8");
			Assert.NotNull(GameHost.FindActive("Tutorial/UnlockOther"));
			Assert.Equal("item_monk_hat_peasant_hat", EquipItems.GetEquippedItem(ItemType.Hat).NameKey);
			Assert.Contains(IngameCurrencyPurchase.Monk_Hat_Peasant_Hat, InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems);

			// After 6 more seconds the tutorial has returned to the map with the hat still on.
			Run("wait 6");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.Equal("item_monk_hat_peasant_hat", EquipItems.GetEquippedItem(ItemType.Hat).NameKey);
		}
	}
}
