using System.Collections.Generic;
using System.Linq;
using CMS;
using Newtonsoft.Json;

namespace Unicorn
{
    /// <summary>
    /// Potion part of the user: potions and ingredients owned, and the recipes known. A recipe is
    /// known unless a skill-tree upgrade unlocks it, in which case buying that upgrade teaches it.
    /// </summary>
    public partial class User
    {
        // Null until first used: a new user then gets the initial stock of each potion and ingredient.
        [JsonProperty] private Dictionary<string, int> _potions;
        [JsonProperty] private Dictionary<string, int> _ingredients;

        public int GetPotionCount(string potionId)
        {
            return Count(Stock(true), potionId);
        }

        public int GetIngredientCount(string ingredientId)
        {
            return Count(Stock(false), ingredientId);
        }

        /// <summary>
        /// A negative amount uses potions up; counts never drop below zero.
        /// </summary>
        public void AddPotion(string potionId, int amount)
        {
            Adjust(Stock(true), potionId, amount);
            Save();
        }

        public void AddIngredient(string ingredientId, int amount)
        {
            Adjust(Stock(false), ingredientId, amount);
            Save();
        }

        public bool KnowsPotion(Potion potion)
        {
            int tier;
            UpgradeDefinition recipe = FindRecipeUpgrade(potion.Id, out tier);
            return recipe == null || UpgradePurchased(recipe);
        }

        /// <summary>
        /// The 1-based index of the skill-tree tier whose upgrade unlocks the potion's recipe; 0 when
        /// no upgrade does.
        /// </summary>
        public int GetLevelRequiredForPotionUnlock(string potionId)
        {
            int tier;
            return FindRecipeUpgrade(potionId, out tier) == null ? 0 : tier + 1;
        }

        public bool AtLevelRequiredForPotionUnlock(string potionId)
        {
            return GetLevel() >= GetLevelRequiredForPotionUnlock(potionId);
        }

        public bool CanUserBrewThisPotion(string potionId)
        {
            Potion potion = MainController.Instance.CMSData.PotionsData[potionId];
            return KnowsPotion(potion) && potion.Ingredients.All(i => GetIngredientCount(i.Id) >= 1);
        }

        /// <summary>
        /// Spends one of each ingredient and adds the potion; false (nothing changes) when it cannot be brewed.
        /// </summary>
        public bool BrewPotion(string potionId)
        {
            if (!CanUserBrewThisPotion(potionId)) {
                return false;
            }
            foreach (PotionIngredient ingredient in MainController.Instance.CMSData.PotionsData[potionId].Ingredients) {
                Adjust(Stock(false), ingredient.Id, -1);
            }
            Adjust(Stock(true), potionId, 1);
            Save();
            return true;
        }

        private static UpgradeDefinition FindRecipeUpgrade(string potionId, out int tierIndex)
        {
            UpgradeTier[] tiers = MainController.Instance.CMSData.SkillTreeData["skill_tree"].SkillTreeArray ?? new UpgradeTier[0];
            for (tierIndex = 0; tierIndex < tiers.Length; tierIndex++) {
                foreach (UpgradeDefinition upgrade in tiers[tierIndex].UpgradesForTier ?? new UpgradeDefinition[0]) {
                    UpgradeTypeSettings settings = upgrade.TypeSettings;
                    if (settings != null && settings.Type == UpgradeDefinition.Types.potion_recipe && settings.PotionToUnlock != null && settings.PotionToUnlock.Id == potionId) {
                        return upgrade;
                    }
                }
            }
            return null;
        }

        private Dictionary<string, int> Stock(bool potions)
        {
            if (_potions == null) {
                CMSData data = MainController.Instance.CMSData;
                _potions = Potion.kAllowedPotionIds.ToDictionary(id => id, id => data.UserInitialSettings.Potions);
                _ingredients = data.PotionIngredientsData.Keys.ToDictionary(id => id, id => data.UserInitialSettings.PotionIngredients);
            }
            return potions ? _potions : _ingredients;
        }

        private static int Count(Dictionary<string, int> stock, string id)
        {
            int count;
            return stock.TryGetValue(id, out count) ? count : 0;
        }

        private static void Adjust(Dictionary<string, int> stock, string id, int amount)
        {
            stock[id] = System.Math.Max(0, Count(stock, id) + amount);
        }
    }
}
