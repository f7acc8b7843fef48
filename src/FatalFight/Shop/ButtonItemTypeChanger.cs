/*
 * A shop tab button for one ItemType. Each instance registers itself in the static ItemChangers
 * map on Awake, and a later instance of the same type replaces the earlier one. ChangeType uses
 * that map to mark only the matching tab selected. ChangeToThis switches the Shop category and the
 * highlight, and redirects Lives to Special when the player has infinite lives.
 */
using System.Collections.Generic;
using UniversalLib;
using UnityEngine;

namespace FatalFight.Shop
{
	public class ButtonItemTypeChanger : MonoBehaviour
	{
	    public ItemType Type;
	    public GameObject Counter;
	    public GameObject Border;
		public GameObject ComingSoonSprite;

		public Shop Shop;

		public bool ComingSoon;

		private bool _selected;

		public bool Selected
		{
			get { return _selected; }
			set
			{
				// Border is optional; selection state is tracked either way.
				if (Border != null)
				{
					Border.SetActive(value);
				}
				 _selected = value;
			}
		}

		private bool _news;

		public bool News
		{
			get { return _news; }
			set
			{
				Counter.SetActive(value);
				_news = value;
			}
		}

		public static Dictionary<ItemType, ButtonItemTypeChanger> ItemChangers = new Dictionary<ItemType, ButtonItemTypeChanger>();

		public static void ChangeType(ItemType type)
		{
			// If no button is registered for the requested type, every tab ends up deselected.
			foreach (var currentType in ItemChangers.Keys)
			{
				if (currentType == type)
				{ 
					ItemChangers[currentType].Selected = true; 
				}
				else
				{
					ItemChangers[currentType].Selected = false;
				}
			}
		}

		private void Awake()
		{
			if (!BuildSettings.PlatformInfo.IAPSupported)
			{
				// Without in-app purchase support, the hard currency and special tabs are hidden.
				if (Type == ItemType.HardCurrency || Type == ItemType.Special)
				{
					NGUITools.SetActive(gameObject, false);
				}
			}
			if (!ItemChangers.ContainsKey(Type))
			{
				ItemChangers.Add(Type, this);
			}
			else
			{
				ItemChangers[Type] = this;
			}
		}

		private void Start()
		{
			if (InGameData.Instance.Progress.PlayerProgress.InfinityLives && Type == ItemType.Lives)
			{
				gameObject.SetActive(false);
			}
		}

		public void ChangeToThis()
		{
			// With infinite lives, the Lives tab sends the player to Special. On this path the
			// coming-soon sprite is not touched.
			if (InGameData.Instance.Progress.PlayerProgress.InfinityLives && Type == ItemType.Lives)
			{
				Shop.ChangeItemType(ItemType.Special);
				ChangeType(ItemType.Special);
				return;
			}
			Shop.ChangeItemType(Type);
		    ChangeType(Type);
			if (ComingSoonSprite != null)
			{
				ComingSoonSprite.SetActive(ComingSoon);
			}
		}
	}
}
