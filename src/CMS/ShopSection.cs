/*
 * Groups shop offers into named sections, kept by id in ShopSectionData. Each section references
 * an array of external offers and an array of in-game offers. Unlike the offers' item lists,
 * neither array carries a null default.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class ShopSectionData : Dictionary<string, ShopSection>
    {
    }

	[CMSKey("shop_sections")]
	public class ShopSection : CMSDataGroup
	{
		[CMSField("name")]
		public string Name { get; private set; }

		[CMSField("description")]
		public string Description { get; private set; }

		[CMSField("external_offers")]
        [CMSReference]
		public ShopExternalOffer[] ExternalOffers { get; private set; }

		[CMSField("ingame_offers")]
        [CMSReference]
		public ShopInGameOffer[] InGameOffers { get; private set; }
    }
}
