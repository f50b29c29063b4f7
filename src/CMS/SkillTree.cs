/*
 * Describes the skill tree as an ordered array of upgrade tiers, where each tier is an array of
 * references to UpgradeDefinition entries; both arrays default to null.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class SkillTreeData : Dictionary<string, SkillTree>
    {
    }

	[CMSKey("skill_tree")]
	public class SkillTree : CMSDataGroup
	{
		[CMSField("upgrade_tiers")]
		[CMSDefault(null)]
		public UpgradeTier[] SkillTreeArray;
	}

	public class UpgradeTier : CMSDataCollection
	{
		[CMSReference]
		[CMSField("upgrades_for_tier")]
		[CMSDefault(null)]
		public UpgradeDefinition[] UpgradesForTier;
    }
}
