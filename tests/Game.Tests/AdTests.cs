/*
 * Plays a level through the host and clicks its buttons to check when a video ad appears, after a
 * failed level and on pause, by the placements Advertisement lists as shown and the dialog that is
 * active afterwards.
 */
using Host;
using UniversalLib;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
	public class AdTests : CombatTest
	{
		// The first death in a row offers a pack instead; from the second one a video ad comes first,
		// then the lose dialog.
		[Fact]
		public void J48_TheSecondFailInARowShowsAVideoAdThenTheLoseDialog()
		{
			// Nothing is pressed during the level, so the wait ends when Global.IsGameOver turns
			// true, within the frame cap.
			StartLevel("ep1_level_1");
			FramesUntil(() => Global.IsGameOver, 3000);
			Run("wait 3");
			// Three seconds after the first game over, no placement has been shown and the offer
			// dialog is open instead.
			Assert.Empty(Advertisement.ShownPlacements);
			Assert.NotNull(GameHost.FindActive("SpecialOffersDialog(Clone)"));

			// Closing the offer leads on to Retry, and the same level is played the same way to
			// make the second fail in a row.
			Run("click CloseButton", "wait 1", "click RetryButton", "wait 2", "click PlayButton", "wait 1");
			FramesUntil(() => Global.IsGameOver, 3000);
			Run("wait 3");

			Assert.Equal(new[] { "videoAds" }, Advertisement.ShownPlacements);
			// The ad also sends one analytics event, matched by its exact hit text.
			Assert.Contains("event: Ad/Unity ad shown//0", GoogleAnalyticsV4.instance.Hits);
			Assert.NotNull(GameHost.FindActive("LoseDialogContainer(Clone)"));
		}

		[Fact]
		public void APauseShowsAnAdUnlessAdsAreRemovedOrOneWasShownWithinThreeMinutes_ThePauseScreenFollowsEither()
		{
			StartLevel("ep1_level_1");
			// The list is changed in memory only, without a save, and the pause reads it each
			// time, so adding or removing the package takes effect at once.
			var purchased = InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems;
			purchased.Add(IngameCurrencyPurchase.PKG_REMOVE_ADS);
			Run("click PauseButton", "wait 0.5");
			Assert.Empty(Advertisement.ShownPlacements);
			Assert.NotNull(GameHost.FindActive("PauseScreen(Clone)"));

			purchased.Remove(IngameCurrencyPurchase.PKG_REMOVE_ADS);
			Run("click ResumeButton", "wait 0.5", "click PauseButton", "wait 0.5");
			Assert.Single(Advertisement.ShownPlacements);
			Assert.NotNull(GameHost.FindActive("PauseScreen(Clone)"));

			// A second pause only seconds after the first leaves the count at one, because the
			// three-minute spacing holds the ad back.
			Run("click ResumeButton", "wait 0.5", "click PauseButton", "wait 0.5");
			Assert.Single(Advertisement.ShownPlacements);
			Assert.NotNull(GameHost.FindActive("PauseScreen(Clone)"));
		}
	}
}
