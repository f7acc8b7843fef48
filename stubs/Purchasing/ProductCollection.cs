// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection: the store's products, found by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private readonly List<Product> _products;

		internal ProductCollection(List<Product> products)
		{
			_products = products;
		}

		// Matches the product id or its id in the store; null when there is none.
		public Product WithID(string id)
		{
			return _products.Find(p => p.definition.id == id) ?? _products.Find(p => p.definition.storeSpecificId == id);
		}
	}
}
