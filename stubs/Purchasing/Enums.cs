// Stand-in for Unity IAP's result enums: UnityEngine.Purchasing.PurchaseFailureReason,
// PurchaseProcessingResult and InitializationFailureReason (this store never fails to start).
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		UserCancelled,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum InitializationFailureReason
	{
	}
}
