/*
 * Exercises the store through MainController's StoreManager. The tests open it on the potions
 * section, press or tap buttons, answer the confirmation popup, and then check currencies, energy,
 * trails and popups. Many tests start the systems several times. StartGame's set-up callback is
 * where billing products, the next purchase result and the redeem status are arranged before the
 * game reads them. A gem purchase runs from the billing result through the purchase service's
 * redeem status to a grant, a consume and a message, and each branch is checked by the popup text
 * and the list of owned products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Popups;
using Prime31;
using Server;
using TMPro;
using Unicorn;
using Unicorn.Scenes.CaseHub;
using Unicorn.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The store's panels and prompts, opened as the potion popup opens it, and in-app purchases on the billing and server stand-ins.
	/// </summary>
	public class StoreTests
	{
		/// <summary>
		/// Expected when billing was never set up and when no purchase result was arranged. It is
		/// compared in full, so any change in wording breaks those tests.
		/// </summary>
		const string kFailed = "Cannot connect to the store.\nYour purchase could not be completed. You have not been charged.";
		/// <summary>
		/// Expected when the redeem status is left unset, and after billing error -1002.
		/// </summary>
		const string kUnverified = "Your purchase could not be verified. Please try again later.";

		/// <summary>
		/// Both properties read through Instance each time, so after the systems restart they
		/// return the newest controller and user.
		/// </summary>
		static MainController Main { get { return MainController.Instance; } }
		static User U { get { return Main.User; } }

		/// <summary>Starts the game systems after the set-up (stand-ins, a saved user) is done.</summary>
		static void StartGame(Action setUp = null, string savedUser = null)
		{
			TestSupport.StartSystems(savedUser, setUp);
			TestSupport.Run(0.1f);
		}

		/// <summary>Billing supported, selling every external offer at £n.99.</summary>
		static void Billing()
		{
			// Prices follow the list order: gems_01 is £1.99, gems_02 £2.99, up to gems_offer_01
			// at £6.99, which is the price the 200-gem button is expected to show.
			GoogleIAB.SetBillingSupported(new[] { "gems_01", "gems_02", "gems_03", "gems_04", "gems_05", "gems_offer_01" }
				.Select((id, i) => new GoogleSkuInfo(id, "£" + (i + 1) + ".99", "GBP")).ToArray());
		}

		static StoreUI OpenStore(bool tutorial = false, Action clicked = null, Action confirmed = null, Action back = null)
		{
			// The three hooks and the tutorial flag are passed through so the tutorial test can
			// count the calls. Returns null if no StoreUI opened.
			Main.StoreManager.Open(StoreManager.Sections.Potions, null, -10f, clicked, confirmed, back, tutorial);
			TestSupport.Run(0.1f);
			return Object.FindObjectOfType<StoreUI>();
		}

		static string[] Texts(Component root)
		{
			return root.GetComponentsInChildren<TextMeshPro>().Select(t => t.text).ToArray();
		}

		/// <summary>The active store button of type T showing the text.</summary>
		static T Button<T>(string text) where T : ShopItemButton
		{
			// Matches any text among the button's children; First throws if no button of type T
			// shows it.
			return Object.FindObjectsOfType<T>().First(b => Texts(b).Contains(text));
		}

		static void Press(Component item)
		{
			item.GetComponent<tk2dUIItem>().SimulateClick();
			TestSupport.Run(0.1f);
		}

		/// <summary>Taps the middle of the button on the screen as a finger does: down, a frame, up.</summary>
		static void Tap(Component button)
		{
			// Taps the collider's centre in screen space, so the press goes through real
			// hit-testing, unlike Press, which calls SimulateClick directly.
			Vector2 px = Camera.WorldToScreen(button.GetComponent<Collider>().bounds.center);
			EngineLoop.TouchDown(px);
			TestSupport.Run(TestSupport.kFrame);
			EngineLoop.TouchUp(px);
			TestSupport.Run(0.1f);
		}

		/// <summary>
		/// Null when no popup is open, which tests use to show that nothing was prompted.
		/// </summary>
		static PopupUI Prompt { get { return Object.FindObjectOfType<PopupUI>(); } }

		static string PromptText(string label = "Text")
		{
			return Prompt.transform.Find(label).GetComponent<TextMeshPro>().text;
		}

		static void PressPrompt(string button = "Confirm")
		{
			Press(Prompt.transform.Find(button));
		}

		static bool Plays(string trail)
		{
			// Trails are cloned under the main controller with the (Clone) suffix; Find returns
			// null if one was never spawned.
			return Main.transform.Find(trail + "(Clone)").GetComponent<ParticleSystem>().isPlaying;
		}

		static bool Clickable(Component button)
		{
			// A purchase disables the button's collider while it is pending, so the enabled
			// collider serves as the clickable flag.
			return button.GetComponent<Collider>().enabled;
		}

		[Fact]
		public void StoreOpenedFromPotionPopupShowsThreePanelsAndGemPressEndsInPurchaseFailed()
		{
			StartGame();
			U.TutorialSequenceViewed("potions_tutorial");
			// Marking the potions tutorial as seen and removing one frost flower before brewing
			// lets the confirmed brew prompt lead into the store.
			U.AddIngredient("ingredient_frost_flower", -1);
			TestSupport.LoadScene("CaseSelect");
			TestSupport.Run(0.2f);
			Press(Object.FindObjectsOfType<tk2dUIItem>().First(i => i.name == "PotionsButton"));
			var row = Object.FindObjectsOfType<PotionBrewingPotionUi>().First(p => p.PotionDef.Id == "potion_freeze_time");
			Press(row.transform.Find("BrewButton"));
			PressPrompt();

			var gems = Button<GemButton>("HANDFUL OF GEMS");
			// Billing was never set up, so the gem press fails at once. The failure popup shows,
			// the button is clickable again and the spinner is hidden.
			Press(gems);
			Assert.Equal(kFailed, PromptText());
			Assert.True(Clickable(gems));
			Assert.False(Main.transform.Find("Spinner(Clone)").gameObject.activeSelf);
		}

		[Fact]
		public void EnergyOfferBoughtSpendsGemsGrantsEnergyPlaysTrailAndRefreshesStatBar()
		{
			StartGame();
			OpenStore();
			// The Facebook button is also a ShopItemButton in the energy panel, so it is excluded
			// from the count.
			Assert.Equal(3, Object.FindObjectOfType<EnergyPanel>().GetComponentsInChildren<ShopItemButton>().Count(b => b.name != "Facebook"));
			var button = Button<ShopItemButton>("ENERGY BOOST");
			Assert.Contains("10", Texts(button));
			Assert.Contains("8", Texts(button));

			Press(button);
			Assert.Equal("Energy Boost", PromptText("Title"));
			Assert.Equal("Buy for 8 gems", PromptText("Confirm/Label"));
			Assert.Equal(50, U.GetHardCurrency());
			PressPrompt();
			// The default user holds 50 gems. The boost costs 8 and gives 10 energy, and energy
			// ends at 40, so the user started at 30.
			Assert.Equal(42, U.GetHardCurrency());
			Assert.Equal(40, U.CurrentEnergy);
			Assert.True(Plays("EnergyTrail"));
			Assert.Contains("40", Texts(Main.GetUserStatUI()));

			TestSupport.Run(2f);
			Press(Object.FindObjectOfType<StoreUI>().transform.Find("Back"));
			Assert.Null(Object.FindObjectOfType<StoreUI>());
		}

		[Fact]
		public void EnergyPanelChecksGemsAndCapShowsCooldownAndRoutesFacebook()
		{
			StartGame();
			var panels = OpenStore().transform.Find("Panels");
			var cooldown = panels.Find("Energy/Cooldown").gameObject;
			Assert.False(cooldown.activeSelf);
			// Losing 5 energy shows the cooldown, whose countdown starts at 5:00.
			U.AddEnergy(-5);
			TestSupport.Run(0.1f);
			Assert.Equal("Free energy in 5:00", cooldown.GetComponent<TextMeshPro>().text);

			// 50 − 45 leaves 5 gems, short of the boost's 8, and energy becomes 25 + 70 = 95.
			U.AddHardCurrency(-45);
			U.AddEnergy(70);
			Press(Button<ShopItemButton>("ENERGY BOOST"));
			Assert.Equal("Not enough gems", PromptText("Title"));
			PressPrompt();
			TestSupport.Run(0.5f);
			// Confirming Not enough gems slides the panels to centre the Gems panel: the
			// container's x equals minus the Gems panel's local x, to 2 decimal places.
			Assert.Equal(-panels.Find("Gems").localPosition.x, panels.localPosition.x, 2);

			// With 105 gems the price is met, but 95 + 10 = 105 is over 99, so the cap prompt
			// shows instead.
			U.AddHardCurrency(100);
			Press(Button<ShopItemButton>("ENERGY BOOST"));
			Assert.Equal("Your energy cannot go above 99.", PromptText());
			PressPrompt();

			// No Facebook test login was set, so pressing Connect leaves Facebook unlinked, keeps
			// the connect text and opens no friends list.
			var facebook = Button<ShopItemButton>("Connect");
			Press(facebook);
			Assert.False(FacebookManager.Instance.IsFacebookLinked());
			Assert.Contains("Connect to Facebook for free energy!", Texts(facebook));
			Assert.False(FacebookFriendsList.IsOpen());
		}

		[Theory]
		[InlineData(false, "Invite", "Invite friends")]
		[InlineData(true, "Ask", "Ask friends for energy")]
		public void LinkedTheFacebookButtonInvitesWithoutFriendsElseRequestsEnergy(bool friends, string label, string title)
		{
			StartGame(() => {
				// Both cases seed two friends with game data; the friends flag only decides
				// whether the login returns them.
				FB.TestLogIn("me", "Me", friends ? new Dictionary<string, string> { { "fb_ann", "Ann" }, { "fb_bo", "Bo" } } : new Dictionary<string, string>());
				FriendsService.SetFriendsData(new FriendGameData { UserId = "u_ann", FacebookId = "fb_ann", Level = 3 }, new FriendGameData { UserId = "u_bo", FacebookId = "fb_bo" });
			});
			FacebookManager.Instance.Login(null, true);
			TestSupport.Run(0.2f);
			OpenStore();
			Press(Button<ShopItemButton>(label));
			var list = Object.FindObjectOfType<FacebookFriendsList>();
			Assert.Contains(title, Texts(list));
			// A request to the two friends is sent and closes the list; an invite to nobody is cancelled and leaves it open.
			Press(list.transform.Find("SendButton"));
			Assert.Equal(!friends, FacebookFriendsList.IsOpen());
		}

		[Fact]
		public void StoreTutorialEnergyPurchaseIsFreeAndRunsTheHooks()
		{
			StartGame();
			// With no gems, the Free label and the unchanged balance of 0 show that the tutorial
			// purchase costs nothing.
			U.AddHardCurrency(-50);
			U.AddEnergy(-20);
			int clicked = 0, confirmed = 0, back = 0;
			OpenStore(true, () => clicked++, () => confirmed++, () => back++);
			// Tap rather than Press, so the clicked hook fires through real touch input.
			Tap(Button<ShopItemButton>("ENERGY BOOST"));
			Assert.Equal(1, clicked);
			Assert.Equal("Free", PromptText("Confirm/Label"));
			Tap(Prompt.transform.Find("Confirm"));
			Assert.Equal(1, confirmed);
			Assert.Equal(30, U.CurrentEnergy);
			Assert.Equal(0, U.GetHardCurrency());

			// The first back press only closes the store; the back hook runs on the second.
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Null(Object.FindObjectOfType<StoreUI>());
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Equal(1, back);
		}

		[Fact]
		public void GemsPanelListsOffersWithBestDealOnTwoLinesAndPricesFromTheInventory()
		{
			StartGame();
			OpenStore();
			Assert.Equal(5, Object.FindObjectOfType<GemsPanel>().GetComponentsInChildren<GemButton>().Length);
			var best = Button<GemButton>("BEST DEAL");
			Assert.Contains("TREASURE", Texts(best));
			Assert.Contains("CHEST", Texts(best));
			// Without Billing, every gem button shows Unavailable.
			Assert.All(Object.FindObjectOfType<GemsPanel>().GetComponentsInChildren<GemButton>(), b => Assert.Contains("Unavailable", Texts(b)));

			// Restarting with Billing makes the prices come from the SKU list.
			StartGame(Billing);
			OpenStore();
			Assert.Contains("£1.99", Texts(Button<GemButton>("HANDFUL OF GEMS")));
			Assert.Contains("£6.99", Texts(Button<GemButton>("200")));
		}

		[Fact]
		public void OffersPanelStatesOfThePotionBundleAndTheSkillTree()
		{
			StartGame();
			OpenStore();
			var bundle = Button<PotionButton>("BUNDLE");
			Assert.Equal(3, Object.FindObjectsOfType<PotionButton>().Length);
			Assert.Contains("Gems", Texts(Object.FindObjectOfType<OffersPanel>().GetComponentInChildren<GemButton>()));
			Assert.Equal(new[] { "potion_bundle", "bundle_sc_energy_ingredients", "bundle_energy_potions" },
				Object.FindObjectsOfType<PotionButton>().Select(b => b.transform.Find("Icon").GetComponent<tk2dSprite>().CurrentSprite.name));
			// A fresh user's bundle starts ready to unlock, and pressing it opens the skill tree
			// at level 1.
			Assert.Equal(PotionButton.State.readyToUnlock, bundle.CurrentState);

			Press(bundle);
			var tree = Object.FindObjectOfType<SkillTreeUI>();
			Assert.Contains("Level 1", Texts(tree));
			Assert.Contains("Lucent Tonic recipe", Texts(tree));
			// Marking the upgrades tutorial as seen before closing leaves the bundle locked, with
			// a level-2 hint.
			U.TutorialSequenceViewed("upgrades_tutorial");
			Press(tree.transform.Find("Close"));
			Assert.Null(Object.FindObjectOfType<SkillTreeUI>());
			Assert.Equal(PotionButton.State.locked, bundle.CurrentState);
			Assert.Contains("Unlocks at level 2", Texts(bundle));

			Press(bundle);
			Assert.Null(Prompt);

			// Restarting at level 2 with two upgrades bought makes the bundle ready to unlock
			// again, with the hint showing.
			StartGame(null, "{ \"_level\": 2, \"_tutorialsViewed\": [\"upgrades_tutorial\"], \"_upgradesPurchased\": [\"recipe_max_out_multiplier\", \"upgrade_energy_cap_1\"] }");
			OpenStore();
			bundle = Button<PotionButton>("BUNDLE");
			Assert.Equal(PotionButton.State.readyToUnlock, bundle.CurrentState);
			Assert.True(bundle.transform.Find("ReadyToUnlock/Hint").gameObject.activeSelf);
			Press(bundle);
			tree = Object.FindObjectOfType<SkillTreeUI>();
			// Keeps texts longer than two characters other than the title, and takes the first
			// five in child order.
			Assert.Equal(new[] { "Level 2", "Owl's Insight recipe", "600", "Stamina", "800" }, Texts(tree).Where(t => t.Length > 2 && t != "Potion Bundle").Take(5));
			Assert.Equal(new[] { false, true }, new[] { "Slot0", "Slot1" }.Select(n => tree.transform.Find(n + "/Purchased").gameObject.activeSelf));
			Assert.Equal(new[] { true, false, true, false }, new[] { "Line0", "Line1", "LineIn", "LineOut" }.Select(n => tree.transform.Find(n).gameObject.activeSelf));

			// Level 2's tier bought, level 1's not: with the level-2 potion listed first, the level-1
			// one is still checked against its own tier.
			StartGame(null, "{ \"_level\": 2, \"_tutorialsViewed\": [\"upgrades_tutorial\"], \"_upgradesPurchased\": [\"recipe_max_out_multiplier\", \"recipe_max_out_hints\", \"upgrade_energy_cap_1\"] }");
			CMS.ShopItem[] items = Main.CMSData.ShopInGameOfferData["potion_bundle"].ShopItems;
			(items[0], items[1]) = (items[1], items[0]);
			OpenStore();
			Assert.Equal(PotionButton.State.readyToUnlock, Button<PotionButton>("BUNDLE").CurrentState);
		}

		[Fact]
		public void UnlockedBundleAndItemOffersGrantEveryItem()
		{
			// At level 2 with all four upgrades bought the bundle is unlocked; the JSON also sets
			// 100 gems and 30 energy.
			StartGame(null, "{ \"_level\": 2, \"_hardCurrency\": 100, \"_energy\": 30, \"_tutorialsViewed\": [\"upgrades_tutorial\"], " +
				"\"_upgradesPurchased\": [\"recipe_max_out_multiplier\", \"upgrade_xp_boost_1\", \"recipe_max_out_hints\", \"upgrade_energy_cap_1\"] }");
			OpenStore();
			var bundle = Button<PotionButton>("BUNDLE");
			Assert.Equal(PotionButton.State.unlocked, bundle.CurrentState);
			Press(bundle);
			Assert.Equal("Potion Bundle", PromptText("Title"));
			PressPrompt();
			// The bundle takes 40 gems, from 100 to 60, and grants 3 max-out hints potions.
			Assert.Equal(60, U.GetHardCurrency());
			Assert.Equal(3, U.GetPotionCount("potion_max_out_hints"));

			Press(Button<PotionButton>("EXPLORER"));
			PressPrompt();
			// Explorer costs 30 gems, from 60 to 30, and grants 1000 soft currency, 20 energy (30
			// to 50) and 3 moonstones.
			Assert.Equal(30, U.GetHardCurrency());
			Assert.Equal(1000, U.GetSoftCurrency());
			Assert.Equal(50, U.CurrentEnergy);
			Assert.Equal(3, U.GetIngredientCount("ingredient_moonstone"));
			Assert.True(Plays("SoftCurrencyTrail"));

			// 50 + 40 = 90 energy; another Explorer would reach 110, over 99, so the cap prompt
			// shows.
			U.AddEnergy(40);
			TestSupport.Run(2f);
			Press(Button<PotionButton>("EXPLORER"));
			Assert.Equal("Your energy cannot go above 99.", PromptText());
			PressPrompt();
			// With 29 gems, neither the 30-gem Explorer nor the 40-gem bundle is affordable.
			U.AddHardCurrency(-1);
			Press(Button<PotionButton>("EXPLORER"));
			Assert.Equal("Not enough gems", PromptText("Title"));
			PressPrompt("Cancel");
			Press(bundle);
			Assert.Equal("Not enough gems", PromptText("Title"));
		}

		/// <summary>
		/// Shared by the purchase tests. It buys gems_01 at £1.99, checks the button is unclickable
		/// while the purchase is pending, and returns the button for later checks.
		/// </summary>
		static GemButton BuyGems()
		{
			OpenStore();
			var button = Button<GemButton>("HANDFUL OF GEMS");
			Press(button);
			Assert.False(Clickable(button));
			Assert.Equal("Buy Handful of Gems for £1.99?", PromptText());
			PressPrompt();
			TestSupport.Run(0.1f);
			return button;
		}

		[Fact]
		public void VerifiedPurchaseIsRedeemedGrantedAndConsumed()
		{
			// A paid purchase with a signed receipt and redeem status 200 takes the full success
			// path.
			StartGame(() => { Billing(); GoogleIAB.SetNextPurchasePaid("signed"); PurchaseService.SetRedeemStatus(200); });
			var button = BuyGems();
			Assert.True(TestSupport.Playing(GlobalAudio.Instance, "IAPPurchaseSuccess"));
			Assert.Equal("Handful of Gems has been added to your account.", PromptText());
			// The Handful of Gems adds 60 gems, from 50 to 110, and the product is consumed.
			Assert.Equal(110, U.GetHardCurrency());
			Assert.Empty(GoogleIAB.OwnedProductIds);
			Assert.Contains(PurchaseService.Events, e => e.StartsWith("iap(product_id=gems_01"));
			PressPrompt();
			Assert.True(Plays("HardCurrencyTrail"));
			TestSupport.Run(0.3f);
			// The button becomes clickable again only after the trail and a short wait.
			Assert.True(Clickable(button));
		}

		[Fact]
		public void RedeemErrorsConsumeOrOfferRetry()
		{
			// Redeem status 460 consumes the product without granting gems or showing a prompt.
			StartGame(() => { Billing(); GoogleIAB.SetNextPurchasePaid("signed"); PurchaseService.SetRedeemStatus(460); });
			BuyGems();
			Assert.Null(Prompt);
			Assert.Empty(GoogleIAB.OwnedProductIds);
			Assert.Equal(50, U.GetHardCurrency());

			// With the redeem status unset, verification fails. Cancelling the retry shows the
			// cannot-complete message and leaves the product owned.
			StartGame(() => { Billing(); GoogleIAB.SetNextPurchasePaid("signed"); });
			BuyGems();
			Assert.Equal(kUnverified, PromptText());
			PressPrompt("Cancel");
			Assert.Equal("The purchase cannot be completed.", PromptText());
			Assert.Single(GoogleIAB.OwnedProductIds);

			StartGame(() => { Billing(); GoogleIAB.SetNextPurchasePaid("signed"); });
			BuyGems();
			// Setting status 200 before confirming the retry grants the 60 gems and consumes the
			// product.
			PurchaseService.SetRedeemStatus(200);
			PressPrompt();
			TestSupport.Run(0.1f);
			Assert.Equal(110, U.GetHardCurrency());
			Assert.Empty(GoogleIAB.OwnedProductIds);
		}

		[Fact]
		public void FailedPurchasesShowTheirPopups()
		{
			// Billing error -1002 still shows the unverified prompt. Once an owned purchase
			// exists, confirming redeems and consumes it.
			StartGame(() => { Billing(); GoogleIAB.SetNextPurchaseFailed(-1002); PurchaseService.SetRedeemStatus(200); });
			BuyGems();
			Assert.Equal(kUnverified, PromptText());
			GoogleIAB.AddOwnedPurchase("gems_01", "signed");
			PressPrompt();
			TestSupport.Run(0.1f);
			Assert.Equal(110, U.GetHardCurrency());
			Assert.Empty(GoogleIAB.OwnedProductIds);

			// Billing error 7 shows the already-owned message.
			StartGame(() => { Billing(); GoogleIAB.SetNextPurchaseFailed(7); });
			BuyGems();
			Assert.Equal("You already own this item.", PromptText());

			StartGame(Billing);
			BuyGems();
			Assert.Equal(kFailed, PromptText());
		}

		[Fact]
		public void PurchasesOwnedAtStartUpAreRedeemedAndConsumed()
		{
			// A gems_02 purchase owned at start-up is redeemed without opening the store: 50 + 140
			// = 190.
			StartGame(() => { Billing(); GoogleIAB.AddOwnedPurchase("gems_02", "signed"); PurchaseService.SetRedeemStatus(200); });
			TestSupport.Run(0.1f);
			Assert.Equal(190, U.GetHardCurrency());
			Assert.Empty(GoogleIAB.OwnedProductIds);
		}
	}
}
