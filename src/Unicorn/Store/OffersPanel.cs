/*
 * Builds the store's offers panel from CMS data. Init clones a template potion button for each
 * in-game offer, places each clone where a placeholder icon sits, and sets up a separate gem
 * button for the first external offer, whose price is fetched from Google afterwards. The first
 * in-game button is a potion bundle whose locked, ready-to-unlock or unlocked state comes from the
 * user's levels and purchased skill-tree upgrades; the others are plain gem-priced items. Clicks
 * go through StoreUI prompts that check the gem balance and energy cap before the purchase is
 * recorded. Gem purchases and swipes disable the button colliders, so Init must have filled the
 * collider array before either happens.
 */
using System.Collections;
using System.Collections.Generic;
using Rennelor;
using Rennelor.InAppPurchase;
using Rennelor.Tools;
using Rennelor.Tools.Extensions;
using UnityEngine;
using Localisation;
using Prime31;

namespace Unicorn.Store
{
	public class OffersPanel : MonoBehaviour
	{
		[SerializeField] private PotionButton BluePrintButton = null;
		[SerializeField] private GemButton GemButton = null;
		[SerializeField] private tk2dSprite[] ButtonIcons = null;

		private StoreUI _storeUI;
		private IAPController _IAPController;

		/// <summary>
		/// Buttons keyed by their CMS offer id, which is the id each click handler receives.
		/// </summary>
		private Dictionary <string , PotionButton> _itemButtons;
		/// <summary>
		/// Indexed like ButtonIcons: slot i holds the clone made for in-game offer i.
		/// </summary>
		private PotionButton[] _buttons;
		/// <summary>
		/// Every entry is toggled by BlockClicks, so each slot must be filled by Init.
		/// </summary>
		private Collider[] _buttonColliders;

		private CMS.ShopInGameOffer[] _cmsInGameOffers;
		private CMS.ShopExternalOffer _gemCMSData;

		private void Awake()
		{
			// The handlers are removed in OnDestroy so these events stop calling into a destroyed
			// panel.
			IT_Gesture.onSwipeStartE += OnSwipeStart;
			IT_Gesture.onSwipeEndE += OnSwipeEnd;
		}

		private void OnDestroy()
		{
			IT_Gesture.onSwipeStartE -= OnSwipeStart;
			IT_Gesture.onSwipeEndE -= OnSwipeEnd;
		}

		public void Init(StoreUI storeUI)
		{
			_storeUI = storeUI;
			_IAPController = MainController.Instance.StoreManager.IAPController;

			// Offer i is paired with ButtonIcons[i], so this list needs at least as many entries
			// as the loop below visits.
			_cmsInGameOffers = MainController.Instance.CMSData.ShopSectionData["offers"].InGameOffers;

			_itemButtons = new Dictionary <string , PotionButton>(ButtonIcons.Length);
			_buttons = new PotionButton[ButtonIcons.Length];
			_buttonColliders = new Collider[ButtonIcons.Length];

			// Covers icons 0 to Length-2; the last icon is left for the gem button. With four
			// icons, offers 0, 1 and 2 get buttons.
			for (int i = 0 , count = ButtonIcons.Length - 1 ; i < count ; i++)
			{
				CMS.ShopInGameOffer cmsInGameOffer = _cmsInGameOffers[i];

				PotionButton button = InitButton(
					i ,
					cmsInGameOffer.Id ,
					cmsInGameOffer.Name ,
					cmsInGameOffer.ShortDescription ,
					cmsInGameOffer.HardCurrencyPrice.ToString("N0" , Locale.Culture) );

				// Button 0 is the potion bundle. Its state is computed after InitButton has stored
				// it in _buttons[0], which SetPotionButtonState reads.
				if (i == 0)
				{
					SetPotionButtonState();
				}
				else
				{
					button.SetState(PotionButton.State.unlocked);
				}
			}

			// Only the clones are kept; the template itself is removed from the panel.
			Destroy(BluePrintButton.gameObject);

			CMS.ShopExternalOffer[] externalOffers = MainController.Instance.CMSData.ShopSectionData["offers"].ExternalOffers;

			_gemCMSData = externalOffers[0];

			string gemAmount = string.Empty;
			string gemName = _gemCMSData.Name;

			// Same split as InitButton. "500 Gems" gives amount "500" and name "Gems"; "1 000
			// Gems" gives "1 000" and "Gems"; words past the third are dropped.
			string[] nameWords = _gemCMSData.Name.Split(' ');
			if (nameWords.Length > 1)
			{
				gemAmount = nameWords.Length == 2 ? nameWords[0] : string.Format("{0} {1}" , nameWords[0] , nameWords[1]);
				gemName = nameWords.Length == 2 ? nameWords[1] : nameWords[2];
			}

			// The price label starts as the localised unavailable text and is replaced only if the
			// Google query finds the product.
			GemButton.Init(
				_gemCMSData.Id ,
				ButtonIcons[3].spriteId ,
				null ,
				gemAmount ,
				gemName ,
				_gemCMSData.Description ,
				string.Empty ,
				Localiser.Localise("shop_price_unavailable") ,
				OnGemButtonClicked);

			if (!string.IsNullOrEmpty(_gemCMSData.PromotionalBanner))
			{
				GemButton.SetPromotionalBanner(_gemCMSData.PromotionalBanner);
			}

			// Slot 3 of the collider array goes to the gem button; the loop above fills slots 0 to
			// Length-2.
			_buttonColliders[3] = GemButton.GetComponent<Collider>();

			SetGemPriceLabel();
		}

		private PotionButton InitButton(int buttonIndex , string buttonId , string title , string description , string price)
		{
			tk2dSprite icon = ButtonIcons[buttonIndex];

			PotionButton button = Instantiate(BluePrintButton);
			_buttons[buttonIndex] = button;

			_buttonColliders[buttonIndex] = button.gameObject.GetComponent <Collider>();

			Transform buttonT = button.transform;
			buttonT.parent = transform;
			// The clone takes the icon's x but keeps the template's y and z, so all buttons share
			// one row.
			buttonT.position = new Vector3(icon.transform.position.x , buttonT.position.y , buttonT.position.z);

			string titleFirstPart = string.Empty;
			string titleSecondPart = title;

			string[] titleWords = title.Split(' ');
			if (titleWords.Length > 1)
			{
				titleFirstPart = titleWords.Length == 2 ? titleWords[0] : string.Format("{0} {1}" , titleWords[0] , titleWords[1]);
				titleSecondPart = titleWords.Length == 2 ? titleWords[1] : titleWords[2];
			}

			// Only index 0 routes clicks to PotionButtonClicked, which can open the skills popup;
			// the others buy directly.
			if (buttonIndex == 0)
			{
				button.Init(
					buttonId ,
					icon.spriteId ,
					null ,
					titleFirstPart.ToUpper() ,
					titleSecondPart.ToUpper() ,
					description ,
					string.Empty ,
					price ,
					PotionButtonClicked);
			}
			else
			{
				button.Init(
					buttonId ,
					icon.spriteId ,
					null ,
					titleFirstPart.ToUpper() ,
					titleSecondPart.ToUpper() ,
					description ,
					string.Empty ,
					price ,
					ItemButtonClicked);
			}

			button.SetIconYPosition(icon.transform.position.y);
			// Dictionary.Add throws if two offers share an id.
			_itemButtons.Add(buttonId , button);
			// The placeholder icon is only a position and sprite source; the button now shows the
			// sprite itself.
			Destroy(icon.gameObject);
			return button;
		}

		private void OnGemButtonClicked(string buttonId)
		{
			// Shows the spinner and disables every button until the success or failure callback
			// runs.
			BlockClicks(true);

			GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
			_IAPController.StartAndroidPurchase(buttonId , OnGemPurchaseSuccess , OnGemPurchaseFailed);
		}

		private void SetPotionButtonState()
		{
			CMS.ShopItem[] shopItems = _cmsInGameOffers[0].ShopItems;

			int unlockedPotions = 0;
			int lockedPotions = 0;

			// Ends as the highest unlock level among all bundle potions; with levels 2 and 5 the
			// locked button shows 5.
			int reachedLevel = 0;

			for (int i = 0 , count = shopItems.Length ; i < count ; i ++)
			{
				CMS.Potion potion = shopItems[i].ShopItemAction.Potion;
				int levelNeeded = MainController.Instance.User.GetLevelRequiredForPotionUnlock(potion.Id);

				if (levelNeeded > reachedLevel)
				{
					reachedLevel = levelNeeded;
				}

				if (MainController.Instance.User.AtLevelRequiredForPotionUnlock(potion.Id))
				{
					var skillTierList = MainController.Instance.CMSData.SkillTreeData["skill_tree"].SkillTreeArray;
					// Tiers are 1-based levels; a potion that no tier unlocks (level 0) has none to buy.
					var tiersForLevel = levelNeeded > 0 ? skillTierList[levelNeeded - 1].UpgradesForTier : new CMS.UpgradeDefinition[0];
					// A potion with no level requirement counts as unlocked without any tier
					// check.
					var tierForLevelUnlocked = levelNeeded == 0;

					// All upgrades in the potion's tier must be bought; this stops at the first one
					// that is not. An empty tier of a levelled potion leaves the flag false.
					for (int j = 0, jCount = tiersForLevel.Length; j < jCount; j++)
					{
						var upgrade = tiersForLevel[j];
						tierForLevelUnlocked = MainController.Instance.User.UpgradePurchased(upgrade);

						if (!tierForLevelUnlocked)
						{
							break;
						}
					}

					if (tierForLevelUnlocked)
					{
						unlockedPotions++;
					}
				}
				else
				{
					lockedPotions++;
				}
			}

			var upgradesTutorialSeen = MainController.Instance.User.HasSeenUpgradesTutorial() || Cheats.Instance.DisableTutorial;
			// Until the upgrades tutorial is seen (or skipped by cheat), the button always lands
			// in readyToUnlock, with the flag passed along.
			if (lockedPotions > 0 && upgradesTutorialSeen)
			{
				_buttons[0].SetState(PotionButton.State.locked , reachedLevel);
			}
			else if (unlockedPotions == shopItems.Length && upgradesTutorialSeen)
			{
				_buttons[0].SetState(PotionButton.State.unlocked);
			}
			else
			{
				_buttons[0].SetState(PotionButton.State.readyToUnlock , 0 , upgradesTutorialSeen);
			}
		}
		
		private void SetGemPriceLabel()
		{
			_IAPController.FetchGoogleProducts(
			gProds => { OnQueryInventorySucceeded(gProds); } ,
			()     => { });
		}

		private void OnQueryInventorySucceeded(Dictionary <string , GoogleSkuInfo> googleProducts)
		{
			foreach (var product in googleProducts.Values)
			{
				// The first product whose id matches sets the label; with no match the label is
				// unchanged.
				if (product.productId == _gemCMSData.ProductId)
				{
					GemButton.SetPriceLabel(product.price);
					return;
				}
			}
		}

		private void OnGemPurchaseSuccess()
		{
			StartCoroutine(PlayGemAnimation());
		}

		private IEnumerator PlayGemAnimation()
		{
			MainController.Instance.GlobalFXController.PlayTrailEffect(GlobalFXController.FXTrails.HardCurrency , GemButton.transform.position , MainController.Instance.GetUserStatUI().HardCurrencyEffectPoint);
			// Clicks stay blocked for 0.2 s while the trail plays, then the spinner hides.
			yield return new WaitForSeconds(0.2f);
			BlockClicks(false);
		}

		private void OnGemPurchaseFailed()
		{
			BlockClicks(false);
		}

		private void OnSwipeStart(SwipeInfo sw)
		{
			// Swipes disable the colliders without showing the spinner, so a swipe is not read as
			// a tap.
			BlockClicks(true,false);
		}

		private void OnSwipeEnd(SwipeInfo sw)
		{
			BlockClicks(false,false);
		}

		private void BlockClicks(bool clicksBlocked,bool showSpinner = true)
		{
			if (showSpinner)
			{
				if( clicksBlocked )
				{
					MainController.Instance.PopupController.ShowSpinner();
				}
				else
				{
					MainController.Instance.PopupController.HideSpinner();
				}
			}

			for (int i = 0; i < _buttonColliders.Length; i++)
			{
				_buttonColliders[i].enabled = !clicksBlocked;
			}
		}
		
		private void ItemButtonClicked(string buttonId)
		{
			var offer = MainController.Instance.CMSData.ShopInGameOfferData[buttonId];
			// Price is compared against the current gem balance before any prompt opens.
			if (offer.HardCurrencyPrice > MainController.Instance.User.GetHardCurrency())
			{
				_storeUI.ShowNotEnoughGemsPopup();
			}
			else
			{
				int maxEnergy = MainController.Instance.User.MaximumEnergyHardCap;

				bool wouldOverFillEnergy = false;

				for (int i = 0; i < offer.ShopItems.Length; i++)
				{
					if (offer.ShopItems[i].ShopItemAction.ActionType == CMS.ShopItemAction.Type.GrantEnergy &&
						(offer.ShopItems[i].ShopItemAction.Amount + MainController.Instance.User.CurrentEnergy) > maxEnergy)
					{
						wouldOverFillEnergy = true;
						break;
					}
				}

				if(wouldOverFillEnergy)
				{
					_storeUI.ShowErrorPrompt(Localiser.Localise("dialogue_heading_error") , 
											 Localiser.Localise("shop_energy_cap_alert", maxEnergy.ToString()) , 
											 Localiser.Localise("button_ok") , () => {});
				}
				else
				{
					_storeUI.ShowBuyPrompt(
						offer.Name ,
						offer.Description ,
						offer.HardCurrencyPrice ,
						() =>
						{
							// Runs only when the buy prompt is confirmed; the trail starts at this
							// offer's button and ends at the energy stat.
							MainController.Instance.GlobalFXController.PlayTrailEffect(GlobalFXController.FXTrails.Energy, _itemButtons[buttonId].transform.position, MainController.Instance.GetUserStatUI().EnergyEffectPoint);
							if (buttonId == "bundle_sc_energy_ingredients_01")
							{
								MainController.Instance.GlobalFXController.PlayTrailEffect(GlobalFXController.FXTrails.SoftCurrency, _itemButtons[buttonId].transform.position, MainController.Instance.GetUserStatUI().SoftCurrencyEffectPoint);
							}

							// Records the purchase before the stat readouts refresh, so they show
							// the new values.
							MainController.Instance.User.InGameStoreOfferPurchased(offer);

							MainController.Instance.GetUserStatUI().ForceUpdateEnergy();
							MainController.Instance.GetUserStatUI().ForceUpdateHardCurrency();
							MainController.Instance.GetUserStatUI().ForceUpdateSoftCurrency();
						} ,
						false);

					GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
				}

			}
		}

		private void PotionButtonClicked(string buttonId)
		{
			var buttonState = _itemButtons[buttonId].CurrentState;
			if (buttonState == PotionButton.State.readyToUnlock)
			{
				// Hands StoreUI a setup callback that picks the tier to show and
				// SetPotionButtonState, which recomputes button 0's state from the user's levels
				// and upgrades.
				_storeUI.OpenSkillsPopup(
					buttonId ,
					skillsPopup => { UpdateSkillsPopup(skillsPopup , buttonId); } ,
					SetPotionButtonState);
			}
			else
			{
				var offer = MainController.Instance.CMSData.ShopInGameOfferData[buttonId];

				if (offer.HardCurrencyPrice > MainController.Instance.User.GetHardCurrency())
				{
					_storeUI.ShowNotEnoughGemsPopup();
				}
				else
				{
					// Except for the bundle, the prompt title adds the first item's amount, e.g. 3
					// and "Potion" give "3x Potion".
					string offerName = offer.Id == "potion_bundle" ? offer.Name : string.Format("{0}x {1}" , offer.ShopItems[0].ShopItemAction.Amount , offer.Name);

					_storeUI.ShowBuyPrompt(
						offerName ,
						offer.Description ,
						offer.HardCurrencyPrice ,
						() =>
						{
							MainController.Instance.User.InGameStoreOfferPurchased(offer);

							MainController.Instance.GetUserStatUI().ForceUpdateEnergy();
							MainController.Instance.GetUserStatUI().ForceUpdateHardCurrency();
						} ,
						false);
				}
			}

			GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
		}

		private void UpdateSkillsPopup(SkillTreeUI skillsPopup , string buttonId)
		{
			var bundlesOffer = _cmsInGameOffers[0];

			var tierList = MainController.Instance.CMSData.SkillTreeData["skill_tree"].SkillTreeArray;
			// Starts past the last tier, so if every potion is known the popup shows the last
			// tier.
			var tierSelection = tierList.Length;

			for (int i = 0; i < bundlesOffer.ShopItems.Length; i++)
			{
				var potion = bundlesOffer.ShopItems[i].ShopItemAction.Potion;
				var levelNeeded = MainController.Instance.User.GetLevelRequiredForPotionUnlock(potion.Id);

				// Keeps the lowest unlock level among potions the user does not know yet; levels 3
				// and 2 give 2.
				if (!MainController.Instance.User.KnowsPotion(potion) &&
					levelNeeded < tierSelection)
				{
					tierSelection = levelNeeded;
				}
			}

			// Unlock levels are 1-based and the popup takes a 0-based tier index, so level 2 shows
			// tier index 1.
			skillsPopup.DisplayUpgrades(tierSelection - 1);
		}
	}
}
