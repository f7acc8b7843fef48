/*
 * One row of the customization shop grid. Initialize fills in the labels, the currency icon and
 * the status, and the Status setter restyles the action button and labels. A static _selectedTab
 * allows at most one selected tab across all instances. Selecting a tab previews its item on the
 * shop model, and deselecting re-equips the stored item or empties the slot. ActionClick passes
 * buy, equip and stash on to the shop. Tweener groups, identified by number, animate the row while
 * the shop grid is repositioned each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using UniversalLib;

namespace FatalFight.Shop
{
	public class CustomizationShopItemTab : MonoBehaviour, IItemTab
	{
		/// <summary>
		/// EquippedSprite is tinted with EquippedHighlightColor when the status is Stash (the item
		/// is worn), and with StashedHighlightColor otherwise.
		/// </summary>
		public Color StashedHighlightColor = new Color32(65, 53, 46, 255);
		public Color EquippedHighlightColor = new Color32(161, 120, 67, 255);
		public GameObject Gold;
		public GameObject Silver;
		public GameObject Star;

		public UILabel LabelMoney;
		public UILabel LabelAction;
		public UILabel LabelName;
		public UILabel LabelDescription;
		public UISprite ItemSprite;
		public UISprite CharacterSprite;
		public GameObject SelectionHighlight;
		public GameObject PriceContainer;

		public UI2DSprite EquippedSprite;
		public UISprite ButtonBackSprite;

		public string ButtonFonBuy = "Green_Btn";
		public string ButtonFonEquip = "Yellow Btn";
		public string ButtonFonStash = "Red_Btn";

		public UIButton Button;
		public UISprite ButtonTypeSprite;

		public CustomizationShop Shop;

		/// <summary>
		/// These numbers are matched against UITweener.tweenGroup to choose which tweeners to play
		/// or reset.
		/// </summary>
		public int OpenCloseTweenGroup = 1;
		public int EquipTweenerGroup = 2;
		public int PreviewTweenerGroup = 3;

		public GameObject ActionContainer;
		public GameObject ComingSoonContainer;
		
		// action label color when status changes
		public Color BuyLabelColor = new Color32(137, 208, 59, 255);
		public Color EquipLabelColor = new Color32(255, 180, 0, 255);
		public Color StashLabelColor = new Color32(255, 0, 0, 255);

		public UI2DSprite PriceBack;
		public Sprite SelectedPriceBackSprite;
		public Sprite DeselectedPriceBackSprite;

		/// <summary>
		/// Shared by every tab instance, so selecting one tab has to deselect the one recorded
		/// here.
		/// </summary>
		private static CustomizationShopItemTab _selectedTab;
		//\/\/\/\/\/\/\/\/\// IItemTab //\/\/\/\/\/\/\/\/\//

		public GameObject GameObject { get { return gameObject; } }
		public ShopItem Item { get; set; }

		private bool IsSelected { get { return _selectedTab == this; } }
		private ItemStatus _status;
		
		public ItemStatus Status
		{
			get { return _status; }
			// All visual changes and the write to _status happen in SetStatusLabelAndSprite.
			set
			{
				SetStatusLabelAndSprite(value);
			}
		}

		private void SetStatusLabelAndSprite(ItemStatus status)
		{
			PriceContainer.SetActive(status == ItemStatus.Buy);

			// Owned characters use their own wording: "equip" for Equip and "equipped" in white
			// for Stash.
			if (Item.ItemType == ItemType.Character && (status == ItemStatus.Stash || status == ItemStatus.Equip))
			{
				LabelAction.text = Localization.Get(
					status == ItemStatus.Equip
						? "customize_shop_character_equip"
						: "customize_shop_character_equipped");

				LabelAction.color = status == ItemStatus.Equip ? EquipLabelColor : Color.white;
			}
			else if (status != ItemStatus.Wait)
			{
				// Other statuses build the key from the status name, so Buy becomes
				// "customize_shop_buy". Wait leaves the label as it was.
				LabelAction.text = Localization.Get("customize_shop_" + status.ToString().ToLower());
				LabelAction.color = status == ItemStatus.Buy ? BuyLabelColor : status == ItemStatus.Equip ? EquipLabelColor : StashLabelColor;
			}

			EquippedSprite.color = status == ItemStatus.Stash ? EquippedHighlightColor : StashedHighlightColor;
			_status = status;

			// Both button sprites are switched back on first, because an equipped character tab
			// hides them further down.
			NGUITools.SetActive(ButtonBackSprite.gameObject, true);
			NGUITools.SetActive(ButtonTypeSprite.gameObject, true);
			
			// On Steam, unowned items show the coming-soon container instead of the action button.
			if (BuildSettings.AppVersionProfile.IsSteam && Status == ItemStatus.Buy)
			{
				NGUITools.SetActive(ActionContainer, false);
				NGUITools.SetActive(ComingSoonContainer, true);
			}
			else
			{
				NGUITools.SetActive(ActionContainer, true);
				NGUITools.SetActive(ComingSoonContainer, false);
			}

			if (status == ItemStatus.Buy)
			{
				ButtonBackSprite.spriteName = ButtonFonBuy;
				Button.normalSprite = ButtonFonBuy;
				ButtonTypeSprite.spriteName = "Buy";
			}
			if (status == ItemStatus.Equip)
			{
				ButtonBackSprite.spriteName = ButtonFonEquip;
				Button.normalSprite = ButtonFonEquip;
				ButtonTypeSprite.spriteName = "Equip";
			}
			if (status == ItemStatus.Stash)
			{
				// Characters cannot be unequipped, so an equipped character shows no button at
				// all.
				if (Item.ItemType != ItemType.Character)
				{
					ButtonBackSprite.spriteName = ButtonFonStash;
					Button.normalSprite = ButtonFonStash;
					ButtonTypeSprite.spriteName = "Unequip";
				}
				else
				{
					NGUITools.SetActive(ButtonBackSprite.gameObject, false);
					NGUITools.SetActive(ButtonTypeSprite.gameObject, false);
				}
			}

		}

		/// <summary>
		/// Starts unselected, with the open/close tweeners rewound.
		/// </summary>
		private void Start()
		{
			NGUITools.SetActive(SelectionHighlight, false);

			foreach (var tweener in GetComponentsInChildren<UITweener>(true))
			{
				if (tweener.tweenGroup == OpenCloseTweenGroup)
					tweener.ResetToBeginning();
			}
		}

		private static List<CustomizationShopItemTab> _allTabs = new List<CustomizationShopItemTab>();

		private void OnEnable()
		{
			// AddUnique keeps a tab from appearing in the list twice.
			_allTabs.AddUnique(this);
		}

		private void OnDisable()
		{
			_allTabs.Remove(this);
		}

		/// <summary>
		/// Deselects any previously selected tab first, which also undoes its preview on the model.
		/// </summary>
		public void Initialize(ShopItem item, ItemStatus status, int indexInGrid)
		{
			if (_selectedTab != null)
			{
				_selectedTab.Deselect();
				_selectedTab = null;
			}

			NGUITools.SetActive(CharacterSprite.gameObject, item.ItemType == ItemType.Character);
			NGUITools.SetActive(ItemSprite.gameObject, !CharacterSprite.gameObject.activeSelf);
			LabelMoney.text = item.Cost.ToString();
			LabelName.text = Localization.Get(item.NameKey);
			LabelDescription.text = Localization.Get(item.DescriptionKey);
			CharacterSprite.spriteName = ItemSprite.spriteName = item.SpriteName;
			GameObjectUtility.ResetTweeners(gameObject, PreviewTweenerGroup, forward: true);
			// Throws InvalidCastException if the item is not a CustomizationShopItem.
			var sItem = (CustomizationShopItem)item;

			NGUITools.SetActive(ActionContainer, true);
			// ComingSoon is hidden here, and the Status setter below may show it again for Steam
			// purchases.
			NGUITools.SetActive(ComingSoonContainer, !ActionContainer.activeSelf);
			NGUITools.SetActive(PriceContainer, status == ItemStatus.Buy);
			
			// Only Gold, Silver and Star costs switch the icons. Any other cost type leaves them
			// as they were.
			if (item.CostType == ConsumableType.Gold)
			{
				Gold.SetActive(true);
				Silver.SetActive(false);
				Star.SetActive(false);
			}
			if (item.CostType == ConsumableType.Silver)
			{
				Gold.SetActive(false);
				Silver.SetActive(true);
				Star.SetActive(false);
			}
			if (item.CostType == ConsumableType.Star)
			{
				Gold.SetActive(false);
				Silver.SetActive(false);
				Star.SetActive(true);
			}
			
			// Assigning Status restyles the row through the setter.
			Status = status;
		}

		[PublicAPI]
		public void ActionClick()
		{
			// Equip also resets the preview tweeners and plays the equip group. Stash plays the
			// preview group.
			if (Status == ItemStatus.Buy)
			{
				Analytics.LogButton("Customization shop", "Buy " + Item.Name);
				Shop.BuyItem(Item);
			}
			else if (Status == ItemStatus.Equip)
			{
				Analytics.LogButton("Customization shop", "Equip " + Item.Name);
				Shop.EquipItem(Item, equipForPreview: false, syncWithServer: true);
				GameObjectUtility.ResetTweeners(gameObject, PreviewTweenerGroup, forward: true);
				GameObjectUtility.PlayTweeners(gameObject, EquipTweenerGroup, forward: true);
			}
			else if (Status == ItemStatus.Stash)
			{
				Analytics.LogButton("Customization shop", "Stash " + Item.Name);
				Shop.StashItem(Item);
				GameObjectUtility.PlayTweeners(gameObject, PreviewTweenerGroup, forward: true);
			}
		}

		[PublicAPI]
		public void OnClick()
		{
			if (!IsSelected)
				Select();
			else
				Deselect();
		}

		/// <summary>
		/// Deselects the previous tab first, so its preview is undone before this item is
		/// previewed. The tab is recorded as selected only after the preview runs.
		/// </summary>
		private void Select()
		{
			if (IsSelected)
				return;

			Analytics.LogButton("Customization shop", "Select " + Item.Name);

			if (_selectedTab != null)
				_selectedTab.Deselect();

			Shop.EquipItem(Item, equipForPreview: true, syncWithServer: false);

			NGUITools.SetActive(SelectionHighlight, true);

			PlayTweeners(OpenCloseTweenGroup, true);

			if (EquipItems.GetEquippedItem(Item.ItemType) != Item)
				GameObjectUtility.PlayTweeners(gameObject, PreviewTweenerGroup, forward: true);

			PriceBack.sprite2D = SelectedPriceBackSprite;
			
			_selectedTab = this;
		}

		/// <summary>
		/// Same steps as Deselect, but exposed through IItemTab and returning this.
		/// </summary>
		public IItemTab DeselectThis()
		{
			if (!IsSelected) return this;

			GameObjectUtility.ResetTweeners(gameObject, PreviewTweenerGroup, forward: true);

			// Restores the model by re-equipping the stored item without upload, or empties the
			// slot through StashPreviewItem when nothing is stored.
			var equippedItem = EquipItems.GetEquippedItem(Item.ItemType);
			if (equippedItem != null)
				Shop.EquipItem(equippedItem, equipForPreview: false, syncWithServer: false);
			else
				Shop.StashPreviewItem(Item.ItemType);
			
			NGUITools.SetActive(SelectionHighlight, false);
			PlayTweeners(OpenCloseTweenGroup, false);

			PriceBack.sprite2D = DeselectedPriceBackSprite;

			_selectedTab = null;
			
			return this;
		}

		private void Deselect()
		{
			if (!IsSelected) return;

			GameObjectUtility.ResetTweeners(gameObject, PreviewTweenerGroup, forward: true);

			var equippedItem = EquipItems.GetEquippedItem(Item.ItemType);
			if (equippedItem != null)
				Shop.EquipItem(equippedItem, equipForPreview: false, syncWithServer: false);
			else
				Shop.StashPreviewItem(Item.ItemType);

			NGUITools.SetActive(SelectionHighlight, false);
			PlayTweeners(OpenCloseTweenGroup, false);

			PriceBack.sprite2D = DeselectedPriceBackSprite;
			
			if (_selectedTab == this)
				_selectedTab = null;
		}

		/// <summary>
		/// While active, this plays the group's tweeners and repositions the grid for the longest
		/// duration among them: tweeners of 0.2 and 0.5 seconds give 0.5. While inactive, it jumps
		/// each tweener straight to its end state and calls onFinished at once.
		/// </summary>
		private void PlayTweeners(int group, bool forward, Action onFinished = null)
		{
			if (gameObject.activeInHierarchy)
			{
				var duration = 0f;
				foreach (var tweener in GetComponentsInChildren<UITweener>(true))
				{
					if (tweener.tweenGroup != group) continue;
					
					if (tweener.duration > duration)
						duration = tweener.duration;
					
					tweener.Play(forward);
				}

				StartCoroutine(RepositionFor(duration, onFinished));
			}
			else
			{
				foreach (var tweener in GetComponentsInChildren<UITweener>(true))
				{
					if (tweener.tweenGroup != group) continue;
					
					tweener.tweenFactor = forward ? 1 : 0;
					tweener.Sample(forward ? 1 : 0, true);
				}
				GameObjectUtility.SafeInvoke(onFinished);
			}
		}

		private IEnumerator RepositionFor(float seconds, Action onFinished)
		{
			// One frame's deltaTime is added, so a duration of 0 still repositions at least once.
			seconds += Time.deltaTime;
			// The shop's Grid must be a UITable, or this cast throws.
			var grid = (UITable)Shop.Grid;
			while (seconds >= 0)
			{
				grid.repositionNow = true;
				grid.Reposition();
				seconds -= Time.deltaTime;
				yield return null;
			}

			GameObjectUtility.SafeInvoke(onFinished);
		}
	}
}
