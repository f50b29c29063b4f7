/*
 * Defines shop offers bought through the platform store, collected by id in ShopExternalOfferData.
 * Each offer has display text, a banner, per-platform product ids, its ShopItem references and an
 * offer type. ProductId is worked out on each read rather than stored.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class ShopExternalOfferData : Dictionary<string, ShopExternalOffer>
    {
    }

	[CMSKey("shop_external_offers")]
	public class ShopExternalOffer : CMSDataGroup
	{
		public string ProductId
		{
			get
			{
				return GetPlatformSpecificProductId();
			}
		}

		[CMSField("name")]
		public string Name { get; private set; }

		[CMSField("description")]
		public string Description { get; private set; }

		[CMSField("promotional_banner")]
		public string PromotionalBanner { get; private set; }

		[CMSField("itunes_product_id")]
		public string ItunesId { get; private set; }

		[CMSField("sandbox_itunes_product_id")]
		public string ItunesIdSandbox { get; private set; }

		[CMSField("android_product_id")]
		public string AndroidId { get; private set; }

		[CMSField("sandbox_android_product_id")]
		public string AndroidIdSanbox { get; private set; }

		[CMSReference]
		[CMSField("items")]
		[CMSDefault(null)]
		public ShopItem[] ShopItems { get; private set; }

		[CMSField("shop_offer_type")]
		public ShopOfferType ShopOfferType { get; private set; }

		/// <summary>
		/// Picks the sandbox Android id when Rennelor.Config.InternalIAP is true and the regular
		/// Android id otherwise, so flipping that flag switches every offer's ProductId at once.
		/// </summary>
		private string GetPlatformSpecificProductId()
		{
			string productSpecific = string.Empty;

			productSpecific = Rennelor.Config.InternalIAP ? AndroidIdSanbox : AndroidId;
			
			return productSpecific;
		}
    }
}
