/*
 * Displays one currency shop item as a grid tab and starts its purchase. Initialize hides tabs for
 * special items already owned; otherwise it fills name, sprite, count, price and background and
 * staggers the appear tween by grid index. Action asks for confirmation on gold or silver prices
 * and calls Shop.BuyItem. OnPurchaseDone hides special tabs once bought. For failed in-game
 * currency purchases it shows the no-money notice and then opens the matching currency tab.
 */
using FatalFight.Shop;
using UnityEngine;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UniversalLib;

namespace FatalFight.Shop
{
	public class MainShopItemTab : MonoBehaviour, IItemTab
	{
		public UILabel LabelCount;
		public UISprite ItemSprite;
		public UILabel LabelPrice;
		public UILabel LabelName;
		public UISprite TimerSprite;
		public UILabel TimerLabel;
		public UISprite Back;
		private int timer;
		private bool faceBookTab;
		public Shop Shop;
		public string BackNormal;
		public string BackFacebook;

		private ItemStatus _status;

		public int AppearTweenGroup = 8;
		public float AppearDelayPerIndex = 0.1f;

		public GameObject GameObject { get { return gameObject; } }

		public ShopItem Item { get; set; }

		public ItemStatus Status
		{
			set
			{
				// Statuses other than None and Wait leave visibility as it was, but they still
				// refresh the background and are stored.
				if( value == ItemStatus.None )
				{
					LabelPrice.gameObject.SetActive( true );
					LabelName.gameObject.SetActive( true );
					TimerSprite.gameObject.SetActive( false );
					TimerLabel.gameObject.SetActive( false );
				}

				if( value == ItemStatus.Wait )
				{
					LabelPrice.gameObject.SetActive( false );
					LabelName.gameObject.SetActive( false );
					TimerSprite.gameObject.SetActive( true );
					TimerLabel.gameObject.SetActive( true );
				}

				SetBack();

				_status = value;
			}
			get { return _status; }
		}

		private bool SpecialItemInit( ShopItem item )
		{
			// && binds tighter than ||, so this hides RemoveAds when ads are disabled, or
			// GoldMedal when lives are infinite.
			if( item.Name == "RemoveAds" && AdController.IsAdsDisabled
				|| item.Name == "GoldMedal" && InGameData.Instance.Progress.PlayerProgress.InfinityLives )
			{
				gameObject.SetActive( false );
				return true;
			}
			if( item.Name == "Facebook" && InGameData.Instance.Progress.PlayerProgress.InfinityLives )
			{
				gameObject.SetActive( false );
				return true;
			}
			return false;
		}

		public void Initialize( ShopItem item, ItemStatus status, int indexInGrid )
		{
			if( SpecialItemInit( item ) )
				return;

			LabelName.text = Localization.Get( item.NameKey );
			ItemSprite.spriteName = item.SpriteName;

			// The cast requires a MainShopItem. A count of 5 shows as x5, and 1 or less hides the
			// label.
			var amount = ((MainShopItem)item).ProductAmount;
			if( amount > 1 )
			{
				LabelCount.text = "x" + ((MainShopItem)item).ProductAmount;
				LabelCount.enabled = true;
			}
			else
				LabelCount.enabled = false;

			SetCost( item );

			if( item is MainShopItem )
				faceBookTab = ((MainShopItem)item).FacebookBack;
			else
				faceBookTab = false;
			SetBack();

			foreach( var tweener in GetComponentsInChildren<UITweener>( true ) )
			{
				if( tweener.tweenGroup == AppearTweenGroup )
				{
					// Index 3 with 0.1 seconds per index starts the appear tween after 0.3
					// seconds.
					tweener.delay = indexInGrid * AppearDelayPerIndex;
					tweener.ResetToBeginning();
					tweener.PlayForward();
				}
			}
		}

		[UsedImplicitly]
		public void Action()
		{
			// Taps are ignored unless the tab is idle.
			if( Status == ItemStatus.None )
			{
				Analytics.LogButton( "Currency shop", "Buy " + Item.Name );
				if( Item.Name == "Facebook" )
				{
					AskFriendsForHelp();
				}
				else if( Item.CostType == ConsumableType.IngameCurrencySilver || Item.CostType == ConsumableType.IngameCurrencyGold )
				{
					// Gold and silver prices need confirmation before buying; other cost types buy
					// at once.
					var priceString = Item.Cost + (Item.CostType == ConsumableType.IngameCurrencyGold ? "[g]" : "[ss]");
					var msg = string.Format( Localization.Get( "shop_purchase_question" ), Localization.Get( Item.NameKey ), priceString );
					DialogUtility.ShowPopup( msg, () =>
					{
						Shop.BuyItem( Item, OnPurchaseDone );
					}, twoButtons: true );
				}
				else
				{
					Shop.BuyItem( Item, OnPurchaseDone );
				}
			}
		}

		private void PurchaseSpecialDone(bool success)
		{			
			if (Item.Name == "RemoveAds" || Item.Name == "GoldMedal")
				{
					if (success)
						gameObject.SetActive(false);
				}
		}

		private void OnPurchaseDone( bool success )
		{
			PurchaseSpecialDone (success);
			// Real-money failures end here without the no-money notice.
			if(success || Item.CostType == ConsumableType.CurrencyPurchase)
				return;
			Shop.ShowNoMoneyNotification (Item.CostType, () =>
				{
					if (Item.CostType == ConsumableType.IngameCurrencyGold)
						Shop.ChangeItemType (ItemType.IngamePurchaseGold);
					if (Item.CostType == ConsumableType.IngameCurrencySilver)
						Shop.ChangeItemType (ItemType.IngamePurchaseSilver);	
				});		
		}

		private void SetBack()
		{
			if( faceBookTab )
				Back.spriteName = BackFacebook;
			else
				Back.spriteName = BackNormal;
		}

		private void Start()
		{
		}

		private void SetCost( ShopItem item )
		{
			var cornerSprite = string.Empty;

			switch(item.CostType)
			{
				case ConsumableType.IngameCurrencyGold:
					cornerSprite = " [g]";
					break;
				case ConsumableType.IngameCurrencySilver:
					cornerSprite = " [ss]";
					break;
			}

			if( item.CostType == ConsumableType.CurrencyPurchase )
			{
				// Real-money items show the regional store price. Other items show the cost
				// followed by the currency marker, or by nothing for cost types without one.
				LabelPrice.text = BillingController.Instance.GetProductPriceForCurrentReginon( item.Product );
			}
			else LabelPrice.text = item.Cost + cornerSprite;
		}

		public IItemTab DeselectThis()
		{
			return this;
		}

		public void AskFriendsForHelp()
		{
		}
	}
}
