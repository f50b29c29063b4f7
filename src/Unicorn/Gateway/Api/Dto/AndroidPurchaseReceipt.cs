namespace Unicorn.Gateway.Api.Dto
{
	/// <summary>
	/// A Google Play purchase as sent to the server for redeeming: the signed purchase data and its
	/// signature.
	/// </summary>
	public class AndroidPurchaseReceipt
	{
		public string PurchaseData { get; set; }
		public string Signature { get; set; }
	}
}
