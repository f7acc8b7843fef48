using UnityEngine;
using UniversalLib;

namespace FatalFight.Shop
{
	/// <summary>
	/// One article of a shop: its texts, its sprites, the purchase it stands for and its price.
	/// The price comes from the current price table when that table has the purchase, else from
	/// the local cost saved with the asset.
	/// </summary>
	public class ShopItem : ScriptableObject
	{
		[SerializeField]
		private string _name;
		[SerializeField]
		private ItemType _itemType;
		[SerializeField]
		private string _nameKey;
		[SerializeField]
		private string _descriptionKey;
		[SerializeField]
		private string _spriteName;

		public string PurchaseSpriteName;
		public IngameCurrencyPurchase IngamePurchaseType;

		[PlatformSpecific]
		public int LocalCost;
		[PlatformSpecific]
		public ConsumableType LocalCostType;

		/// <summary>
		/// Key of the item in code and in the design data. An asset that leaves it empty is known
		/// by its file name.
		/// </summary>
		public string Name
		{
			get { return string.IsNullOrEmpty(_name) ? name : _name; }
			set { _name = value; }
		}

		public ItemType ItemType
		{
			get { return _itemType; }
			set { _itemType = value; }
		}

		public string NameKey
		{
			get { return _nameKey; }
			set { _nameKey = value; }
		}

		public string DescriptionKey
		{
			get { return _descriptionKey; }
			set { _descriptionKey = value; }
		}

		public string SpriteName
		{
			get { return _spriteName; }
			set { _spriteName = value; }
		}

		/// <summary>
		/// The purchase under its older name.
		/// </summary>
		public IngameCurrencyPurchase Product
		{
			get { return IngamePurchaseType; }
		}

		public int Cost
		{
			get
			{
				Price price;
				return IngamePrices.Current.Prices.TryGetValue(IngamePurchaseType, out price) ? price.Value : LocalCost;
			}
		}

		public ConsumableType CostType
		{
			get
			{
				Price price;
				return IngamePrices.Current.Prices.TryGetValue(IngamePurchaseType, out price) ? price.Type : LocalCostType;
			}
		}

		/// <summary>
		/// Label markup of the currency icon written after a price; real money and stars have none.
		/// </summary>
		public string CostTypeText
		{
			get
			{
				switch (CostType)
				{
					case ConsumableType.Gold:
						return "[g]";
					case ConsumableType.Silver:
						return "[ss]";
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// A purchase that gives an amount of a consumable can be bought again and again.
		/// </summary>
		public virtual bool IsConsumableProduct
		{
			get { return IngamePrices.Current.Products.ContainsKey(IngamePurchaseType); }
		}
	}
}
