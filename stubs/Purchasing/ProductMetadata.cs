// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductMetadata: a product's price as the store
// shows it.
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		internal ProductMetadata(decimal localizedPrice, string localizedPriceString, string isoCurrencyCode)
		{
			this.localizedPrice = localizedPrice;
			this.localizedPriceString = localizedPriceString;
			this.isoCurrencyCode = isoCurrencyCode;
		}

		public decimal localizedPrice { get; private set; }

		public string localizedPriceString { get; private set; }

		public string isoCurrencyCode { get; private set; }
	}
}
