/*
 * Runs the currency shop dialog: it opens on a start tab, buys products through the billing
 * controller, and keeps the gold and silver counters in line with the saved balances. BuyItem
 * allows one purchase at a time. On success it credits the product amount and shows a reward
 * popup, holding both counters until that popup is gone. It then applies item-specific effects,
 * records the ad-removal entry and saves. Every purchase outcome ends by animating the counters
 * toward the current balances.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using FatalFight.Shop;
using UniversalLib;
using ZentaRia.Utility;

namespace FatalFight.Shop
{
	public class MainShopDialog : Shop
	{
		public UILabel ItemTypeLabel;
		public ItemType StartType = ItemType.None;
		public GameObject AmuletTab;
		public GameObject BigTurnOffAdsContainer;
		public GameObject SmallTurnOffAdsContainer;
		public GameObject SimpleContainer;

		bool _purchaseInProcess;

		protected override void Start()
		{
			base.Start();
			Analytics.LogScreen( "Currency shop" );
			BillingController.Instance.TryInitPlatformBillingController();
			// Without in-app purchase support, the real-money tabs fall back to ItemType.None.
			if( !BuildSettings.PlatformInfo.IAPSupported )
			{
				if(StartType == ItemType.IngamePurchaseGold || StartType == ItemType.IngamePurchaseSilver)
					StartType = ItemType.None;
			}
			ChangeItemType( StartType );
			// Counters jump straight to the stored balances on opening; later changes animate.
			SetSilverAndGold( true );
		}

		public override void BuyItem( [NotNull] ShopItem item, Action<bool> result = null )
		{
			// A second request while one is pending reports false at once and leaves the first
			// untouched.
			if( _purchaseInProcess )
			{
				result.SafeInvoke( false );
				return;
			}

			_purchaseInProcess = true;
			BillingController.Instance.Purchase(item.IngamePurchaseType, res =>
			{
				_purchaseInProcess = false;
				if( res == BillingController.PurchaseResult.Success )
				{
					// Items bought here must be MainShopItem, otherwise this cast throws.
					var mainShopItem = (MainShopItem)item;
					InGameData.Instance.Progress.PlayerProgress.AddConsumable( item.ItemType, mainShopItem.ProductAmount );
					var recievedObj = ShowRecievedPopup( item.PurchaseSpriteName, mainShopItem.ProductAmount, mainShopItem.RewardParticle );
					SoundController.Instance.PlaySound( SoundControllerProfile.SoundType.Gui, 11 );
					// The counters stay paused while the reward popup exists; Unity compares a
					// destroyed object as null, which lets them run again.
					GoldAmountLabel.AllowCounting = SilverAmountLabel.AllowCounting = () => { return recievedObj == null; };
					BuySpecialItemSuccess( item );
					DisableAds();
					LiveController.Instance.ReloadData( true );
					if( result != null )
						result( true );
					InGameData.Instance.ScheduleSync();
				}
				else if( res == BillingController.PurchaseResult.NotEnoughCurrency )
				{
					if( result != null )
						result( false );
				}
				else if( res == BillingController.PurchaseResult.StoreReject )
				{
					DialogUtility.ShowPopup( "purchase_rejected", () =>
					{
						if ( result != null )
							result( false );
					} );
				}

				SetSilverAndGold( false );
				LiveController.Instance.UpdateLiveAndAmulet();
			} );
		}

		void DisableAds()
		{
			// Any successful purchase adds the ad-removal entry once, then saves.
			if( !InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains( IngameCurrencyPurchase.DisableAdsFB ) )
				InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Add( IngameCurrencyPurchase.DisableAdsFB );
			InGameData.Instance.SaveProgress();
		}

		void BuySpecialItemSuccess( [NotNull] ShopItem item )
		{
			// GoldMedal grants infinite lives and moves the dialog to the silver tab with the
			// amulet tab hidden.
			if( item.Name == "GoldMedal" )
			{
				InGameData.Instance.Progress.PlayerProgress.InfinityLives = true;
				ChangeItemType( ItemType.IngamePurchaseSilver );
				AmuletTab.SetActive( false );
			}
			if( item.Name == "Facebook" )
			{
				InGameData.Instance.Progress.PlayerProgress.AddConsumable( ConsumableType.IngameShareAdds, 1 );
			}
			InGameData.Instance.SaveProgress();
		}

		void OnEnable()
		{
			Analytics.LogScreen( "Health shop dialog" );
		}

		[UsedImplicitly]
		public void Close()
		{
			// Closing is ignored while a purchase is pending.
			if( _purchaseInProcess )
				return;

			if( MainMenuController.Instance != null )
				MainMenuController.Instance.HideDialog();
			else
				Destroy( gameObject );

			if( shopDelegate != null )
				shopDelegate.DidCloseChildShop();
		}

		public override void ChangeItemType( ItemType type )
		{
			base.ChangeItemType( type );
			ButtonItemTypeChanger.ChangeType( type );

			// For example, IngamePurchaseGold looks up the key main_shop_ingamepurchasegold.
			ItemTypeLabel.text = Localization.Get( "main_shop_" + type.ToString().ToLower() );

			// Exactly one of the three containers ends up active. Ad offers appear only on gold or
			// silver tabs, with ads enabled and off iPhone; the big container is used when the
			// special offer timer is active.
			var adsThere = !AdController.IsAdsDisabled && (type == ItemType.IngamePurchaseGold || type == ItemType.IngamePurchaseSilver) && Application.platform != RuntimePlatform.IPhonePlayer;
			var specialOfferAvailable = GetComponentInChildren<UITimeLabel>().Active;
			NGUITools.SetActive( BigTurnOffAdsContainer, adsThere && specialOfferAvailable );
			NGUITools.SetActive( SmallTurnOffAdsContainer, adsThere && !specialOfferAvailable );
			NGUITools.SetActive( SimpleContainer, !adsThere );
		}

		void SetSilverAndGold( bool instant )
		{
			if( instant )
			{
				GoldAmountLabel.SetInstant( InGameData.Instance.Progress.PlayerProgress.GoldAmount );
				SilverAmountLabel.SetInstant( InGameData.Instance.Progress.PlayerProgress.SilverAmount );
			}
			else
			{
				GoldAmountLabel.Target = InGameData.Instance.Progress.PlayerProgress.GoldAmount;
				SilverAmountLabel.Target = InGameData.Instance.Progress.PlayerProgress.SilverAmount;
			}
		}
	}
}
