/*
 * Checks when the rate prompt appears on the map after a won level and what rating gives.
 * ReturnFromWonLevel sets the won-level flag and loads the map directly, without playing; only the
 * sixth-level test plays its fight through WinLevel. The tests expect the prompt after level 6 and
 * level 10 but not after level 5. They also expect it only once, even when declined, and rating
 * pays 25 gold only on the first time. The level lists feed SaveReturningPlayer so the chosen
 * level is the last won.
 */
using System.Linq;
using FatalFight;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class RateTests : MenuTest
	{
		// The first episode asks after its sixth level.
		private static readonly (string, int)[] FiveLevelsWon =
		{
			("ep1_level_1", 100), ("ep1_level_2", 100), ("ep1_level_3", 100), ("ep1_level_4", 100), ("ep1_level_5", 100)
		};

		/// <summary>
		/// These are the five levels plus ep1_level_6, so the sixth level counts as the last won.
		/// </summary>
		private static readonly (string, int)[] SixLevelsWon = FiveLevelsWon.Append(("ep1_level_6", 100)).ToArray();

		// Back on the map after a won level, as the combat scene leaves it.
		private void ReturnFromWonLevel()
		{
			// Setting this flag stands in for the combat scene reporting a win before the map
			// loads.
			InGameData.Instance.IsLastLevelHasBeenComplete = true;
			SceneManager.LoadScene("Map");
			Run("wait 1");
		}

		private static int Gold
		{
			get { return InGameData.Instance.Progress.PlayerProgress.GoldAmount; }
		}

		// The sixth level also opens a skill: the skill selector shows it first and the prompt waits
		// until the selector closes.
		[Fact]
		public void J06_RatePromptComesAfterItsLevelAndRatingGivesItsGoldOnce()
		{
			SaveReturningPlayer(FiveLevelsWon);
			OpenMap();

			// The skill selector with the tornado comes first, with no skill tutorial and no
			// prompt yet.
			WinLevel("ep1_level_6");
			Assert.Equal(MainMenuController.MainMenuState.Skills, Menu.MenuState);
			Assert.Equal(new[] { "tornado" }, HighlightedSkills());
			Assert.Null(Object.FindObjectOfType<SkillTutorialDialog>());
			Assert.Null(Object.FindObjectOfType<DoYouLikeGameDialog>());

			Run("click CloseButton", "wait 0.5");
			Assert.NotNull(Object.FindObjectOfType<DoYouLikeGameDialog>());
			int gold = Gold;

			Run("click YesButton", "wait 0.2", "click RateNowButton", "wait 0.2");
			Assert.Equal(gold + 25, Gold);
			Assert.True(InGameData.IsRated);
			Assert.StartsWith("market://", Application.lastOpenedURL);
			Assert.Equal("25", GameHost.FindActive("ItemReceivedPopup(Clone)").GetComponent<ItemRecievedDialog>().CountLabel.text);

			// Rating again through the feedback button pays no more gold and shows no popup.
			Run("click ItemReceivedPopup(Clone)", "wait 1", "click FeedbackButton", "wait 0.2", "click YesButton", "wait 0.2", "click RateNowButton", "wait 0.2");
			Assert.Equal(gold + 25, Gold);
			Assert.Null(GameHost.FindActive("ItemReceivedPopup(Clone)"));
		}

		[Fact]
		public void J06_PromptShowsOnceForItsLevelEvenWhenDeclined()
		{
			SaveReturningPlayer(SixLevelsWon);
			OpenMap();
			ReturnFromWonLevel();
			// Declining closes the prompt without rating, and reloading the map must not show it
			// again.
			Run("click NoButton", "wait 0.2");
			Assert.Null(Object.FindObjectOfType<DoYouLikeGameDialog>());
			Assert.False(InGameData.IsRated);

			SceneManager.LoadScene("Map");
			Run("wait 1");

			Assert.Null(Object.FindObjectOfType<DoYouLikeGameDialog>());
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
		}

		// The tenth level is the last won though its name sorts before the ninth's.
		[Fact]
		public void J06_PromptAlsoFollowsTheTenthLevel()
		{
			// Names run from ep1_level_1 to ep1_level_10; as text "ep1_level_10" sorts before
			// "ep1_level_9", yet level 10 must still count as the last won.
			SaveReturningPlayer(Enumerable.Range(1, 10).Select(i => ("ep1_level_" + i, 100)).ToArray());
			OpenMap();

			ReturnFromWonLevel();

			Assert.NotNull(Object.FindObjectOfType<DoYouLikeGameDialog>());
		}

		[Fact]
		public void J06_NoPromptAfterALevelThatIsNotOneOfItsLevels()
		{
			SaveReturningPlayer(FiveLevelsWon);
			OpenMap();

			ReturnFromWonLevel();

			Assert.Null(Object.FindObjectOfType<DoYouLikeGameDialog>());
			// The map clears the won-level flag even when no prompt follows.
			Assert.False(InGameData.Instance.IsLastLevelHasBeenComplete);
		}
	}
}
