/*
 * Shop item for a currency product, with a reward particle and a flag for the Facebook background.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UniversalLib;

namespace FatalFight.Shop
{
	public class MainShopItem : ShopItem
	{
		public GameObject RewardParticle;
		[PlatformSpecific]
		[FormerlySerializedAs("ProductAmount")] 
		public int LocalProductAmount = 1;

		public bool FacebookBack;
		
		/// <summary>
		/// Reads the amount from current prices by purchase type, not from LocalProductAmount.
		/// </summary>
		public virtual int ProductAmount
		{
			get
			{
				return IngamePrices.Current.Products[IngamePurchaseType].Value;
			}
		}
	}
}
