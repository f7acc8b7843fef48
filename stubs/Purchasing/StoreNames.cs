// Stand-in for Unity IAP's store name holders UnityEngine.Purchasing.GooglePlay and AppleAppStore.
namespace UnityEngine.Purchasing
{
	public class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}
}
