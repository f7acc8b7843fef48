using UnityEngine;

namespace FatalFight.Shop
{
	/// <summary>
	/// One tab of a shop grid. ItemTypeChanger pools the tabs and hands each the item it shows.
	/// </summary>
	public interface IItemTab
	{
		GameObject GameObject { get; }

		ShopItem Item { get; set; }

		ItemStatus Status { get; set; }

		void Initialize(ShopItem item, ItemStatus status, int indexInGrid);

		/// <summary>
		/// Drops the tab's selection, if it has one, and returns the tab.
		/// </summary>
		IItemTab DeselectThis();
	}
}
