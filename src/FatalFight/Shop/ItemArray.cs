/*
 * Holds a shop's item list as an asset; SortedItems returns a new copy ordered by cost type, then
 * cost.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniversalLib;
using JetBrains.Annotations;

namespace FatalFight.Shop
{
	[CreateAssetMenu]
	public class ItemArray : ScriptableObject
	{
		[PlatformSpecific]
		public List<ShopItem> Items;
		public List<ShopItem> SortedItems {
			get{
				return Items.OrderBy( i => i.CostType ).ThenBy( i => i.Cost ).ToList();
			}
		}
	}
}
