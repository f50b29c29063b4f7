/*
 * Defines purchasable upgrades, kept by id in UpgradeDefinitionsData. Each has a name, a
 * description, sprite ids for the bought and unbought states, a cost and type settings.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class UpgradeDefinitionsData : Dictionary<string, UpgradeDefinition>
    {
    }

	[CMSKey("upgrade_definitions")]
	public class UpgradeDefinition : CMSDataGroup
	{
	    /// <summary>
	    /// Declared with new, so within UpgradeDefinition it hides any inherited member named
	    /// Types.
	    /// </summary>
	    public new enum Types
        {
            Skill,
            potion_recipe,
			customisation_item
        }

        [CMSField("name")]
        public string Name;

        [CMSField("description")]
        public string Description;

        [CMSField("purchased_sprite_id")]
        public string PurchasedSpriteID;

        [CMSField("not_yet_purchased_sprite_id")]
        public string NotYetPurchasedSpriteID;

        [CMSField("cost")]
        public int Cost;

	    [CMSField("upgrade_type_settings")]
	    public UpgradeTypeSettings TypeSettings;
	}

    /// <summary>
    /// Type selects the upgrade kind; the Skill and PotionToUnlock references each default to null
    /// when the entry omits them.
    /// </summary>
    public class UpgradeTypeSettings : CMSDataCollection
    {
        [CMSField("upgrade_type")]
	    public UpgradeDefinition.Types Type;

	    [CMSField("skill_upgrade")]
	    [CMSReference]
	    [CMSDefault(null)]
	    public Skill Skill;

		[CMSDefault(null)]
		[CMSReference]
	    [CMSField("recipe_to_unlock")]
	    public Potion PotionToUnlock;
    }
}
