/*
 * Describes what a shop item grants: an action type with an amount, or a referenced potion or
 * potion ingredient.
 */
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	public class ShopItemAction : CMSDataCollection
	{
		public enum Type {GrantHardCurrency, GrantEnergy, GrantPotion, GrantPotionIngredient, GrantSoftCurrency }

		[CMSField("action_type")]
		public Type ActionType { get; private set; }

		/// <summary>
		/// Amount defaults to 0, and both references default to null, when the CMS entry omits
		/// them.
		/// </summary>
		[CMSField("amount")]
		[CMSDefault(0)]
		public int Amount { get; private set; }

		[CMSField("potion_id")]
		[CMSDefault(null)]
		[CMSReference]
		public Potion Potion { get; private set; }

		[CMSDefault(null)]
		[CMSField("potion_ingredient_id")]
		[CMSReference]
		public PotionIngredient PotionIngredient { get; private set; }
	}
}
