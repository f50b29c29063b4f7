using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	public class PotionsData : Dictionary<string, Potion>
	{
	}

	public class PotionIngredientsData : Dictionary<string, PotionIngredient>
	{
	}

	/// <summary>
	/// A potion brewed from its ingredients, one of each; its type says what it does in a scene.
	/// </summary>
	[CMSKey("potions")]
	public class Potion : CMSDataGroup
	{
		/// <summary>
		/// The potions the brewing popup offers, one row each, in this order.
		/// </summary>
		public static readonly string[] kAllowedPotionIds = { "potion_freeze_time", "potion_max_out_multiplier", "potion_max_out_hints" };

		public enum Types
		{
			FreezeTime,
			MaxOutMultiplier,
			MaxOutHints
		}

		[CMSField("sprite_id")]
		public string SpriteID { get; private set; }

		[CMSField("name")]
		public string Name { get; private set; }

		[CMSField("description")]
		public string Description { get; private set; }

		[CMSReference]
		[CMSField("ingredients")]
		public PotionIngredient[] Ingredients { get; private set; }

		[CMSField("potion_type_settings")]
		public PotionTypeSettings TypeSettings { get; private set; }
	}

	/// <summary>
	/// The effect a potion has when used.
	/// </summary>
	public class PotionTypeSettings : CMSDataCollection
	{
		[CMSField("potion_type")]
		public Potion.Types Type { get; private set; }
	}

	/// <summary>
	/// An ingredient found in scenes or bought, used up when brewing.
	/// </summary>
	[CMSKey("potion_ingredients")]
	public class PotionIngredient : CMSDataGroup
	{
		[CMSField("sprite_id")]
		public string SpriteID { get; private set; }
	}
}
