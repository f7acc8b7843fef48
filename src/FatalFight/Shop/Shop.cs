using System;
using JetBrains.Annotations;
using UnityEngine;
using UniversalLib;
using ZentaRia.Utility;

namespace FatalFight.Shop
{
	/// <summary>
	/// Shared part of the shop screens: a grid of item tabs for one item type at a time, the
	/// currency counters, the purchase through BillingController and the no-money notice. A shop
	/// opened from another shop tells that one when it closes.
	/// </summary>
	public abstract class Shop : MonoBehaviour, IStackableShopDelegate
	{
		public ItemArray Items;
		public UIWidgetContainer Grid;
		/// <summary>
		/// Inactive tab inside the grid that the other tabs are copied from.
		/// </summary>
		public GameObject TabPrefab;
		public GameObject NoMoneyPopupPrefab;

		public CountingNumbers GoldAmountLabel;
		public CountingNumbers SilverAmountLabel;
		public CountingNumbers StarsAmountLabel;

		public IStackableShopDelegate shopDelegate;

		protected ItemTypeChanger Changer;
		protected ItemType selectedItemType;

		protected virtual void Start()
		{
			Changer = new ItemTypeChanger(Items.SortedItems, Grid, TabPrefab);
		}

		/// <summary>
		/// Buys the item and tells result whether it was bought. Without enough currency the
		/// no-money notice is shown.
		/// </summary>
		public virtual void BuyItem([NotNull] ShopItem item, Action<bool> result = null)
		{
			BillingController.Instance.Purchase(item.IngamePurchaseType, res =>
			{
				switch (res)
				{
					case BillingController.PurchaseResult.Success:
						ShowRecievedPopup(item.PurchaseSpriteName);
						break;
					case BillingController.PurchaseResult.NotEnoughCurrency:
						ShowNoMoneyNotification(item.CostType);
						break;
					case BillingController.PurchaseResult.StoreReject:
						DialogUtility.ShowPopup("purchase_rejected");
						break;
				}

				UpdateCounters();
				result.SafeInvoke(res == BillingController.PurchaseResult.Success);
			});
		}

		/// <summary>
		/// Shows the no-money popup and shakes the counter of the missing currency for as long as
		/// the popup lives; onComplete runs once the popup has closed. Steam builds always name
		/// gold.
		/// </summary>
		public virtual void ShowNoMoneyNotification(ConsumableType type, Action onComplete = null)
		{
			// The popup closes itself through the main menu's dialog stack, so it goes onto that
			// stack, above this shop.
			var popupObject = MainMenuController.Instance != null
				? MainMenuController.Instance.ShowDialog(NoMoneyPopupPrefab, MainMenuController.MainMenuState.Popup, false, doNotHidePrevDialog: true)
				: NGUITools.AddChild(gameObject, NoMoneyPopupPrefab);
			var popup = popupObject.GetComponent<NoMoneyPopup>();
			popup.NoMoneyLabel.text = Localization.Get(type == ConsumableType.Gold || BuildSettings.AppVersionProfile.IsSteam ? "not_enough_gold" : "not_enough_silver");
			popup.OnCompleteAction = onComplete;

			if (type == ConsumableType.Gold)
			{
				GoldAmountLabel.ShowNoMoneyNotification(popup.Lifetime);
			}
			if (type == ConsumableType.Silver)
			{
				SilverAmountLabel.ShowNoMoneyNotification(popup.Lifetime);
			}
		}

		/// <summary>
		/// Fills the grid with the items of this type.
		/// </summary>
		public virtual void ChangeItemType(ItemType type)
		{
			selectedItemType = type;
			Changer.ChangeItemType(type);
		}

		/// <summary>
		/// A shop opened from this one has closed, and may have changed the balances.
		/// </summary>
		public void DidCloseChildShop()
		{
			UpdateCounters();
		}

		protected GameObject ShowRecievedPopup(string sprite, int amount = 0, GameObject particle = null)
		{
			return DialogUtility.ShowRecievedPopup(sprite, amount, particle);
		}

		/// <summary>
		/// Lets the counters count to the stored balances.
		/// </summary>
		private void UpdateCounters()
		{
			var progress = InGameData.Instance.Progress.PlayerProgress;
			GoldAmountLabel.Target = progress.GoldAmount;
			SilverAmountLabel.Target = progress.SilverAmount;
			if (StarsAmountLabel != null)
			{
				StarsAmountLabel.Target = PlayerProgressUtils.StarsCount;
			}
		}
	}
}
