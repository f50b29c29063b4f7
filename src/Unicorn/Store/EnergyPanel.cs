/*
 * Store panel for energy offers plus a Facebook button. Init builds one purchase button per icon
 * sprite from the "energy" shop section's offers, keyed by offer id. It also sets the Facebook
 * texts for one of three states: not linked, linked with an empty friend list, or otherwise. While
 * the panel is enabled, a coroutine refreshes the countdown to the next free energy every frame,
 * and swipes disable the button colliders so a drag does not count as a tap. Clicking an offer
 * checks gems and the energy hard cap before showing a buy prompt, and confirming it grants the
 * energy and refreshes the user stats display.
 */
namespace Unicorn.Store {
	using Commands_Response_Handler;
	using CMS;
	using Facebook.Unity;
	using Localisation;
	using Rennelor;
	using Rennelor.Audio;
	using Rennelor.Tools.Extensions;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;

	public class EnergyPanel : MonoBehaviour {

		[SerializeField]
		ShopItemButton FacebookButton;
		[SerializeField]
		ShopItemButton BluePrintButton;
		[SerializeField]
		TextMeshPro FacebookTitleLabel;
		[SerializeField]
		TextMeshPro FacebookButtonLabel;
		[SerializeField]
		TextMeshPro CooldownLabel;
		[SerializeField]
		tk2dSprite[] ButtonIcons;

		/// <summary>
		/// Set by Init and used to show prompts from the click callbacks, so Init must run before
		/// any button is clicked.
		/// </summary>
		StoreUI _storeUI;
		Dictionary<string, ShopItemButton> _itemButtons;
		/// <summary>
		/// Set by SetAsTutorial; it skips the gem check and routes the purchase through the
		/// tutorial calls.
		/// </summary>
		bool _isTutorial;

		void Awake() {
			CooldownLabel.text = string.Empty;
			// Subscribed here and removed in OnDestroy, so swipes reach this panel even while it
			// is disabled.
			IT_Gesture.onSwipeStartE += OnSwipeStart;
			IT_Gesture.onSwipeEndE += OnSwipeEnd;
		}

		void OnEnable() {
			// Each enable starts a fresh countdown loop; OnDisable stops every coroutine on this
			// panel.
			StartCoroutine(EnergyUpdateRoutine());			
		}

		void OnDisable() {
			StopAllCoroutines();
		}

		void OnDestroy() {
			IT_Gesture.onSwipeStartE -= OnSwipeStart;
			IT_Gesture.onSwipeEndE -= OnSwipeEnd;
		}

		public void Init(StoreUI storeUI) {
			_storeUI = storeUI;

			// The Facebook button gets no icon or price; only its click callback is used.
			FacebookButton.Init("facebook", -1, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, OnFacebookButtonClicked);

			// Uses the same three-way choice as OnFacebookButtonClicked, so the label matches what
			// a click will do.
			if(!FacebookManager.Instance.IsFacebookLinked()) {
				Localiser.LocaliseMesh(FacebookTitleLabel, "shop_facebook_login");
				Localiser.LocaliseMesh(FacebookButtonLabel, "shop_facebook_login_button");
			} else if(FacebookManager.Instance.ListFriends != null && FacebookManager.Instance.ListFriends.Count == 0) {
				Localiser.LocaliseMesh(FacebookTitleLabel, "shop_facebook_invite");
				Localiser.LocaliseMesh(FacebookButtonLabel, "shop_facebook_invite_button");
			} else {
				Localiser.LocaliseMesh(FacebookTitleLabel, "shop_facebook_request");
				Localiser.LocaliseMesh(FacebookButtonLabel, "shop_facebook_request_button");
			}

			ShopInGameOffer[] offers = MainController.Instance.CMSData.ShopSectionData["energy"].InGameOffers;

			_itemButtons = new Dictionary<string, ShopItemButton>(ButtonIcons.Length);

			// Offers are paired with icons by position, so the offer list needs at least as many
			// entries as there are icons.
			for(int i = 0, count = ButtonIcons.Length; i < count; ++i) {
				tk2dSprite icon = ButtonIcons[i];

				// create a new button instance and center underneath the icon sprite
				ShopItemButton shopButton = Instantiate(BluePrintButton);
				Transform shopButtonTransform = shopButton.transform;
				shopButtonTransform.parent = transform;
				// Only x comes from the icon; y and z stay as they are on the blueprint copy.
				shopButtonTransform.position = new Vector3(icon.transform.position.x, shopButtonTransform.position.y, shopButtonTransform.position.z);

				ShopInGameOffer offer = offers[i];
				ShopItem[] items = offer.ShopItems;
				// hmmm only 1, maybe extend in the future
				int amount = items[0].ShopItemAction.Amount;

				// Amount and price are formatted with group separators for the current locale, for
				// example 1200 as "1,200" in English.
				shopButton.Init(offer.Id, icon.spriteId, icon.Collection, offer.Name.ToUpper(), string.Empty,
					offer.Description, amount.ToString("N0", Locale.Culture), offer.HardCurrencyPrice.ToString("N0", Locale.Culture), OnItemButtonClicked);

				// shift the label a bit for curvature of the icon
				shopButton.SetIconYPosition(icon.transform.position.y);

				// Dictionary.Add throws if two offers share an id.
				_itemButtons.Add(offer.Id, shopButton);

				// remove the reference to the icon sprite
				Destroy(icon.gameObject);
			}
			// remove the icon sprite collider we use
			Destroy(BluePrintButton.gameObject);
		}

		void OnSwipeStart(SwipeInfo sw) {
			BlockClicks(true);
		}

		void OnSwipeEnd(SwipeInfo sw) {
			BlockClicks(false);
		}

		void BlockClicks(bool clicksBlocked) {
			// Toggles each created button's collider; buttons that have been destroyed compare
			// equal to null and are skipped.
			foreach (var button in _itemButtons.Values) {
				if(button != null) {
					Collider collider = button.GetComponent<Collider>();
					if(collider != null) {
						collider.enabled = !clicksBlocked;
					}
				}
			}
		}

		IEnumerator EnergyUpdateRoutine() {
			User user = MainController.Instance.User;

			// Calculate countdown to next energy
			int secondsToNextEnergy = user.CalculateSecondsUntilNextRecharge();

			// The label shows only while energy is below maximum and a recharge is pending.
			if(user.CurrentEnergy < user.MaximumEnergy && secondsToNextEnergy > 0) {
				CooldownLabel.gameObject.SetActive(true);

				int minutes = secondsToNextEnergy / 60;
				int seconds = secondsToNextEnergy % 60;

				// Seconds are padded to two digits: 125 seconds gives "2:05" and 600 gives
				// "10:00".
				string formattedMinutesSeconds = string.Format("{0}:{1}", minutes, seconds > 9 ? seconds.ToString() : "0" + seconds);

				string coolDownText = Localiser.Localise("shop_free_energy");
				Localiser.ReassignMeshMaterial(CooldownLabel);
				CooldownLabel.text = string.Format(coolDownText, formattedMinutesSeconds);
			} else {
				CooldownLabel.gameObject.SetActive(false);
			}
			// Waits one frame, then starts a new copy of this routine so the label refreshes every
			// frame; this copy then ends.
			yield return null;
			StartCoroutine(EnergyUpdateRoutine());
		}

		/// <summary>
		/// Sets up the panel as a tutorial step
		/// </summary>
		public void SetAsTutorial() {
			_isTutorial = true;
		}

		#region CALLBACKS

		private void OnItemButtonClicked(string buttonId) {
			ShopInGameOffer offer = MainController.Instance.CMSData.ShopInGameOfferData[buttonId];

			// see if we can purchase it
			if(offer.HardCurrencyPrice > MainController.Instance.User.GetHardCurrency() && !_isTutorial) {
				_storeUI.ShowNotEnoughGemsPopup();
			} else {
				int maxEnergyCap = MainController.Instance.User.MaximumEnergyHardCap;

				// Check if adding energy will exceed the current max
				if((offer.ShopItems[0].ShopItemAction.Amount + MainController.Instance.User.CurrentEnergy) > maxEnergyCap) {
					// Show error prompt
					_storeUI.ShowErrorPrompt(
						Localiser.Localise("dialogue_heading_error"),                    //Title
						Localiser.Localise("shop_energy_cap_alert", maxEnergyCap.ToString()),          //Body
						Localiser.Localise("button_ok"),                                 //Button text
						() => { });  //callback
				} else {

					// if really tutorial, handle it
					if(_isTutorial) {
						// In the tutorial, this notification comes before the buy prompt opens.
						_storeUI.EnergyPurchaseClicked();
					}

					// ask for confirmation
					_storeUI.ShowBuyPrompt(offer.Name, offer.Description, offer.HardCurrencyPrice, () => {
						if(_isTutorial) {
							_storeUI.EnergyPurchaseConfirmed();
							MainController.Instance.User.TutorialStoreEnergyPurchased();
						} else {
							MainController.Instance.User.InGameStoreOfferPurchased(offer);
						}

						// particular effect
						MainController.Instance.GlobalFXController.PlayTrailEffect(GlobalFXController.FXTrails.Energy, _itemButtons[buttonId].transform.position, 
														MainController.Instance.GetUserStatUI().EnergyEffectPoint);

						// Forces the stats display to show the new energy and gem totals.
						MainController.Instance.GetUserStatUI().ForceUpdateEnergy();
						MainController.Instance.GetUserStatUI().ForceUpdateHardCurrency();

					}, _isTutorial);

					GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
				}
			}
		}

		private void OnFacebookButtonClicked(string buttonId) {
			// Ignores clicks while the friends list is already open.
			if(FacebookFriendsList.IsOpen()) {
				return;
			}

			if(!FacebookManager.Instance.IsFacebookLinked()) {
				FacebookManager.Instance.Login(OnFacebookLogin, true);
			} else if(FacebookManager.Instance.ListFriends != null && FacebookManager.Instance.ListFriends.Count == 0) {
				// friends not loaded - invite friends
				FacebookManager.Instance.InviteFriendsPopup(transform.position.z - 3);
			} else {
				// The popup is placed at this panel's z minus 3.
				FacebookManager.Instance.RequestEnergyPopup(transform.position.z - 3);
			}

			GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
		}

		private void OnFacebookLogin(bool success) {
			// On success, the labels switch to the invite or request text, matching the linked
			// branches of OnFacebookButtonClicked.
			if(success) {
				User user = MainController.Instance.User;
				if(user != null) {
					user.SendFBSignupEvent("energy_request");
				}

				if(FacebookManager.Instance.ListFriends != null && FacebookManager.Instance.ListFriends.Count == 0) {
					Localiser.LocaliseMesh(FacebookTitleLabel, "shop_facebook_invite");
					Localiser.LocaliseMesh(FacebookButtonLabel, "shop_facebook_invite_button");
				} else {
					Localiser.LocaliseMesh(FacebookTitleLabel, "shop_facebook_request");
					Localiser.LocaliseMesh(FacebookButtonLabel, "shop_facebook_request_button");
				}
			}
		}

		#endregion
	}
}
