// Stands in for Prime31's GooglePurchase: a purchase Google Play reports, with its signed JSON.
namespace Prime31 {
	/// <summary>
	/// One purchase of a product: the purchase JSON and its signature.
	/// </summary>
	public class GooglePurchase {
		public string productId { get; private set; }
		public string originalJson { get; private set; }
		public string signature { get; private set; }

		public GooglePurchase(string productId, string originalJson, string signature) {
			this.productId = productId;
			this.originalJson = originalJson;
			this.signature = signature;
		}
	}
}
