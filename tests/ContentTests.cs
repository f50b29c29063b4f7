/*
 * Tests that parse content JSON with CMSData.Load and check how references between groups resolve,
 * which defaults fill absent fields, which documents are rejected, how the product id is chosen
 * and how spot-the-difference settings are read. They also check the localiser and how the current
 * tutorial is chosen. kCases is spliced into kShop and kTutorials by string concatenation, so both
 * carry the case elements their entries refer to. Tests needing a running user or localiser call
 * TestSupport.StartSystems or NewGame first.
 */
using System;
using System.Collections.Generic;
using CMS;
using Localisation;
using Rennelor;
using Rennelor.Tools;
using TMPro;
using Unicorn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Content loading (CMS), the localiser and the choice of tutorials.
	/// </summary>
	public class ContentTests
	{
		// Newtonsoft reads single-quoted JSON.
		const string kCases = @"
			'case_elements': { 'el_a': { 'dependencies': [] }, 'el_b': { 'dependencies': ['el_a'] }, 'el_c': { 'dependencies': ['el_b'] } },
			'cases': { 'case_1': { 'display_name': 'The Hippogriff', 'case_flow': ['el_a', 'el_b', 'el_c'], 'quests': [] } }";

		/// <summary>
		/// Entries refer to each other by id across groups: sections to offers, offers to shop
		/// items, items to potions, potions to ingredients, and skill tree tiers to upgrade
		/// definitions, skills and potions. empty_offer has no items, to exercise defaults, and
		/// up_xp appears in two tiers.
		/// </summary>
		const string kShop = @"{" + kCases + @",
			'potion_ingredients': { 'toad_eye': { 'sprite_id': 'ing_toad' }, 'bat_wing': { 'sprite_id': 'ing_bat' } },
			'potions': { 'potion_freeze_time': { 'sprite_id': 'pot_freeze', 'name': 'Frost', 'description': 'Stops time',
				'ingredients': ['toad_eye', 'bat_wing'], 'potion_type_settings': { 'potion_type': 'FreezeTime' } } },
			'shop_items': { 'gems_10': { 'action': { 'action_type': 'GrantHardCurrency', 'amount': 10 } },
				'frost': { 'action': { 'action_type': 'GrantPotion', 'potion_id': 'potion_freeze_time' } } },
			'shop_external_offers': { 'gems_small': { 'name': 'Gems', 'description': 'd', 'promotional_banner': '',
				'itunes_product_id': 'i', 'sandbox_itunes_product_id': 'si', 'android_product_id': 'com.game.gems',
				'sandbox_android_product_id': 'com.game.gems.test', 'items': ['gems_10'],
				'shop_offer_type': { 'offer_type': 'Starter', 'unlock_after_case': 'case_1' } } },
			'shop_ingame_offers': { 'frost_offer': { 'name': 'Frost', 'short_description': 's', 'description': 'd', 'hard_currency_price': 5, 'items': ['frost'] },
				'empty_offer': { 'name': 'Empty', 'short_description': 's', 'description': 'd', 'hard_currency_price': 1 } },
			'shop_sections': { 'offers': { 'name': 'Offers', 'description': 'd', 'external_offers': ['gems_small'], 'ingame_offers': ['frost_offer', 'empty_offer'] } },
			'skills': { 'xp': { 'bonus_type': 'xp_boost', 'boost_multiplier': 1.5, 'increase_value': 0 } },
			'upgrade_definitions': {
				'up_xp': { 'name': 'Wisdom', 'description': 'd', 'purchased_sprite_id': 'p', 'not_yet_purchased_sprite_id': 'n', 'cost': 3,
					'upgrade_type_settings': { 'upgrade_type': 'Skill', 'skill_upgrade': 'xp' } },
				'up_frost': { 'name': 'Frost recipe', 'description': 'd', 'purchased_sprite_id': 'p', 'not_yet_purchased_sprite_id': 'n', 'cost': 5,
					'upgrade_type_settings': { 'upgrade_type': 'potion_recipe', 'recipe_to_unlock': 'potion_freeze_time' } } },
			'skill_tree': { 'skill_tree': { 'upgrade_tiers': [ { 'upgrades_for_tier': ['up_xp'] }, { 'upgrades_for_tier': ['up_frost', 'up_xp'] } ] } }
		}";

		// Tutorials in dictionary order (t_follow before its parent); see GetCurrentTutorial.
		const string kTutorials = @"{" + kCases + @",
			'tutorial': {
				't_follow': { 'scene': 'CaseSelect', 'parent': 't_intro', 'case_element_dependency': null, 'can_be_shown_multiple_times': false,
					'case_element_that_ends_tutorial': null, 'controller_prefab': null, 'tutorial_data': [] },
				't_intro': { 'scene': 'CaseSelect', 'parent': null, 'case_element_dependency': null, 'can_be_shown_multiple_times': false,
					'case_element_that_ends_tutorial': null, 'controller_prefab': null,
					'tutorial_data': [ { 'message_type': 'Popup', 'text': 'Welcome', 'text_ref': null, 'radius': 2.5 } ] },
				't_repeat': { 'scene': 'ProfileDisplay', 'parent': 't_intro', 'case_element_dependency': null, 'can_be_shown_multiple_times': true,
					'case_element_that_ends_tutorial': null, 'controller_prefab': null, 'tutorial_data': [] },
				't_case': { 'scene': 'CaseHub', 'parent': null, 'case_element_dependency': 'el_a', 'can_be_shown_multiple_times': false,
					'case_element_that_ends_tutorial': 'el_b', 'controller_prefab': null, 'tutorial_data': [] },
				't_case_end': { 'scene': 'Intro', 'parent': null, 'case_element_dependency': null, 'can_be_shown_multiple_times': false,
					'case_element_that_ends_tutorial': 'el_b', 'controller_prefab': null, 'tutorial_data': [] }
			}
		}";

		[Fact]
		public void GameContentLoadsAtStartup()
		{
			// With no user JSON, the systems start on the game's own content.
			TestSupport.StartSystems();
			CMSData content = MainController.Instance.CMSData;
			Assert.False(MiscSettingsUtils.IsLowEndDevice(content.MiscSettings));

			// Tips list every tip; a rub scene without a bundle of its own is drawn from the game's rubbing placeholder.
			CMSData own = CMSData.Load(@"{ 'tips': { 'a': { 'tip': 'A' }, 'b': { 'tip': 'B' } }, 'rub_scene_definition': { 'desk': {
				'rub_type': 'On', 'pixel_reduction_factor': 4, 'paintbrush_texture_name': 'p', 'rub_spell_follow_finger_fx_name': 'f',
				'substance_clean_follow_finger_fx_name': 'f', 'substance_blast_fx_name': 'f', 'swipe_opacity_percentage': 60 } } }");
			// Tips come back in the order they are listed.
			Assert.Equal(new[] { "A", "B" }, own.TipData.GetTips());
			RubSceneDefinition rubScene = own.RubSceneDefinitionData["desk"];
			// With no sound type given, the rub scene uses Dry.
			Assert.Equal(RubScene.RubSfxType.Dry, rubScene.SubstanceRubSoundFXType);
			Assert.Equal(content.PlaceholderBundlesData["placeholder_rubbing"].GetAssetBundleUri(), rubScene.GetAssetBundleUri());
		}

		[Fact]
		public void ReferencesResolveAcrossGroupsIntoArraysAndNestedCollections()
		{
			CMSData content = CMSData.Load(kShop);

			ShopSection section = content.ShopSectionData["offers"];
			ShopExternalOffer gems = content.ShopExternalOfferData["gems_small"];
			// References resolve to the same loaded instances, so the checks use Assert.Same.
			Assert.Same(gems, section.ExternalOffers[0]);
			Assert.Equal(new[] { "frost_offer", "empty_offer" }, Array.ConvertAll(section.InGameOffers, o => o.Id));
			Assert.Equal(ShopOfferType.Type.Starter, gems.ShopOfferType.OfferType);
			// unlock_after_case resolves to the loaded case itself.
			Assert.Same(content.CasesData["case_1"], gems.ShopOfferType.UnlockAfterCase);
			Assert.Equal(10, gems.ShopItems[0].ShopItemAction.Amount);

			Potion potion = content.PotionsData["potion_freeze_time"];
			ShopItemAction grant = section.InGameOffers[0].ShopItems[0].ShopItemAction;
			Assert.Equal(ShopItemAction.Type.GrantPotion, grant.ActionType);
			Assert.Same(potion, grant.Potion);
			// Index 1 is the second listed ingredient, bat_wing.
			Assert.Equal("ing_bat", potion.Ingredients[1].SpriteID);
			Assert.Equal(Potion.Types.FreezeTime, potion.TypeSettings.Type);

			UpgradeTier[] tiers = content.SkillTreeData["skill_tree"].SkillTreeArray;
			Assert.Equal(2, tiers.Length);
			// Tier 1 lists up_frost first, whose recipe resolves to the loaded potion, and reuses
			// the same up_xp instance as tier 0.
			Assert.Same(potion, tiers[1].UpgradesForTier[0].TypeSettings.PotionToUnlock);
			Assert.Same(content.UpgradeDefinitionsData["up_xp"], tiers[1].UpgradesForTier[1]);
			Assert.Equal(Skill.Types.xp_boost, tiers[0].UpgradesForTier[0].TypeSettings.Skill.Type);
			Assert.Equal(1.5f, content.SkillData["xp"].BoostMultiplier);

			Case caseDef = content.CasesData["case_1"];
			Assert.Equal("The Hippogriff", caseDef.DisplayName);
			// el_b's dependency is el_a's own object, and el_c is found as the element that
			// follows el_b.
			Assert.Same(caseDef.CaseFlow[0], caseDef.CaseFlow[1].Dependencies[0]);
			Assert.Same(caseDef.CaseFlow[2], TutorialUtils.GetChildCaseElement(caseDef, caseDef.CaseFlow[1]));
		}

		[Fact]
		public void DefaultsApplyOnlyWhenAbsent()
		{
			CMSData content = CMSData.Load(kShop);

			ShopItemAction frost = content.ShopItemData["frost"].ShopItemAction;
			// The potion grant has no amount, so it reads 0, and it has no ingredient.
			Assert.Equal(0, frost.Amount);
			Assert.Null(frost.PotionIngredient);
			Assert.Null(content.ShopItemData["gems_10"].ShopItemAction.Potion);
			// An offer with no items gets null, not an empty array.
			Assert.Null(content.ShopInGameOfferData["empty_offer"].ShopItems);
			Assert.Equal(0, content.ShopExternalOfferData["gems_small"].ShopOfferType.ExpiresInDays);
			Assert.Null(content.UpgradeDefinitionsData["up_xp"].TypeSettings.PotionToUnlock);

			// Radius takes its given 2.5, while the absent position defaults to 0.
			TutorialElement element = CMSData.Load(kTutorials).TutorialData["t_intro"].TutorialElements[0];
			Assert.Equal(TutorialElement.MessageType.Popup, element.messageType);
			Assert.Equal(2.5f, element.Radius);
			Assert.Equal(0f, element.PositionX);

			// Groups absent from the content: keyed ones are empty, settings ones null.
			Assert.Empty(content.TipData);
			Assert.Null(content.RateAppSettings);

		}

		[Theory]
		[InlineData("{ 'tips': { 'tip_1': { } } }", "tips/tip_1.tip")]
		[InlineData("{ 'quests': { 'q': { 'tier': 'Platinum' } } }", "Platinum")]
		[InlineData("{ 'cases': { 'c': { 'display_name': 'C', 'case_flow': ['el_nowhere'], 'quests': [] } } }", "el_nowhere")]
		[InlineData("{ 'mailbox_settings': { 'a': { 'message_expiry_days': 1 }, 'b': { 'message_expiry_days': 2 } } }", "one entry")]
		public void FaultyContentIsRejected(string json, string message)
		{
			// Each faulty document throws a FormatException whose message names the fault: the
			// path of a missing tip field, an unknown tier value, an element id that does not
			// resolve, or a settings group holding more than one entry.
			FormatException error = Assert.Throws<FormatException>(() => CMSData.Load(json));
			Assert.Contains(message, error.Message);
		}

		[Fact]
		public void ProductIdIsTheSandboxIdForInternalPurchases()
		{
			ShopExternalOffer gems = CMSData.Load(kShop).ShopExternalOfferData["gems_small"];
			// Config.InternalIAP is static, so finally restores false even if an assertion fails.
			try {
				Config.InternalIAP = true;
				Assert.Equal("com.game.gems.test", gems.ProductId);
				Config.InternalIAP = false;
				Assert.Equal("com.game.gems", gems.ProductId);
			} finally {
				Config.InternalIAP = false;
			}
		}

		[Fact]
		public void SpotTheDifferenceSettingsIndexByStarsAndLevel()
		{
			SpotTheDifferenceSettings settings = CMSData.Load(@"{ 'spot_the_difference_settings': { 'default': {
				'number_of_differences': [3, 4, 5], 'multiplier_times': [8.0, 6.5],
				'time_bonus': [ { 'up_to_seconds_per_item': 5.0, 'points': 500 } ] } } }").SpotTheDifferenceSettings;

			// 2.7 stars gives 5 differences and 0 stars gives 3.
			Assert.Equal(5, SpotTheDifferenceSettingsUtils.GetNumberOfDifferences(settings, 2.7f));
			Assert.Equal(3, SpotTheDifferenceSettingsUtils.GetNumberOfDifferences(settings, 0f));
			// Level 1 reads the first multiplier time and level 2 the second, so levels count from
			// 1.
			Assert.Equal(8f, SpotTheDifferenceSettingsUtils.GetMultiplierCooldown(settings, 1));
			Assert.Equal(6.5f, SpotTheDifferenceSettingsUtils.GetMultiplierCooldown(settings, 2));
			Assert.Equal(500, settings.TimeBonusLevels[0].Points);
		}

		[Fact]
		public void LocaliserFillsArgumentsAndShowsUnknownKeysAsThemselves()
		{
			TestSupport.NewGame();

			Assert.Equal("OK", Localiser.Localise("button_ok"));
			Assert.Equal("Case 3", "case_select_name_template".Localise("3"));
			// Arguments fill the key's placeholders in order.
			Assert.Equal("Buy Gems for £1.99?", Localiser.Localise("confirm_iap_purchase", new string[] { "Gems", "£1.99" }));
			// This key keeps a placeholder that the caller fills with string.Format.
			Assert.Equal("Free energy in 2:05", string.Format(Localiser.Localise("shop_free_energy"), "2:05"));
			// An unknown key comes back unchanged, and its argument is ignored.
			Assert.Equal("no_such_key", "no_such_key".Localise("unused"));
		}

		[Fact]
		public void LocalisedMeshKeepsItsMaterialPresetWithTheLanguageFont()
		{
			TestSupport.NewGame();
			TextMeshPro mesh = new GameObject("Label").AddComponent<TextMeshPro>();
			TextMeshPro other = new GameObject("Other").AddComponent<TextMeshPro>();
			// Both meshes share one preset material with a non-default _ZTestMode.
			Material preset = new Material(mesh.fontSharedMaterial);
			preset.SetFloat("_ZTestMode", 4f);
			mesh.fontSharedMaterial = preset;
			other.fontSharedMaterial = preset;

			// Localising swaps in a new material with the language font's texture that keeps the
			// preset's _ZTestMode.
			Localiser.LocaliseMesh(mesh, "potion_brewing_brew_button");
			Assert.Equal("Brew", mesh.text);
			Material localised = mesh.fontSharedMaterial;
			Assert.NotSame(preset, localised);
			Assert.NotNull(localised.mainTexture);
			Assert.Equal(4f, localised.GetFloat("_ZTestMode"));

			// Reassigning again, or another mesh with the same preset, gives the same material.
			mesh.ReassignMeshMaterial();
			other.ReassignMeshMaterial();
			Assert.Same(localised, mesh.fontSharedMaterial);
			Assert.Same(localised, other.fontSharedMaterial);
		}

		[Fact]
		public void CurrentTutorialFollowsParentsAndRepeats()
		{
			User user = TestSupport.StartSystems().User;
			TutorialData tutorials = CMSData.Load(kTutorials).TutorialData;
			// Passing no case lets case-bound tutorials be judged without a case.
			Func<SceneManager.SceneName, CMS.Tutorial> current = scene => TutorialUtils.GetCurrentTutorial(tutorials, scene, user, null);

			Assert.Equal("t_intro", current(SceneManager.SceneName.CaseSelect).Id);
			// t_repeat's parent t_intro is not yet viewed, so ProfileDisplay has no tutorial.
			Assert.Null(current(SceneManager.SceneName.ProfileDisplay));
			user.TutorialSequenceViewed("t_intro");
			// t_follow is listed before its parent, yet only becomes current once t_intro is
			// viewed.
			Assert.Equal("t_follow", current(SceneManager.SceneName.CaseSelect).Id);
			user.TutorialSequenceViewed("t_follow");
			Assert.Null(current(SceneManager.SceneName.CaseSelect));

			// A repeatable tutorial stays current once viewed.
			user.TutorialSequenceViewed("t_repeat");
			Assert.Equal("t_repeat", current(SceneManager.SceneName.ProfileDisplay).Id);

			// Without a case the case window does not apply.
			Assert.Equal("t_case", current(SceneManager.SceneName.CaseHub).Id);

			// The cheat suppresses even a repeatable tutorial; finally turns it off again for
			// other tests.
			Cheats.Instance.DisableTutorial = true;
			try {
				Assert.Null(current(SceneManager.SceneName.ProfileDisplay));
			} finally {
				Cheats.Instance.DisableTutorial = false;
			}
		}

		[Fact]
		public void CaseTutorialShowsBetweenItsElementAndTheNextThenEnds()
		{
			CMSData content = CMSData.Load(kTutorials);
			Case caseDef = content.CasesData["case_1"];
			User user = null;
			// Each call restarts the systems with a user who has completed the given elements of
			// case_1.
			Func<string, CMS.Tutorial> current = done => TutorialUtils.GetCurrentTutorial(content.TutorialData, SceneManager.SceneName.CaseHub,
				user = TestSupport.StartSystems("{ '_completedCaseElements': { 'case_1': [" + done + "] } }").User, caseDef);

			// No elements done gives nothing; with el_a done t_case shows; once el_b is also done
			// it has ended.
			Assert.Null(current(""));
			Assert.Equal("t_case", current("'el_a'").Id);
			Assert.Null(current("'el_a', 'el_b'"));

			// Finishing el_b ends both tutorials it ends, and the user saves it.
			Assert.False(user.IsTutorialSequenceViewed("t_case"));
			TutorialUtils.CheckForTutorialsToEnd(caseDef.CaseFlow[1], user, content.TutorialData);
			// Reloading shows that both tutorials ended by el_b were saved as viewed, while the
			// unrelated t_intro was not.
			User reloaded = User.LoadOrCreate(MainController.Instance.CMSData.UserInitialSettings);
			Assert.True(reloaded.IsTutorialSequenceViewed("t_case"));
			Assert.True(reloaded.IsTutorialSequenceViewed("t_case_end"));
			Assert.False(reloaded.IsTutorialSequenceViewed("t_intro"));
		}
	}
}
