namespace Rennelor.Tools.Net
{
	/// <summary>
	/// HTTP helpers shared by the server calls.
	/// </summary>
	public static class HttpUtils {
		/// <summary>
		/// Status of a server reply; None when no reply came. The payment reservation codes are the
		/// server's own rejections of a purchase receipt.
		/// </summary>
		public enum HttpStatusCode {
			None = 0,
			OK = 200,
			BadRequest = 400,
			Unauthorized = 401,
			NotFound = 404,
			PaymentReservationProviderInvalid = 460,
			PaymentReservationUserInvalid = 461,
			InternalServerError = 500,
			ServiceUnavailable = 503
		}
	}
}
