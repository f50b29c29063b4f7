namespace Rennelor.Tools.Net
{
	/// <summary>
	/// HTTP helpers shared by the server calls.
	/// </summary>
	public static class HttpUtils {
		/// <summary>
		/// Status of a server reply (0 when no reply came). The payment reservation codes are the
		/// server's own rejections of a purchase receipt.
		/// </summary>
		public enum HttpStatusCode {
			PaymentReservationProviderInvalid = 460,
			PaymentReservationUserInvalid = 461
		}
	}
}
