/*
 * Defines shop offers bought with in-game currency, collected by id in ShopInGameOfferData: a
 * name, a short and a long description, referenced ShopItems and an integer hard currency price.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class ShopInGameOfferData : Dictionary<string, ShopInGameOffer>
    {
    }

	[CMSKey("shop_ingame_offers")]
	public class ShopInGameOffer : CMSDataGroup
	{
		[CMSField("name")]
		public string Name { get; private set; }

		[CMSField("short_description")]
		public string ShortDescription { get; private set; }

		[CMSField("description")]
		public string Description { get; private set; }

		[CMSReference]
		[CMSField("items")]
		[CMSDefault(null)]
		public ShopItem[] ShopItems { get; private set; }

		[CMSField("hard_currency_price")]
		public int HardCurrencyPrice { get; private set; }
    }
}
