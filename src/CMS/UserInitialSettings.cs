/*
 * Holds six integer starting values for a user: hard and soft currency, energy, experience,
 * potions and potion ingredients.
 */
using Rennelor;
using Rennelor.Tools;

namespace CMS
{

    [CMSKey("user_initial_settings")]
    public class UserInitialSettings : CMSDataGroup
    {
        [CMSField("hard_currency")]
        public int HardCurrency { get; private set; }

        [CMSField("soft_currency")]
        public int SoftCurrency { get; private set; }

        [CMSField("energy")]
        public int Energy { get; private set; }

        [CMSField("experience")]
        public int Experience { get; private set; }

        [CMSField("potions")]
        public int Potions { get; private set; }

        [CMSField("potion_ingredients")]
        public int PotionIngredients { get; private set; }
    }
}
