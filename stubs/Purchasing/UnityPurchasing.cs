// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing: starts the store, which reports
// itself ready at once with every configured product on sale.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new LocalStore(listener, builder.Products);
			listener.OnInitialized(store, store);
		}
	}
}
