/*
 * Plays the map's shops by clicking objects by name, against an in-process Server and a store that
 * declines every purchase these tests make, including one marked paid. After each step the tests
 * check the device progress, the server's copy of it and the calls the server received. Each test
 * saves a returning player with a wallet and owned items through SavePlayer, then opens the map.
 * The wait steps give popups, shop transitions and batched server calls time to finish before the
 * checks.
 */
using System;
using System.Linq;
using FatalFight.Shop;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UniversalLib;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
	// The shops as the player opens them on the map, with the server's stand-in in-process and the store's
	// stand-in, which declines what no test marked paid.
	public class ShopTests : ServerMenuTest
	{

		private static string PopupText
		{
			// Text of the first PopupController found; tests compare it with localized strings
			// such as purchase_rejected.
			get { return Object.FindObjectOfType<PopupController>().TextLabel.text; }
		}

		// The parts the customization shop's model wears.
		private static string[] ModelParts()
		{
			// Names of the skinned meshes under the shop's model; an empty array means nothing
			// extra is worn.
			return Object.FindObjectOfType<CustomizationShop>().GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.name).ToArray();
		}

		private static CustomizationShopItems Items
		{
			get { return Progress.CustomizeationShopItems; }
		}

		[Fact]
		public void J35_AnItemBoughtForSilverIsOwnedWornAndToldToTheServer_WithoutTheGoldTheMainShopOpens()
		{
			SavePlayer(100, 500);
			OpenMap();

			Run("click CustomizeShopButton", "wait 0.5", "click BodyTab", "click body_17/Action", "wait 0.5", "click YesButton", "wait 0.5");
			// 500 silver becomes 200, so Body_17 costs 300 silver, and the 100 gold is untouched.
			Assert.Equal(200, Progress.SilverAmount);
			Assert.Contains(IngameCurrencyPurchase.Body_17, Progress.CustomizeationShopItems.PurchasedItems);
			Assert.Equal(IngameCurrencyPurchase.Body_17, Progress.CustomizeationShopItems.GetItem(ItemType.Body));
			Assert.NotNull(GameHost.FindActive("ItemReceivedPopup(Clone)"));
			// The server already holds the purchase when the popup shows, so the purchase was sent
			// without a later sync.
			Assert.Equal(200, ServerProgress.SilverAmount);
			Assert.Contains(IngameCurrencyPurchase.Body_17, ServerProgress.CustomizeationShopItems.PurchasedItems);

			Run("click ItemReceivedPopup(Clone)", "wait 1", "click CharactersTab", "click girl/Action");
			// The girl is too costly for 100 gold. The no-money popup shows first, then after 1.5
			// s the main shop opens on its Gold tab.
			Assert.NotNull(GameHost.FindActive("NoMoneyPopup(Clone)"));
			Run("wait 1.5");
			Assert.Equal(MainMenuController.MainMenuState.HealthShop, Menu.MenuState);
			Assert.Equal(ItemType.Gold, Object.FindObjectOfType<MainShopDialog>().StartType);
			Assert.Equal(100, Progress.GoldAmount);
			Assert.DoesNotContain(IngameCurrencyPurchase.Purchase_Character_Girl, Progress.CustomizeationShopItems.PurchasedItems);
		}

		[Fact]
		public void J36_OwnedItemIsPreviewedEquippedAndUnequippedOnTheModel_EachCharacterKeepsItsSet_SavedAndSent()
		{
			SavePlayer(0, 0, new[] { IngameCurrencyPurchase.Body_17, IngameCurrencyPurchase.Purchase_Character_Girl });
			OpenMap();

			// Clicking the item itself only previews it: the model wears Body_17 while nothing is
			// equipped.
			Run("click CustomizeShopButton", "wait 0.5", "click BodyTab", "click body_17", "wait 0.1");
			Assert.Equal(new[] { "Body_17" }, ModelParts());
			Assert.Null(Items.GetItem(ItemType.Body));

			// The Action button toggles the item: the first click equips it, the second takes it
			// off the model and the progress.
			Run("click body_17/Action", "wait 0.1");
			Assert.Equal(IngameCurrencyPurchase.Body_17, Items.GetItem(ItemType.Body));
			Assert.Equal(new[] { "Body_17" }, ModelParts());
			Run("click body_17/Action", "wait 0.1");
			Assert.Null(Items.GetItem(ItemType.Body));
			Assert.Empty(ModelParts());

			// Body_17 goes back on for the monk before switching. The girl then starts with her
			// own empty set.
			Run("click body_17/Action", "click CharactersTab", "click girl/Action", "wait 0.1");
			Assert.Equal(IngameCurrencyPurchase.Purchase_Character_Girl, Items.CurrentChatacter);
			Assert.Null(Items.GetItem(ItemType.Body));
			Assert.Empty(ModelParts());

			Run("click monk/Action", "wait 0.5");
			Assert.Equal(IngameCurrencyPurchase.Monk, Items.CurrentChatacter);
			// Back to the monk, his Body_17 returns and the server holds it too.
			Assert.Equal(new[] { "Body_17" }, ModelParts());
			Assert.Equal(IngameCurrencyPurchase.Body_17, ServerProgress.CustomizeationShopItems.GetItem(ItemType.Body));

			// Quitting writes the progress; loading a fresh GameProgress reads what was saved, not
			// what is in memory.
			Run("click ExitButton", "quit");
			var saved = new GameProgress();
			saved.LoadProgress();
			Assert.Equal(IngameCurrencyPurchase.Body_17, saved.PlayerProgress.CustomizeationShopItems.GetItem(ItemType.Body));
			Assert.Empty(saved.PlayerProgress.CustomizeationShopItems.EquipedCharacterItems[IngameCurrencyPurchase.Purchase_Character_Girl]);
		}

		[Fact]
		public void J37_GateKeyAndGoldPackGoToTheStoreWhichDeclines_LivesForGoldAreTakenGrantedAndSent()
		{
			SavePlayer(100, 40, null, ("ep1_level_1", 300), ("ep1_level_2", 300), ("ep1_level_3", 200), ("ep1_level_4", 200), ("ep1_level_5", 200), ("ep1_level_6", 100),
				("ep1_level_7", 0), ("ep1_level_8", 0), ("ep1_level_9", 0), ("ep1_level_10", 0));
			OpenMap();
			Assert.Equal("40", GameHost.FindActive("MapGui(Clone)/Silver/Count").GetComponent<UILabel>().text);
			Run("click Silver", "wait 0.5");
			Assert.Equal(Localization.Get("main_shop_silver"), GameHost.FindActive("MainShopDialog(Clone)/Title").GetComponent<UILabel>().text);
			Run("click CloseButton", "wait 0.5");

			Run("click ep1_gate", "wait 0.5", "click shop_gate_key", "wait 0.5");
			// The gate key goes to the store, which declines, so the gate stays shut.
			Assert.Equal(Localization.Get("purchase_rejected"), PopupText);
			Assert.False(Selector("ep1_gate").GetComponent<Gate>().IsOpened);

			Run("click YesButton", "click CloseButton", "wait 0.5", "click Medal", "wait 0.5", "click LivesTab", "click shop_lives_pack", "click YesButton", "wait 0.5");
			// The lives pack is paid in gold: 100 becomes 90, so it costs 10 gold, and one
			// Purchase call carries it.
			Assert.Equal(90, Progress.GoldAmount);
			Assert.Equal(10, Progress.LivesCount);
			Assert.Equal(1, Calls("Purchase"));
			Assert.Equal(90, ServerProgress.GoldAmount);
			Assert.Equal(10, ServerProgress.LivesCount);

			Run("click ItemReceivedPopup(Clone)", "wait 1", "click CloseButton", "wait 0.5", "click Gold", "wait 0.5", "click shop_gold_pack", "wait 0.5");
			Assert.Equal(Localization.Get("purchase_rejected"), PopupText);
			// The declined gold pack leaves the 90 gold and sends no real-purchase call.
			Assert.Equal(90, Progress.GoldAmount);
			Assert.Equal(0, Calls("RegisterRealPurchase"));
		}

		[Fact]
		public void J38_OfferShowsOnALaterStartWithItsCountdown_BuyingGoesToTheStoreWhichDeclines()
		{
			SavePlayer(0, 0);
			// Marks this start as a later one, so the special offer opens on its own after start.
			PlayerPrefs.SetString(SpecialOfferController.NotFirstStart, "1");
			GameHost.Start();
			Run("wait 2");

			var offer = Object.FindObjectOfType<SpecialOffersDialog>();
			Assert.NotNull(offer);
			// The countdown reads two-digit minutes and seconds, and time is left on it.
			Assert.Matches(@"^\d\d:\d\d$", GameHost.FindActive("Countdown/Time").GetComponent<UILabel>().text);
			Assert.NotEqual("00:00", GameHost.FindActive("Countdown/Time").GetComponent<UILabel>().text);

			Run("click BuyButton", "wait 0.5");
			Assert.Equal(Localization.Get("purchase_rejected"), PopupText);
			// After the refusal the offer dialog stays open and nothing is granted or registered.
			Assert.NotNull(SpecialOffersDialog.Instance);
			Assert.Equal(0, Progress.GoldAmount);
			Assert.DoesNotContain(IngameCurrencyPurchase.WalletOfferPurchased, Progress.CustomizeationShopItems.PurchasedItems);
			Assert.Equal(0, Calls("RegisterRealPackPurchase") + Calls("RegisterRealPurchase"));

			var pack = offer.GetComponentInChildren<UILabel>().text;
			Run("click YesButton", "click CloseButton", "wait 0.5", "click PlayButton", "wait 1", "click Stamina", "wait 0.5");
			// Reopened from the stamina counter, the offer shows the same pack text as at start.
			Assert.Equal(pack, SpecialOffersDialog.Instance.GetComponentInChildren<UILabel>().text);
		}

		[Fact]
		public void J39_RestoreAsksTheStoreWhichRestoresNothingAndNothingIsGranted()
		{
			SavePlayer(0, 0);
			OpenMap();
			Assert.True(BillingController.Instance.IsInitialized);

			bool? restored = null;
			InGameData.Instance.Progress.RestoreProducts(result => restored = result);
			Run("wait 1");

			// The callback reports true although the store restored nothing, and nothing is
			// granted.
			Assert.True(restored);
			Assert.Empty(BillingController.Instance.RestoredProducts);
			Assert.Empty(Progress.RestoredProducts);
			Assert.False(Progress.InfinityLives);
			Assert.False(AdController.IsAdsDisabled);
		}

		[Fact]
		public void J49_RemoveAdsGoesThroughThePopupAndTheGoldShopToTheStore_DeclinedTheAdsStay()
		{
			SavePlayer(0, 0);
			OpenMap();

			// The remove-ads popup's shop button opens the main shop on its Gold tab.
			Run("click RemoveAdsButton", "wait 0.5", "click ShopButton", "wait 0.5");
			Assert.Equal(ItemType.Gold, Object.FindObjectOfType<MainShopDialog>().StartType);
			Run("click NoAdsButton", "wait 0.5");

			// Declined, the ads stay on and both remove-ads buttons remain.
			Assert.False(AdController.IsAdsDisabled);
			Assert.NotNull(GameHost.FindActive("NoAdsButton"));
			Assert.Equal(0, Calls("RegisterRealPurchase"));
			Run("click CloseButton", "wait 0.5");
			Assert.NotNull(GameHost.FindActive("RemoveAdsButton"));
		}

		[Fact]
		public void NotEnoughMoneyTakesNothing_AnOwnedItemIsNotPaidTwice_APackOfLivesSellsAgain()
		{
			SavePlayer(25, 0, new[] { IngameCurrencyPurchase.Body_17 });
			OpenMap();
			var results = new System.Collections.Generic.List<BillingController.PurchaseResult>();

			// 25 gold: the girl fails for lack of currency. The owned Body_17 succeeds without
			// payment. Each lives pack costs 10, so 25 becomes 15 and then 5, and the third pack
			// fails at 5.
			BillingController.Instance.Purchase(IngameCurrencyPurchase.Purchase_Character_Girl, results.Add);
			BillingController.Instance.Purchase(IngameCurrencyPurchase.Body_17, results.Add);
			BillingController.Instance.Purchase(IngameCurrencyPurchase.Lives_Pack_1, results.Add);
			BillingController.Instance.Purchase(IngameCurrencyPurchase.Lives_Pack_1, results.Add);
			BillingController.Instance.Purchase(IngameCurrencyPurchase.Lives_Pack_1, results.Add);
			Run("wait 0.5");

			Assert.Equal(new[] { BillingController.PurchaseResult.NotEnoughCurrency, BillingController.PurchaseResult.Success,
				BillingController.PurchaseResult.Success, BillingController.PurchaseResult.Success, BillingController.PurchaseResult.NotEnoughCurrency }, results);
			Assert.Equal(5, Progress.GoldAmount);
			Assert.Equal(0, Progress.SilverAmount);
			// Helmet_1 comes before Body_17, so it was there before SavePlayer added Body_17, and
			// the owned Body_17 is not added again.
			Assert.Equal(new[] { IngameCurrencyPurchase.Helmet_1, IngameCurrencyPurchase.Body_17 }, Progress.CustomizeationShopItems.PurchasedItems.Where(p => p != IngameCurrencyPurchase.Monk));
			// Only the two paid lives packs send a Purchase call; the owned item sends none.
			Assert.Equal(2, Calls("Purchase"));
			Assert.Equal(5, ServerProgress.GoldAmount);
			Assert.Equal(0, ServerProgress.SilverAmount);
		}

		[Fact]
		public void DeclinedOrUnsignedPurchaseGrantsNothing()
		{
			SavePlayer(0, 0);
			OpenMap();
			var results = new System.Collections.Generic.List<BillingController.PurchaseResult>();

			BillingController.Instance.Purchase(IngameCurrencyPurchase.SpecialOffer_paklon, results.Add);
			// Marked paid, the remove-ads product is still rejected, as is the unmarked offer.
			StandardPurchasingModule.TestMarkPaid("fatal_fight.remove_ads");
			BillingController.Instance.Purchase(IngameCurrencyPurchase.AD_FREE, results.Add);
			Run("wait 0.5");

			Assert.Equal(new[] { BillingController.PurchaseResult.StoreReject, BillingController.PurchaseResult.StoreReject }, results);
			Assert.Equal(0, Progress.GoldAmount);
			Assert.False(AdController.IsAdsDisabled);
			Assert.DoesNotContain(IngameCurrencyPurchase.SpecialOffer_paklon, Progress.CustomizeationShopItems.PurchasedItems);
			// A rejected purchase leaves no billing data in PlayerPrefs.
			Assert.False(PlayerPrefs.HasKey("FatalFightBillingData"));
			Assert.Equal(0, Calls("RegisterRealPurchase") + Calls("RegisterRealPackPurchase"));
		}
	}
}
