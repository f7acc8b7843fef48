/*
 * Checks the start screen. A first run's Play queues the combat scene with the tutorial level.
 * Escape steps back one screen at a time, up to a quit prompt that a second Escape cancels. The
 * language, Facebook, closed arena and About buttons each do their part, and Play leads a
 * returning player to the map.
 */
using System.Collections.Generic;
using FatalFight.GUI;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartScreenTests : MenuTest
	{
		[Fact]
		public void J02_FirstRunShowsTheStartScreenAndPlayStartsTheTutorialLevel()
		{
			// With no saved player, this start is a first run.
			GameHost.Start();
			Run("wait 2");
			Assert.Equal(MainMenuController.MainMenuState.MainMenu, Menu.MenuState);
			Assert.NotNull(Object.FindObjectOfType<StartScreenDialog>());

			Run("click PlayButton");

			Assert.Equal("Tutorial", InGameData.Instance.CurrentLevelName);
			// The scene is only pending here; nothing has loaded it yet.
			Assert.Equal("CombatScene", EngineLoop.PendingSceneName);
		}

		[Fact]
		public void J02_BackKeyClosesTheTopDialogAndOnTheStartScreenAsksToQuit()
		{
			// A returning player opens on the map instead of the tutorial.
			SaveReturningPlayer();
			OpenMap();
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);

			Run("key Escape", "wait 0.2");
			Assert.Equal(MainMenuController.MainMenuState.MainMenu, Menu.MenuState);

			Run("key Escape", "wait 0.2");
			Assert.Equal(MainMenuController.MainMenuState.QuitDialog, Menu.MenuState);
			Assert.Equal("Do you really want to quit?", GameHost.FindActive("Text").GetComponent<UILabel>().text);

			Run("key Escape", "wait 0.2");
			Assert.Equal(MainMenuController.MainMenuState.MainMenu, Menu.MenuState);
			// Cancelling the prompt with Escape returns to the menu without quitting.
			Assert.False(EngineLoop.QuitRequested);

			Run("key Escape", "wait 0.2", "click YesButton");
			Assert.True(EngineLoop.QuitRequested);
		}

		[Fact]
		public void J02_StartScreenButtonsWork()
		{
			SaveReturningPlayer();
			// A one-key, two-language dictionary lets the language button switch from English to
			// Russian.
			Localization.dictionary = new Dictionary<string, string[]> { { "KEY", new[] { "English", "Russian" } } };
			GameHost.Start();
			Run("wait 2");

			Run("click LanguageButton");
			Assert.Equal("Russian", Localization.language);
			Assert.Equal("Rus", GameHost.FindActive("LanguageButton").GetComponentInChildren<UILabel>().text);

			Run("click FacebookButton");
			Assert.True(SocialNetworkManager.FacebookController.IsLoggedIn);

			Run("click ArenaClosedButton", "wait 0.2");
			Assert.Equal(MainMenuController.MainMenuState.Popup, Menu.MenuState);
			Run("click OkButton", "wait 0.2");
			Assert.Equal(MainMenuController.MainMenuState.MainMenu, Menu.MenuState);

			Run("click AboutButton", "wait 1");
			Assert.NotNull(GameHost.FindActive("AboutWindow(Clone)"));
			// The About window replaces the start screen until Escape brings it back.
			Assert.Null(GameHost.FindActive("StartScreen(Clone)"));
			Run("key Escape", "wait 0.2");
			Assert.NotNull(GameHost.FindActive("StartScreen(Clone)"));

			Run("click PlayButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
		}
	}
}
