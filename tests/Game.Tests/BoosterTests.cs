using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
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
			SavePlayer(gold, silver, null, levels);
			var progress = new GameProgress();
			progress.LoadProgress();
			foreach (var booster in stock)
			{
				progress.PlayerProgress.SetConsumable(Booster(booster.Booster).ConsumableType, booster.Amount);
			}
			progress.SaveProgress();
		}

		private static UIBoosterSlot Slot(string booster)
		{
			return Object.FindObjectsOfType<UIBoosterSlot>().Single(s => s.BoosterProfile == Booster(booster));
		}

		// A click on the booster's slot selects it, a second one chooses it.
		private void Choose(string booster)
		{
			UICamera.SimulateClick(Slot(booster).gameObject);
			UICamera.SimulateClick(Slot(booster).gameObject);
			Frames(2);
		}

		private void OpenBoosterDialog(string level)
		{
			OpenMap();
			Run("click " + level, "wait 0.5", "click PlayButton", "wait 0.5");
		}

		[Fact]
		public void J33_ABoosterInStockIsTakenFromIt_OneWithoutIsBoughtThroughTheStoreAndTheServerHearsOfBoth()
		{
			SaveBoosterPlayer(0, 200, new[] { ("ep1_level_1", 250), ("ep1_level_2", 250) }, ("Health", 1));
			OpenBoosterDialog("ep1_level_3");

			Choose("Health");
			Choose("Score");
			var dialog = UIBoosterSelectionDialog.Instance;
			Assert.Equal(50, dialog.RemainingSilver);
			Assert.Equal(new[] { Booster("Health"), Booster("Score") }, InGameData.Instance.SelectedBoostersProfiles);

			Run("click PlayButton", "wait 1");
			Assert.Equal(0, Booster("Health").Amount);
			Assert.Equal(0, Booster("Score").Amount);
			Assert.Equal(50, Progress.SilverAmount);
			Assert.Equal(1, Booster("Health").TotalUsages);
			Assert.Equal(1, Booster("Score").TotalUsages);
			Assert.Equal(1, Calls("Purchase"));
			Assert.Equal(2, Calls("UseConsumable"));
			Assert.Equal(50, ServerProgress.SilverAmount);
			Assert.Equal(0, ServerProgress.GetConsumable(ConsumableType.StartUpHealth));
			Assert.Equal(0, ServerProgress.GetConsumable(ConsumableType.ScoreMultiplier));

			FramesUntil(() => GameHost.FindActive("TapToStart") != null && Global.Instance != null && Global.IsScriptsPrewarmed, 600);
			Assert.Equal(new[] { "Health", "Score" }, BoosterController.Instance.Boosters.Select(b => b.AbstractProfile.name));
		}
	}
}
