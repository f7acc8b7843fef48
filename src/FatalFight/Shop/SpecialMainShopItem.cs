/*
 * Shop item that grants no units and is not consumable, so its tab hides the count.
 */
using UnityEngine;

namespace FatalFight.Shop
{
	public class SpecialMainShopItem : MainShopItem
	{
		public override int ProductAmount
		{
			get
			{
				return 0;
			}
		}

		public override bool IsConsumableProduct
		{
			get { return false; }
		}
	}
}
