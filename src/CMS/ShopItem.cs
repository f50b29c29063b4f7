/*
 * Defines a shop item, kept by id in ShopItemData, whose only data is the ShopItemAction it
 * performs.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class ShopItemData : Dictionary<string, ShopItem>
    {
    }

	[CMSKey("shop_items")]
	public class ShopItem : CMSDataGroup
	{
		[CMSField("action")]
		public ShopItemAction ShopItemAction { get; private set; }
    }
}
