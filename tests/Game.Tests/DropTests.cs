/*
 * Plays levels from the map against the server that ServerMenuTest sets up. It checks a win's
 * rewards at three points: DropController's counters, the reward dialog's items, and the progress
 * stored locally and on the server once the dialog's NextButton is clicked. One test sets the drop
 * chances to 0 and 1 so that drop counts become exact. Another saves a gold score whose mastery
 * reward was never given, then checks that opening the map pays it.
 */
using System.Linq;
using UnityEngine;
using UniversalLib;
using UniversalLib.Messages;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
	// What a won level gives: drops of the killed enemies, its first-time and mastery rewards, the
	// reward dialog, the progress saved and sent.
	public class DropTests : ServerMenuTest
	{
		// From the map: the level is played to its end; the complete dialog stays open.
		private void PlayLevel(string level)
		{
			StartFromMap(level);
			PlayUntil(() => Global.IsLevelComplete);
			// The three seconds let the reward dialog come up before RewardItems reads it.
			Run("wait 3");
		}

		// The reward dialog's items: icon and amount.
		private static string[] RewardItems()
		{
			// Each entry joins the sprite name and the label text with a space, e.g. "Gold +10";
			// the order is the one FindObjectsOfType returns.
			return Object.FindObjectsOfType<UIRewardItem>().Select(i => i.IconSprite.spriteName + " " + i.AmountLabel.text).ToArray();
		}

		[Fact]
		public void J20_AWonLevelGivesItsDropsAndFirstTimeRewards_ShownInTheDialog_SavedAndSent()
		{
			SaveReturningPlayer();
			OpenMap();
			PlayLevel("ep1_level_1");

			var drops = DropController.Instance;
			Assert.True(drops.SilverEarned > 0);
			// Assert.Subset checks that all three fixed entries are among the dialog's items,
			// which may hold more.
			Assert.Subset(RewardItems().ToHashSet(), new[] { "Gold +10", "Booster_Health x1", "Silver +" + drops.SilverEarned }.ToHashSet());
			// The 50 mastery silver is listed exactly when the win counts as mastery.
			Assert.Equal(drops.IsMastery, RewardItems().Contains("Silver +50"));
			// Expected totals are 10 first-time gold plus dropped gold (7 dropped gives 17), and
			// dropped silver plus 50 on mastery. Stamina is read now so that it can be compared
			// afterwards.
			int gold = 10 + drops.GoldEarned, silver = drops.SilverEarned + (drops.IsMastery ? 50 : 0), stamina = Progress.StaminaAmount;

			// Totals are checked only after NextButton closes the dialog.
			Run("click NextButton", "wait 1");
			Assert.Equal(gold, Progress.GoldAmount);
			Assert.Equal(silver, Progress.SilverAmount);
			Assert.True(Progress.GetConsumable(ConsumableType.StartUpHealth) >= 1);
			Assert.True(Progress.Progress["ep1_level_1"].FirstTimeRewardGiven);
			Assert.Equal(gold, ServerProgress.GoldAmount);
			// Exactly one LevelComplete call carried consumables, the first-time booster.
			Assert.Single(CallArgs("LevelComplete"), a => ((ProgressMessage.LevelCompleteData)a[0]).ConsumablesEarned.Any());
			Assert.Equal(gold, ServerProgress.GoldAmount);
			Assert.Equal(silver, ServerProgress.SilverAmount);
			Assert.Equal(stamina, ServerProgress.StaminaAmount);
		}

		[Fact]
		public void DropsFollowChancesOfZeroAndOne_ALevelsRewardsAreGivenOnce()
		{
			// Chances of 0 and 1 make the drops exact: gold always, double silver always, boosters
			// up to 2, and never stamina.
			Resources.Load<DropProfile>("DesignData/Common/DropProfile").Settings = new DropSettings
			{
				SingleSilverChance = 0, DoubleSilverChance = 1, SingleGoldChance = 1, DoubleGoldChance = 0,
				BoosterChance = 1, MaxBoosterDropCount = 2, StaminaChance = 0, MaxStaminaDropCount = 5
			};
			var level = Resources.Load<LevelScenario>("DesignData/Levels/ep1_level_1");
			// A gold score of 100, and a saved score of 50 with the first-time reward given and no
			// mastery reward, so this win pays mastery.
			level.GoldStarScore = 100;
			SaveReturningPlayer();
			var saved = new GameProgress();
			saved.LoadProgress();
			saved.AddProgress(new LevelProgressData("ep1_level_1", 50, true, false));
			saved.SaveProgress();
			OpenMap();
			PlayLevel("ep1_level_1");

			var drops = DropController.Instance;
			// At least one gold for each enemy action across the level's spawn events.
			Assert.True(drops.GoldEarned >= level.SpawnEvents.Sum(e => e.EnemyType.EnemyActionTypes.Length));
			// SilverEarned is 2 when the score was perfect and 1 otherwise.
			Assert.Equal(Scoring.Instance.IsPerfect ? 2 : 1, drops.SilverEarned);
			Assert.Equal(2, drops.BoostersEarned);
			Assert.Equal(0, drops.StaminaEarned);
			// There is no "Gold +10" because the first-time reward was already given in the save;
			// mastery silver is listed first.
			Assert.Equal(new[] { "Silver +50", "Gold +" + drops.GoldEarned, "Silver +" + drops.SilverEarned, "Booster_Health x2" }, RewardItems());
			int gold = drops.GoldEarned;
			Run("click NextButton", "wait 1");
			Assert.Equal(gold, Progress.GoldAmount);
			Assert.Equal(2, Progress.GetConsumable(ConsumableType.StartUpHealth));
			Assert.True(Progress.Progress["ep1_level_1"].MasteryRewardGiven);

			// On a replay, mastery is already marked as given, so its silver is not listed again.
			PlayLevel("ep1_level_1");
			Assert.DoesNotContain("Silver +50", RewardItems());
		}

		// A gold score saved without its mastery reward, as another device may leave it, is paid at
		// the next start.
		[Fact]
		public void AGoldScoreSavedWithoutItsMasteryRewardIsPaidAtTheNextStart()
		{
			SaveReturningPlayer();
			var saved = new GameProgress();
			saved.LoadProgress();
			// Score 300 is saved with the first-time reward given and mastery not given.
			saved.AddProgress(new LevelProgressData("ep1_level_1", 300, true, false));
			saved.SaveProgress();
			OpenMap();

			// Opening the map alone pays the 50 silver and sets the flag, without the level being
			// played.
			Assert.True(Progress.Progress["ep1_level_1"].MasteryRewardGiven);
			Assert.Equal(50, Progress.SilverAmount);
		}
	}
}
