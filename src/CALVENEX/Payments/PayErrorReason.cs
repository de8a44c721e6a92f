namespace CALVENEX.Payments
{
	/// <summary>
	/// The PaymentError codes that a purchase can end with.
	/// </summary>
	public static class PayErrorReason
	{
		public const int success = PaymentError.Success;
		public const int error = PaymentError.Error;
		public const int storeError = PaymentError.StoreError;
		public const int cancelled = PaymentError.UserCancelled;
	}
}
