using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UniversalLib;
using ZentaRia.Utility;

namespace FatalFight.Shop
{
	/// <summary>
	/// Shows one offer pack with its contents, its price and the sale countdown, and buys it through
	/// BillingController. While the dialog is open no ad is shown.
	/// </summary>
	public class SpecialOffersDialog : MonoBehaviour
	{
		public UILabel NameLabel;
		public UILabel PriceLabel;
		public UILabel SavePercentLabel;
		public UIGrid ItemsGrid;
		/// <summary>
		/// Inactive tab inside the grid that each content entry is copied from.
		/// </summary>
		public GameObject ItemTabPrefab;

		/// <summary>
		/// Set when the dialog is not on the main menu's dialog stack, so the back button is
		/// handled here.
		/// </summary>
		[System.NonSerialized]
		public bool ShouldCloseItselfOnback;

		private MainPackShopItem _targetItem;
		private bool _purchaseInProcess;

		public static SpecialOffersDialog Instance { get; private set; }

		/// <summary>
		/// Fills the dialog with the pack. The pack becomes the last opened one, whose sale the
		/// countdown shows. Without a pack the dialog closes.
		/// </summary>
		public MainPackShopItem TargetItem
		{
			set
			{
				_targetItem = value;
				if (value == null)
				{
					Close();
					return;
				}

				SpecialOfferController.Instance.LastOpenedPack = value;

				NameLabel.text = Localization.Get(value.NameKey);
				PriceLabel.text = BillingController.Instance.GetProductPriceForCurrentReginon(value.IngamePurchaseType);
				SavePercentLabel.text = value.SavePercent;
				FillItems(value);
			}
		}

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			Analytics.LogScreen("Special offer");
		}

		private void Update()
		{
			if (ShouldCloseItselfOnback && InputHelper.BackButtonDown)
			{
				Close();
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		[UsedImplicitly]
		public void BuyClick()
		{
			if (_purchaseInProcess || _targetItem == null)
			{
				return;
			}

			Analytics.LogButton("Special offer", "Buy " + _targetItem.Name);
			_purchaseInProcess = true;
			var pack = _targetItem;
			BillingController.Instance.Purchase(pack.IngamePurchaseType, res =>
			{
				_purchaseInProcess = false;
				if (res == BillingController.PurchaseResult.Success)
				{
					GivePack(pack);
					DialogUtility.ShowRecievedPopup(pack.PurchaseSpriteName, 0, pack.RewardParticle);
					Close();
				}
				else if (res == BillingController.PurchaseResult.StoreReject)
				{
					DialogUtility.ShowPopup("purchase_rejected");
				}
			});
		}

		/// <summary>
		/// Closes through the main menu's dialog stack when the dialog is on it, else destroys it.
		/// Closing is blocked while a purchase is pending.
		/// </summary>
		[UsedImplicitly]
		public void Close()
		{
			if (_purchaseInProcess)
			{
				return;
			}

			if (MainMenuController.Instance != null && !ShouldCloseItselfOnback)
			{
				MainMenuController.Instance.HideDialog(false, null, gameObject);
			}
			else
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// One tab for each consumable, skill and customization item of the pack, in the order the
		/// pack gives them.
		/// </summary>
		private void FillItems(MainPackShopItem pack)
		{
			var entries = new List<MainPackShopItem.IOrdable>();
			entries.AddRange(pack.ConsumableItems.Cast<MainPackShopItem.IOrdable>());
			entries.AddRange(pack.SkillsItems.Cast<MainPackShopItem.IOrdable>());
			entries.AddRange(pack.CustomizationItems.Cast<MainPackShopItem.IOrdable>());

			NGUITools.SetActive(ItemTabPrefab, false);
			var index = 0;
			foreach (var entry in entries.OrderBy(e => e.GetSortingOrder()))
			{
				var tabObject = NGUITools.AddChild(ItemsGrid.gameObject, ItemTabPrefab);
				NGUITools.SetActive(tabObject, true);
				var tab = tabObject.GetComponent<SpecialOffersItemTab>();

				var consumable = entry as MainPackShopItem.PurchasedItemsEntry;
				var skill = entry as MainPackShopItem.SkillProfileEntry;
				var item = entry as MainPackShopItem.ShopItemEntry;
				if (consumable != null)
				{
					tab.Initialize(consumable, index);
				}
				else if (skill != null)
				{
					tab.Initialize(skill.skillItem, index);
				}
				else if (item != null)
				{
					tab.Initialize(item.item, index);
				}
				index++;
			}

			ItemsGrid.Reposition();
		}

		/// <summary>
		/// Adds what the pack holds to the progress. The pack and the wallet-offer mark are kept
		/// among the purchased items, where the offer controller looks for the next offer.
		/// </summary>
		private static void GivePack(MainPackShopItem pack)
		{
			var progress = InGameData.Instance.Progress.PlayerProgress;
			var purchasedItems = progress.CustomizeationShopItems.PurchasedItems;

			foreach (var consumable in pack.ConsumableItems)
			{
				progress.AddConsumable(consumable.type, consumable.amount);
			}

			foreach (var skill in pack.SkillsItems)
			{
				InGameData.Instance.UnlockSkill(skill.skillItem.name);
			}

			foreach (var customization in pack.CustomizationItems)
			{
				purchasedItems.AddUnique(customization.item.IngamePurchaseType);
				ServerController.Instance.UnlockCustomizationItem(customization.item.IngamePurchaseType);
			}

			purchasedItems.AddUnique(pack.IngamePurchaseType);
			purchasedItems.AddUnique(IngameCurrencyPurchase.WalletOfferPurchased);

			if (LiveController.Instance != null)
			{
				LiveController.Instance.ReloadData(true);
			}
			InGameData.Instance.SaveProgress();
			InGameData.Instance.ScheduleSync();
		}
	}
}
