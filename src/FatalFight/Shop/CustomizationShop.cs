/*
 * Runs the customization shop screen. On start it shows the currency totals, rebuilds the current
 * character model, opens the character tab and may show a one-time tutorial. Item tabs call
 * BuyItem, EquipItem, StashItem and StashPreviewItem. These set item statuses through Changer,
 * write the equipped set in EquipItems, and refresh the displayed model through ChangeCharacter
 * and UpdateEquipStuff. A preview equip writes the item into EquipItems only long enough to render
 * it. A coroutine then puts the previous item back at the end of the frame, and oldEquippedItem
 * carries that previous item over to StashPreviewItem.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using UniversalLib;

namespace FatalFight.Shop
{
	public class CustomizationShop : Shop
	{
		[SerializeField, UsedImplicitly] private UISprite Pet;
		[SerializeField, UsedImplicitly] private UISprite Hat;
		[SerializeField, UsedImplicitly] private UISprite Shirt;
		[SerializeField, UsedImplicitly] private UISprite Accessory;

		[SerializeField, UsedImplicitly] private Character.ModelCustomizer Model;
		[SerializeField, UsedImplicitly] private Animator CharacterAnimator;

		[SerializeField, UsedImplicitly]
		private GameObject ItemEquippedEffectPrefab;

		[SerializeField, UsedImplicitly] private GameObject CurrentCharacterModel;

		[SerializeField, UsedImplicitly] private UILabel TabNameLabel;
		[SerializeField, UsedImplicitly] private CharacterRotator CharacterRotator;
		[SerializeField, UsedImplicitly] private GameObject Tutorial;

		public const string NewItemsReceivedKey = "NewItemsReceived";
		public const string ItemTutorialKey = "ShowItemTutorial";

		/// <summary>
		/// Item that was in the slot before the latest EquipItem call, or null when the slot was
		/// empty. StashPreviewItem restores it to undo a preview.
		/// </summary>
		private CustomizationShopItem oldEquippedItem;

		protected override void Start()
		{
			base.Start();
			Analytics.LogScreen("Customization shop");

			UpdateSilverAndGold(true);

			// ChangeCharacter reassigns Model and CharacterAnimator to the new model's components,
			// so it has to run before UpdateEquipStuff initializes Model.
			ChangeCharacter(EquipItems.GetEquippedItem(ItemType.Character));
			UpdateEquipStuff();

			ChangeItemType(ItemType.Character);

			// Opening the shop clears the new-items flag.
			EncryptedPlayerPrefs.SetObject(NewItemsReceivedKey, false);
			// The status moves from RequestedShop to Done before the tutorial is activated, so the
			// tutorial appears on one visit only.
			if (EncryptedPlayerPrefs.GetObject(ItemTutorialKey, ItemTutorialStatus.None) ==
			    ItemTutorialStatus.RequestedShop)
			{
				EncryptedPlayerPrefs.SetObject(ItemTutorialKey, ItemTutorialStatus.Done);
				Tutorial.SetActive(true);
			}

			GUI.ControlsHelpDisplay.ShowActions(
				new GUI.ControlsAction(RewiredActions.MoveHorizontal, "input_scroll"),
				new GUI.ControlsAction(RewiredActions.RightTab, "input_next_item"),
				new GUI.ControlsAction(RewiredActions.LeftTab, "input_prev_item"),
				new GUI.ControlsAction(RewiredActions.Back, "input_back")
			);
		}

		/// <summary>
		/// Checks funds before asking for confirmation, and the purchase runs only once the popup
		/// is confirmed. The result callback is invoked only on Success, with true.
		/// NotEnoughCurrency shows the no-money dialog again, and any other result is ignored.
		/// </summary>
		public override void BuyItem([NotNull] ShopItem item, Action<bool> result = null)
		{
			if (!BillingController.Instance.IsEnoughMoney(item.IngamePurchaseType))
			{
				ShowNoMoneyNotification(item.CostType);
				return;
			}

			// Cost and CostTypeText are joined with no separator, so a Cost of 100 becomes "100"
			// followed directly by the currency text.
			var price = item.Cost + item.CostTypeText;
			var message = string.Format(Localization.Get("shop_purchase_question"),
				Localization.Get(item.NameKey),
				price);

			ZentaRia.Utility.DialogUtility.ShowPopup(message, () =>
			{
				BillingController.Instance.Purchase(item.IngamePurchaseType, res =>
				{
					switch (res)
					{
						case BillingController.PurchaseResult.Success:
							// The item is first marked Equip because it is now owned. EquipItem
							// below, with equipForPreview false, then moves it to Stash as the
							// equipped item.
							Changer.SetStatus(item, ItemStatus.Equip);
							UpdateSilverAndGold(instant: false);
							var receivedObj = ShowRecievedPopup(item.PurchaseSpriteName);
							// Both currency counters are held back by this condition until the
							// received popup object compares equal to null.
							GoldAmountLabel.AllowCounting =
								SilverAmountLabel.AllowCounting = () => receivedObj == null;
							EquipItem(item, equipForPreview: false, syncWithServer: true);
							GameObjectUtility.SafeInvoke(result, true);
							break;
						case BillingController.PurchaseResult.NotEnoughCurrency:
							ShowNoMoneyNotification(item.CostType);
							break;
					}
				});
			});
		}

		
		/// <summary>
		/// Show dialog to user and open corresponding shop to buy something. 
		/// </summary>
		/// <param name="type">What to buy - Silver or Gold</param>
		public override void ShowNoMoneyNotification(ConsumableType type, Action onComplete = null)
		{
			// When the base dialog completes, this opens the main shop for the matching currency
			// (Gold, or Silver otherwise) and makes this shop its delegate.
			base.ShowNoMoneyNotification(type, () =>
			{
				var shop = MainMenuController.Instance.ShowMainShop(type == ConsumableType.Gold ? ItemType.Gold : ItemType.Silver, true).GetComponent<Shop>();
				if (shop) { shop.shopDelegate = this; }
			});
		}

		/// <summary>
		/// For a real equip, the previous item goes back to Equip status and the new item goes to
		/// Stash, which offers unequip. A preview writes the item into EquipItems only so the model
		/// can render it, and ReAllocItem restores the old item at the end of the frame. Only
		/// previews of a different item play the dress animation, and only syncWithServer uploads.
		/// </summary>
		public void EquipItem([NotNull] ShopItem item, bool equipForPreview, bool syncWithServer)
		{
			if (item.ItemType == ItemType.Character)
			{
				// The character model is swapped before the previous item is read. ChangeCharacter
				// throws if the item has no FBX.
				ChangeCharacter((CustomizationShopItem)item);
			}

			oldEquippedItem = EquipItems.GetEquippedItem(item.ItemType);

			if (!equipForPreview)
			{
				// Items with a null Name are skipped, so an empty slot's value gets no status
				// change.
				if (oldEquippedItem != null && oldEquippedItem.Name != null)
					Changer.SetStatus(oldEquippedItem, ItemStatus.Equip);

				Changer.SetStatus(item, ItemStatus.Stash);
			}
			
			// This write also happens for previews, because UpdateEquipStuff renders whatever
			// EquipItems holds.
			EquipItems.SetItem(item.ItemType, (CustomizationShopItem)item);

			UpdateEquipStuff();

			if (equipForPreview)
				StartCoroutine(ReAllocItem(oldEquippedItem, item));

			if (equipForPreview && oldEquippedItem != item)
				StartCoroutine(PlayDressAnimationCoroutine());

			if (syncWithServer)
				ServerController.Instance.UploadEquippedItems();
			
			
		}

		/// <summary>
		/// Undoes a preview by writing oldEquippedItem back into its slot. When it is null, the
		/// slot named by type is emptied instead.
		/// </summary>
		public void StashPreviewItem(ItemType type)
		{
			if (oldEquippedItem != null)
			{
				EquipItems.SetItem(oldEquippedItem.ItemType, oldEquippedItem);
				// type is replaced with the restored item's type, so the character check below
				// follows the slot that was actually restored.
				type = oldEquippedItem.ItemType;
			}
			else
				EquipItems.SetItem(type, oldEquippedItem);

			if (type == ItemType.Character)
				ChangeCharacter(oldEquippedItem);
			else 
				UpdateEquipStuff();
				
		}

		/// <summary>
		/// Unequips an item. It marks the item Equip so it can be worn again, empties its slot,
		/// refreshes the model and uploads the change.
		/// </summary>
		public void StashItem([NotNull]ShopItem item)
		{
			Changer.SetStatus(item, ItemStatus.Equip);
			EquipItems.SetItem(item.ItemType, null);
			UpdateEquipStuff();
			ServerController.Instance.UploadEquippedItems();
		}

		/// <summary>
		/// Spawns item.FBX at the old model's pose and places it under the same parent with zero
		/// local position and unit scale. It then takes the new Animator and ModelCustomizer and
		/// destroys the old model immediately, so one model remains. A missing FBX throws before
		/// anything changes.
		/// </summary>
		public void ChangeCharacter([NotNull]CustomizationShopItem item)
		{
			
			// The old model is kept here because CurrentCharacterModel is overwritten below.
			var character = CurrentCharacterModel;
			if (item.FBX == null)
				throw new ArgumentNullException("Check item FBX " + item.name);

			CurrentCharacterModel = Instantiate(item.FBX, CurrentCharacterModel.transform.position,
				CurrentCharacterModel.transform.rotation);

			CurrentCharacterModel.transform.parent = character.transform.parent;
			CurrentCharacterModel.transform.localPosition = Vector3.zero;
			CurrentCharacterModel.transform.localScale = Vector3.one;

			CharacterAnimator = CurrentCharacterModel.GetComponent<Animator>();
			Model = CurrentCharacterModel.GetComponent<Character.ModelCustomizer>();

			DestroyImmediate(character);

		}

		public override void ChangeItemType(ItemType type)
		{
			// Non-character tabs list only items whose ItIsCharacter matches the current
			// character. The character tab lists everything.
			var items = type == ItemType.Character
				? Changer.ChangeItemType(type)
				: Changer.ChangeItemType(type, x => ((CustomizationShopItem)x).ItIsCharacter == EquipItems.GetCurrentCharacter());

			ButtonItemTypeChanger.ChangeType(type);

			selectedItemType = type;

			var starsAmount = PlayerProgressUtils.StarsCount;
			var items2 = InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems;
			// An unowned star-priced item the player can afford is purchased automatically. For
			// example, with 10 stars an unowned item costing 8 stars triggers Purchase. Status is
			// then set to Buy if the item is not owned, Stash if it is the equipped one, and Equip
			// otherwise.
			foreach (var item2 in items)
			{
				if (item2.CostType == ConsumableType.Star && item2.Cost <= starsAmount && !items2.Contains(item2.IngamePurchaseType))
					BillingController.Instance.Purchase(item2.IngamePurchaseType);

				if (!items2.Contains(item2.IngamePurchaseType))
					Changer.SetStatus(item2, ItemStatus.Buy);
				else if (EquipItems.GetEquippedItem(type) != null && EquipItems.GetEquippedItem(type).Name == item2.Name)
					Changer.SetStatus(item2, ItemStatus.Stash);
				else
					Changer.SetStatus(item2, ItemStatus.Equip);
			}

			// The tab title key is built from the lowercased type name.
			TabNameLabel.text = Localization.Get("customize_shop_tab_" + type.ToString().ToLower());
			this.StartCoroutine(RepositionCoroutine());
		}

		/// <summary>
		/// Runs at the end of the frame that rendered a preview. It writes the old item back, or
		/// null into the previewed item's slot when there was none.
		/// </summary>
		private IEnumerator ReAllocItem(ShopItem oldEquippedItem, ShopItem item)
		{
			yield return new WaitForEndOfFrame();
			EquipItems.SetItem(oldEquippedItem == null
					? item.ItemType
					: oldEquippedItem.ItemType,
					oldEquippedItem as CustomizationShopItem);
		}

		/// <summary>
		/// Repositions and rewinds the list now and on each of the next two frames.
		/// </summary>
		private IEnumerator RepositionCoroutine()
		{
			Changer.Reposition();
			Changer.ResetToBeginning();
			yield return null;
			Changer.Reposition();
			Changer.ResetToBeginning();
			yield return null;
			Changer.Reposition();
			Changer.ResetToBeginning();
		}

		[UsedImplicitly]
		public void Exit()
		{
			MainMenuController.Instance.HideDialog(false);
		}

		/// <summary>
		/// Attaches the equip effect to the current model, triggers the dressed animation through
		/// the animator parameters, and destroys the effect after 0.5 seconds.
		/// </summary>
		private IEnumerator PlayDressAnimationCoroutine()
		{
			var effect = NGUITools.AddChild(gameObject, ItemEquippedEffectPrefab);
			effect.transform.SetParent(CurrentCharacterModel.transform);
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
			CharacterAnimator.SetInteger("MainState", (int)Unit.MainAnimationState.Other);
			CharacterAnimator.SetInteger("StateType", (int)Unit.OtherAnimationsType.dressed);
			CharacterAnimator.SetTrigger("Trigger");

			yield return new WaitForSeconds(0.5f);
			NGUITools.Destroy(effect);
		}

		private void UpdateEquipStuff()
		{
			Model.InitializeCurrent();
		}
		
		/// <summary>
		/// When instant is true the labels jump to the current totals. Otherwise they get Target
		/// values to count toward.
		/// </summary>
		private void UpdateSilverAndGold(bool instant)
		{
			if (instant)
			{
				GoldAmountLabel.SetInstant(InGameData.Instance.Progress.PlayerProgress.GoldAmount);
				SilverAmountLabel.SetInstant(InGameData.Instance.Progress.PlayerProgress.SilverAmount);
				StarsAmountLabel.SetInstant(PlayerProgressUtils.StarsCount);
			}
			else
			{
				GoldAmountLabel.Target = InGameData.Instance.Progress.PlayerProgress.GoldAmount;
				SilverAmountLabel.Target = InGameData.Instance.Progress.PlayerProgress.SilverAmount;
				StarsAmountLabel.Target = PlayerProgressUtils.StarsCount;
			}
		}
		
		[UsedImplicitly]
		public void OpenGoldShop()
		{
			var shop = MainMenuController.Instance.ShowMainShop(ItemType.Gold, true).GetComponent<Shop>();
			// Makes this shop the delegate of the opened gold shop, when that object has a Shop
			// component.
			if (shop) {shop.shopDelegate = this;}
		}

		[UsedImplicitly]
		public void OpenSilverShop()
		{
			var shop = MainMenuController.Instance.ShowMainShop(ItemType.Silver, true).GetComponent<Shop>();
			if (shop) {shop.shopDelegate = this;}
		}

		[UsedImplicitly]
		public void ShareClick()
		{
			// Does nothing when no Facebook controller is available.
			var network = SocialNetworkManager.FacebookController;
			if (network != null)
				network.ShareScreenshot();
		}
	}
}
