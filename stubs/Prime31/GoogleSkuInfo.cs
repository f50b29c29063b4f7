// Stands in for Prime31's GoogleSkuInfo: a product's details as Google Play lists them.
namespace Prime31 {
	/// <summary>
	/// A product sold through Google Play, with its store-formatted price.
	/// </summary>
	public class GoogleSkuInfo {
		public string productId { get; private set; }
		public string price { get; private set; }
		public string priceCurrencyCode { get; private set; }

		public GoogleSkuInfo(string productId, string price, string priceCurrencyCode) {
			this.productId = productId;
			this.price = price;
			this.priceCurrencyCode = priceCurrencyCode;
		}
	}
}
