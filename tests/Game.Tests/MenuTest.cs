using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniversalLib;
using Xunit;

namespace Game.Tests
{
	// Base of the menu tests: the saved state of a returning player, the way to the map, and a level
	// won from it.
	public abstract class MenuTest : CombatTest
	{
		protected static MainMenuController Menu
		{
			get { return MainMenuController.Instance; }
		}

		protected static LevelSelector Selector(string level)
		{
			return LevelSelector.AllLevelSelectors.Single(ls => ls.LevelName == level);
		}

		// A returning player: the tutorial is done, today's quests were seen (none is left), and the given levels
		// are won with these scores.
		protected static void SaveReturningPlayer(params (string Level, int Score)[] levels)
		{
			SkipTutorialAndTodaysQuests();

			var progress = new GameProgress();
			progress.CreateEmptyProgress();
			progress.PlayerProgress.LastLiveUpdateTime = System.DateTime.UtcNow;
			foreach (var level in levels)
			{
				progress.AddProgress(new LevelProgressData(level.Level, level.Score, true, true));
			}
			progress.SaveProgress();
		}

		// The tutorial is done and today's quests were seen (none is left).
		protected static void SkipTutorialAndTodaysQuests()
		{
			GameTuturialController.IsTutorialComplete = true;
			QuestAndEvents.QuestSystem.FirstLogin = false;
			EncryptedPlayerPrefs.SetObject("getQuestTime", System.DateTime.UtcNow);
		}

		// Starts the program and leaves the start screen for the map, as the player does.
		protected void OpenMap()
		{
			GameHost.Start();
			Run("wait 2", "click PlayButton", "wait 1");
		}

		// From the map: the level's start dialog, the booster selector, the preloader (a tap once it asks
		// for one), the fight played to its end, then the complete dialog's next button back to the map.
		protected void WinLevel(string level)
		{
			StartFromMap(level);
			PlayUntil(() => Global.IsLevelComplete);
			Assert.True(Global.IsLevelComplete);
			Run("wait 3", "click NextButton", "wait 1");
			Assert.Equal("Map", SceneManager.activeSceneName);
		}

		// From the map: the level's start dialog, the booster selector (where inBoosterDialog runs), the
		// preloader, up to the fight.
		protected void StartFromMap(string level, System.Action inBoosterDialog = null)
		{
			Run("click " + level, "wait 0.5", "click PlayButton", "wait 0.5");
			if (inBoosterDialog != null)
			{
				inBoosterDialog();
			}
			Run("click PlayButton");
			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Run("tap left");
			FramesUntil(() => Global.IsBattleStarted, 600);
		}

		// The skills that the open skill selector highlights as new.
		protected static IEnumerable<string> HighlightedSkills()
		{
			return Object.FindObjectsOfType<UIDraggedSkillIcon>()
				.Where(icon => icon.transform.Cast<Transform>().Any(child => child.name == "NewSkillHighlight(Clone)"))
				.Select(icon => icon.Skill.name);
		}
	}
}
