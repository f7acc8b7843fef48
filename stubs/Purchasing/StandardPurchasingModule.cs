// Stand-in for Unity IAP's UnityEngine.Purchasing.StandardPurchasingModule: the store itself. It
// answers unpaid: every purchase is declined, unless a test marked the product paid first.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule _instance;
		private static readonly List<string> PaidProducts = new List<string>();

		private StandardPurchasingModule()
		{
		}

		// The store this module plays (Google Play: its receipts are what the game reads).
		internal string StoreName
		{
			get { return GooglePlay.Name; }
		}

		public static StandardPurchasingModule Instance()
		{
			return _instance ?? (_instance = new StandardPurchasingModule());
		}

		// Test-only hook: the next purchase of this product (its id or store id) is paid and completes
		// with a receipt. Each call pays for one purchase.
		public static void TestMarkPaid(string productId)
		{
			PaidProducts.Add(productId);
		}

		internal static bool TakePaid(ProductDefinition definition)
		{
			return PaidProducts.Remove(definition.id) || PaidProducts.Remove(definition.storeSpecificId);
		}
	}
}
