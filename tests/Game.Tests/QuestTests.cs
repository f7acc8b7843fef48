/*
 * Follows the day's quests and the weekly reward through the map. Quests are handed out on the
 * first login of a day, counted from IncProgress reports, shown as one row per difficulty in the
 * quests dialog, and paid out when a done row is clicked or TakeReward is called. The helpers set
 * up the stored state: SaveQuests stores today's quests and counts, and NextDay moves the stored
 * hand-out time back a day. Row finds a difficulty's row, and Owned reads a consumable count.
 * Progress saved by the game is checked by loading a fresh GameProgress.
 */
using System;
using System.Linq;
using FatalFight.GUI;
using Host;
using QuestAndEvents;
using UniversalLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The day's quests as the program joins them: handed out once a day, counted from what combat
	// reports, shown in the quests dialog of the map, where a done quest's reward is taken.
	public class QuestTests : MenuTest
	{
		private static UIRewardItem Row(QuestDifficulty difficulty)
		{
			// A row object is named by its difficulty plus "Quest", for example "EasyQuest". The
			// result is null once the row is gone, as after its reward was taken.
			var row = GameHost.FindActive(difficulty + "Quest");
			return row == null ? null : row.GetComponent<UIRewardItem>();
		}

		private static int Owned(ConsumableType type)
		{
			return InGameData.Instance.Progress.PlayerProgress.GetConsumable(type);
		}

		// Today's quests were handed out before: these, with these counts (saved as the game saves them).
		private static void SaveQuests(params (string Name, int Count)[] quests)
		{
			// Quest names become dictionary keys, so passing the same name twice would make
			// ToDictionary throw.
			EncryptedPlayerPrefs.SetObject("QuestProgress", quests.ToDictionary(q => q.Name, q => q.Count));
		}

		// A day passes, as the debug panel's day button makes it.
		private static void NextDay()
		{
			// Moving the stored hand-out time one day back makes the next check treat it as a new
			// day.
			EncryptedPlayerPrefs.SetObject("getQuestTime", EncryptedPlayerPrefs.GetObject<DateTime>("getQuestTime").AddDays(-1));
		}

		[Fact]
		public void J41_TheDaysQuestsShowAtItsFirstLogin_AWonLevelMeetsTheEasyOne_ItsRewardIsTakenInTheDialog()
		{
			// No level is won, and deleting the stored time makes this the day's first login, so
			// the quests dialog opens on its own.
			SaveReturningPlayer();
			EncryptedPlayerPrefs.DeleteKey("getQuestTime");
			OpenMap();
			Assert.Equal(MainMenuController.MainMenuState.QuestDialog, Menu.MenuState);
			Assert.Equal("0/" + QuestSystem.AvailableQuests[QuestDifficulty.Hard].MaxProgress, Row(QuestDifficulty.Hard).AmountLabel.text);
			Assert.False(QuestSystem.FirstLogin);
			Run("click CloseButton", "wait 0.5");

			// Winning level 1 is expected to fully meet the easy quest.
			WinLevel("ep1_level_1");
			var easy = QuestSystem.AvailableQuests[QuestDifficulty.Easy];
			Assert.True(QuestSystem.RewardAvailable);
			Run("click QuestsButton", "wait 0.5");
			Assert.Equal(easy.MaxProgress + "/" + easy.MaxProgress, Row(QuestDifficulty.Easy).AmountLabel.text);
			// The modifier sprite marks a done quest; the medium quest is not done and stays
			// unmarked.
			Assert.True(Row(QuestDifficulty.Easy).ModifierSprite.gameObject.activeSelf);
			Assert.Equal(easy.Reward.SpriteName, Row(QuestDifficulty.Easy).IconSprite.spriteName);
			Assert.False(Row(QuestDifficulty.Medium).ModifierSprite.gameObject.activeSelf);

			ConsumableType reward = easy.Reward.TypeConsumable;
			int owned = Owned(reward);
			// Clicking the done row gives exactly one of its reward and removes only the easy row.
			Run("click EasyQuest", "wait 0.5");
			Assert.Equal(owned + 1, Owned(reward));
			Assert.NotNull(GameHost.FindActive("ItemReceivedPopup(Clone)"));
			Assert.Null(Row(QuestDifficulty.Easy));
			Assert.NotNull(Row(QuestDifficulty.Medium));
			Assert.False(QuestSystem.RewardAvailable);
		}

		[Fact]
		public void J41_TheWeeklyRewardIsTakenInTheDialogOnceADay_TheMarkClearsUntilTheNextDay()
		{
			SaveReturningPlayer();
			OpenMap();
			// The notify mark is shown while the weekly reward is available.
			Assert.True(MapGuiController.Instance.QuestNotify.activeSelf);
			int gold = Owned(ConsumableType.Gold);

			Run("click QuestsButton", "wait 0.5", "click WeeklyReward", "wait 0.5");
			Assert.Equal(gold + 1, Owned(ConsumableType.Gold));
			Assert.Null(GameHost.FindActive("WeeklyReward"));
			Run("click CloseButton", "wait 0.5", "click CloseButton", "wait 0.5");
			Assert.False(MapGuiController.Instance.QuestNotify.activeSelf);
			// The day taken is stored: the week read again still has it taken.
			WeeklyRewardSystem.Instance.Start();
			Assert.Null(WeeklyRewardSystem.Instance.TakeReward());

			// The debug panel's day button.
			MapGuiController.Instance.IncDayWeeklyReward();
			Run("click QuestsButton", "wait 0.5", "click CloseButton", "wait 0.5");
			Assert.True(MapGuiController.Instance.QuestNotify.activeSelf);
			int slowTime = Owned(ConsumableType.SlowTime);
			Run("click QuestsButton", "wait 0.5", "click WeeklyReward", "wait 0.5");
			Assert.Equal(slowTime + 1, Owned(ConsumableType.SlowTime));
			Assert.Equal(gold + 1, Owned(ConsumableType.Gold));
		}

		[Fact]
		public void Counting_ProgressGoesToTheQuestsOfTheReportedKindAndName_AQuestIsDoneAtItsGoal()
		{
			SaveReturningPlayer();
			// Reading them back, these three become the easy, medium and hard quests, each
			// starting at 0.
			SaveQuests(("quest_win_mob_level", 0), ("quest_use_frost_ray", 0), ("quest_use_boosters", 0));
			StartLevel();
			var win = QuestSystem.AvailableQuests[QuestDifficulty.Easy];
			var skill = QuestSystem.AvailableQuests[QuestDifficulty.Medium];
			var boosters = QuestSystem.AvailableQuests[QuestDifficulty.Hard];

			// Only the frost_ray report matches a quest; the timed win, the tornado and the combo
			// count for none of these three.
			QuestSystem.IncProgress(QuestType.WinTypeGame, "timed");
			QuestSystem.IncProgress(QuestType.UseTypeSkill, "tornado");
			QuestSystem.IncProgress(QuestType.UseTypeSkill, "frost_ray");
			QuestSystem.IncProgress(QuestType.UseCombo);
			Assert.Equal(0, win.CountProgress);
			Assert.Equal(1, skill.CountProgress);
			Assert.Equal(0, boosters.CountProgress);

			// The boosters quest stays incomplete until MaxProgress reports, and a further report
			// does not push the count past its goal.
			for (int i = 0; i < boosters.MaxProgress; i++)
			{
				Assert.False(boosters.CanBeCompleted);
				QuestSystem.IncProgress(QuestType.UseBooster, string.Empty);
			}
			Assert.True(boosters.CanBeCompleted);
			QuestSystem.IncProgress(QuestType.UseBooster, string.Empty);
			Assert.Equal(boosters.MaxProgress, boosters.CountProgress);

			// Winning the fight meets the easy quest, while the skill quest stays at 1 and is not
			// done.
			PlayUntil(() => Global.IsLevelComplete);
			Assert.True(win.CanBeCompleted);
			Assert.False(skill.CanBeCompleted);
		}

		[Fact]
		public void Reward_IsGivenOnceForADoneQuest_AndNoneForAQuestNotDone()
		{
			var quest = Resources.Load<Quest>("DesignData/Quests/quest_kill_enemies");
			SaveReturningPlayer();
			// The quest is saved one report short of its goal, so a single Kill completes it.
			SaveQuests((quest.name, quest.MaxProgress - 1));
			OpenMap();
			ConsumableType reward = quest.Reward.TypeConsumable;
			int owned = Owned(reward);

			// The reward is refused before the goal, paid once when the goal is reached, refused
			// again afterwards, and the one item is saved.
			Assert.False(QuestSystem.TakeReward(QuestDifficulty.Easy));
			QuestSystem.IncProgress(QuestType.Kill);
			Assert.True(QuestSystem.TakeReward(QuestDifficulty.Easy));
			Assert.False(QuestSystem.TakeReward(QuestDifficulty.Easy));
			Assert.Equal(owned + 1, Owned(reward));
			var saved = new GameProgress();
			saved.LoadProgress();
			Assert.Equal(owned + 1, saved.PlayerProgress.GetConsumable(reward));
		}

		[Fact]
		public void NewDay_HandsOutNewQuestsWithNoProgress_TheSameDayKeepsItsQuestsAndCounts()
		{
			SaveReturningPlayer();
			EncryptedPlayerPrefs.DeleteKey("getQuestTime");
			OpenMap();
			Run("click CloseButton", "wait 0.5");
			var easy = QuestSystem.AvailableQuests[QuestDifficulty.Easy];
			var hard = QuestSystem.AvailableQuests[QuestDifficulty.Hard];
			// The easy quest is filled and its reward taken, and the hard quest is raised by 1.
			QuestSystem.IncProgress(easy.Condition, easy.MaxProgress, true);
			QuestSystem.TakeReward(QuestDifficulty.Easy);
			QuestSystem.IncProgress(hard.Condition, 1, true);

			// The same day the quests stay as they are.
			Run("click QuestsButton", "wait 0.5");
			Assert.Null(Row(QuestDifficulty.Easy));
			Assert.Equal("1/" + hard.MaxProgress, Row(QuestDifficulty.Hard).AmountLabel.text);
			Run("click CloseButton", "wait 0.5");

			// On the next day every difficulty shows 0 progress again, including the easy row that
			// had been removed.
			NextDay();
			Run("click QuestsButton", "wait 0.5");
			foreach (QuestDifficulty difficulty in Enum.GetValues(typeof(QuestDifficulty)))
			{
				Assert.Equal("0/" + QuestSystem.AvailableQuests[difficulty].MaxProgress, Row(difficulty).AmountLabel.text);
			}
		}
	}
}
