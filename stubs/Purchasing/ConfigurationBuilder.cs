// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder: the products to offer, as the
// game lists them.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// This stub's Instance takes only one StandardPurchasingModule, unlike Unity IAP's, which also
	/// takes further modules.
	/// </summary>
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

		private readonly StandardPurchasingModule _module;

		private ConfigurationBuilder(StandardPurchasingModule module)
		{
			_module = module;
		}

		public static ConfigurationBuilder Instance(StandardPurchasingModule first)
		{
			return new ConfigurationBuilder(first);
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			var storeSpecificId = storeIDs == null ? null : storeIDs.IdFor(_module.StoreName);
			Products.Add(new ProductDefinition(id, storeSpecificId ?? id, type));
			return this;
		}
	}
}
