/*
 * Defines a skill, kept by id in SkillData, as one bonus kind from Types together with a float
 * boost multiplier and an integer increase value.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class SkillData : Dictionary<string, Skill>
    {
    }

    [CMSKey("skills")]
    public class Skill : CMSDataGroup
    {
        /// <summary>
        /// Declared with new, so within Skill it hides any inherited member named Types.
        /// </summary>
        public new enum Types
        {
            xp_boost,
            energy_cap_increase,
            score_multiplier_cap_increase,
            sc_boost,
			hidden_object_base_score_boost,
			time_bonus_boost,
			hint_bonus_boost,
			hint_speed_boost,
			bonus_ingredient_discovery_chance_boost,
			bonus_sc_discovery_chance_boost,
			timed_object_base_score_boost,
			difference_object_base_score_boost,
			mirrored_object_base_score_boost
        };

        [CMSField("bonus_type")]
        public Types Type;

        [CMSField("boost_multiplier")]
        public float BoostMultiplier;

        [CMSField("increase_value")]
        public int IncreaseValue;
    }
}
