// Stand-in for Unity IAP's UnityEngine.Purchasing.StandardPurchasingModule: the store itself. It
// answers unpaid: every purchase is declined, unless a test marked the product paid first.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule _instance;
		private static readonly List<KeyValuePair<string, Func<string, string>>> PaidProducts = new List<KeyValuePair<string, Func<string, string>>>();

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
		// with a receipt, signed by the test's own signer if it gives one (else unsigned). Each call
		// pays for one purchase.
		public static void TestMarkPaid(string productId, Func<string, string> sign = null)
		{
			PaidProducts.Add(new KeyValuePair<string, Func<string, string>>(productId, sign ?? (json => string.Empty)));
		}

		// Host/test hook: forgets every mark.
		public static void ResetStandIn()
		{
			PaidProducts.Clear();
		}

		// The signer of the purchase's mark, taken; null when the product was not marked paid.
		internal static Func<string, string> TakePaid(ProductDefinition definition)
		{
			int index = PaidProducts.FindIndex(p => p.Key == definition.id || p.Key == definition.storeSpecificId);
			if (index < 0)
			{
				return null;
			}
			Func<string, string> sign = PaidProducts[index].Value;
			PaidProducts.RemoveAt(index);
			return sign;
		}
	}
}
