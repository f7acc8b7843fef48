/*
 * Shows the shop items of one ItemType in an NGUI grid or table and reuses tab objects between
 * switches. ChangeItemType parks every visible tab in a queue, then filters Items by type and an
 * optional condition. It fills the grid in list order through AddItemToGrid, which takes a parked
 * tab or clones the hidden template. Reposition then has the container sort its children by cost
 * type and cost, and SetStatus reaches shown tabs through the item-to-tab map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniversalLib;

namespace FatalFight.Shop
{
	public class ItemTypeChanger
	{
		public ItemType CurrentType;
		
		public List<ShopItem> Items;

		Queue<IItemTab> tabs = new Queue<IItemTab> (8);
		/// <summary>
		/// Maps each item currently shown to its tab; it is cleared on every type change.
		/// </summary>
		Dictionary<ShopItem, IItemTab> SelectedItems = new Dictionary<ShopItem, IItemTab>(8);
		private UIWidgetContainer Grid;
		private GameObject TabPrefabExample;

		public ItemTypeChanger( List<ShopItem> items, UIWidgetContainer grid, GameObject tabPrefabExample )
		{
			Items = items;
			Grid = grid;
			TabPrefabExample = tabPrefabExample;
			NGUITools.SetActive( tabPrefabExample, false );
		}

		public List<ShopItem> ChangeItemType( ItemType type, Func<ShopItem, bool> additionalCondition = null )
		{
			CurrentType = type;
			foreach (var item in SelectedItems.Keys) {
				var tab = SelectedItems[item];
				tab.GameObject.SetActive (false);
				tabs.Enqueue (tab);
			}
			SelectedItems.Clear ();
			
			var list = new List<ShopItem>();
			for( var i = 0; i < Items.Count; i++ )
			{
				var item = Items[i];
				if( item.ItemType == type && (additionalCondition == null || additionalCondition(item)))
				{
					list.Add(item);
					// The index counts only matching items, so the first shown tab gets 0 for its
					// appear delay.
					AddItemToGrid (item).Initialize(item, ItemStatus.Buy, list.Count - 1);
				}
			}

			Reposition();
			return list;
		}

		public void Reposition()
		{
			var grid = Grid as UIGrid;
			if( grid != null )
			{
				grid.Reposition();
				grid.sorting = UIGrid.Sorting.Custom;
				grid.onCustomSort = SortFunc;
				grid.repositionNow = true;
			}
			var table = Grid as UITable;
			if( table != null )
			{
				table.Reposition();
				table.sorting = UITable.Sorting.Custom;
				table.onCustomSort = SortFunc;
				table.repositionNow = true;
			}
		}

		int SortFunc(Transform t1, Transform t2)
		{
			var item1 = t1.GetComponent<IItemTab>();
			var item2 = t2.GetComponent<IItemTab>();
			var costTypeComparareResult = item1.Item.CostType.CompareTo (item2.Item.CostType);
			if (costTypeComparareResult == 0) {
				return item1.Item.Cost.CompareTo (item2.Item.Cost);
			} else {
				return costTypeComparareResult;
			}
		}

		public void ResetToBeginning()
		{
			Grid.GetComponentInParent<UIScrollView>().ResetPosition();
		}

		public void SetStatus( ShopItem item, ItemStatus status )
		{
			if( item != null )
			{
				if( SelectedItems.ContainsKey( item ) && SelectedItems[item] != null )
					SelectedItems[item].Status = status;
			}
		}

		IItemTab AddItemToGrid( ShopItem item )
		{
			IItemTab result;
			if (tabs.Count == 0) {
				result = NGUITools.AddChild (Grid.gameObject, TabPrefabExample).GetComponent<IItemTab> ();
				NGUITools.SetActive (result.GameObject, true);
			} else {
				result = tabs.Dequeue ();
				result.GameObject.SetActive (true);
			}

			result.DeselectThis ();
			result.GameObject.name = item.NameKey;
			result.Item = item;

			// Add throws if the same ShopItem appears twice in Items, since each shown item owns
			// exactly one tab.
			SelectedItems.Add (item, result);
			return result;
		}
	}
}
