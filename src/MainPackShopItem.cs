/*
 * Describes a shop pack of consumables, skills and customization items, with level bounds,
 * countdown and tier values. HighestTier and LowestTier scan Tiers and return -1 when it is empty.
 */
using System;
using FatalFight.Shop;
using JetBrains.Annotations;
using UnityEngine;
using UniversalLib;

public class MainPackShopItem : MainShopItem
{
	public PurchasedItemsEntry[] ConsumableItems;
	public SkillProfileEntry[] SkillsItems;
	public ShopItemEntry[] CustomizationItems;
	public int MinLevel;
	public int MaxLevel;
	public int CountdownSeconds;
	public int ExtraSeconds;
	public int[] Tiers;
	public string SavePercent;

	public int HighestTier
	{
		get
		{
			if (Tiers.Length == 0)
			{
				return -1;
			}
			// Example: Tiers {3, 1, 2} gives 3 here and 1 from LowestTier.
			int num = Tiers[0];
			for (int i = 0; i < Tiers.Length; i++)
			{
				if (Tiers[i] > num)
				{
					num = Tiers[i];
				}
			}
			return num;
		}
	}

	public int LowestTier
	{
		get
		{
			if (Tiers.Length == 0)
			{
				return -1;
			}
			int num = Tiers[0];
			for (int i = 0; i < Tiers.Length; i++)
			{
				if (Tiers[i] < num)
				{
					num = Tiers[i];
				}
			}
			return num;
		}
	}

	public int TierCount
	{
		get
		{
			return Tiers.Length;
		}
	}

	/// <summary>
	/// Implemented by the three entry classes, each returning its order field for sorting.
	/// </summary>
	public interface IOrdable
	{
		int GetSortingOrder();
	}

	[Serializable]
	public class PurchasedItemsEntry : IOrdable
	{
		public ItemType type;
		public int amount;
		public string spriteName;
		public string descriptionKey;
		public int order;

		public int GetSortingOrder()
		{
			return order;
		}
	}

	[Serializable]
	public class SkillProfileEntry : IOrdable
	{
		public SkillProfile skillItem;
		public int order;

		public int GetSortingOrder()
		{
			return order;
		}
	}

	[Serializable]
	public class ShopItemEntry : IOrdable
	{
		public ShopItem item;
		public int order;

		public int GetSortingOrder()
		{
			return order;
		}
	}
}
