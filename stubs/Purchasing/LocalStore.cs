// Part of the Unity IAP stand-in: the started store (controller and extensions). Every product is on
// sale at one plain price; a purchase is declined unless StandardPurchasingModule.TestMarkPaid marked
// it, and then completes through ProcessPurchase with a Google Play style receipt (unsigned: no key
// exists here); restoring finds nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	internal sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private static int _lastTransaction;

		private readonly IStoreListener _listener;

		public LocalStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			_listener = listener;
			products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata(0.99m, "$0.99", "USD"))).ToList());
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			if (!StandardPurchasingModule.TakePaid(product.definition))
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			var transactionId = "LOCAL." + (++_lastTransaction).ToString(CultureInfo.InvariantCulture);
			var purchase = new JObject
			{
				{ "orderId", transactionId },
				{ "productId", product.definition.storeSpecificId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "purchaseToken", "local-token-" + transactionId }
			};
			var payload = new JObject { { "json", purchase.ToString(Formatting.None) }, { "signature", string.Empty } };
			product.transactionID = transactionId;
			product.receipt = new JObject
			{
				{ "Store", StandardPurchasingModule.Instance().StoreName },
				{ "TransactionID", transactionId },
				{ "Payload", payload.ToString(Formatting.None) }
			}.ToString(Formatting.None);
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>()
		{
			return this is T ? (T)(object)this : default(T);
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}
	}
}
