// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductType: how a product is consumed.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable = 0
	}
}
