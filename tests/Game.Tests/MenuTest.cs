using System.Linq;
using Host;
using UniversalLib;

namespace Game.Tests
{
	// Base of the menu tests: the saved state of a returning player, and the way to the map.
	public abstract class MenuTest : GameTest
	{
		protected static MainMenuController Menu
		{
			get { return MainMenuController.Instance; }
		}

		protected static LevelSelector Selector(string level)
		{
			return LevelSelector.AllLevelSelectors.Single(ls => ls.LevelName == level);
		}

		// A returning player: the tutorial is done, today's quests were seen, and the given levels
		// are won with these scores.
		protected static void SaveReturningPlayer(params (string Level, int Score)[] levels)
		{
			GameTuturialController.IsTutorialComplete = true;
			QuestAndEvents.QuestSystem.FirstLogin = false;

			var progress = new GameProgress();
			progress.CreateEmptyProgress();
			progress.PlayerProgress.LastLiveUpdateTime = System.DateTime.UtcNow;
			foreach (var level in levels)
			{
				progress.AddProgress(new LevelProgressData(level.Level, level.Score, true, true));
			}
			progress.SaveProgress();
		}

		// Starts the program and leaves the start screen for the map, as the player does.
		protected void OpenMap()
		{
			GameHost.Start();
			Run("wait 2", "click PlayButton", "wait 1");
		}
	}
}
