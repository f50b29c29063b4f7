/*
 * Builds the gems section of the store from CMS offers, turning each placeholder icon into a
 * purchasable button, then runs purchases and fills in store prices. Init creates the button
 * lookup that BlockClicks walks, so Init has to run before any click or swipe reaches the panel. A
 * click records the current button, disables every button collider behind a spinner and starts a
 * purchase. Its success or failure callback re-enables them. Prices arrive later from a Google
 * product query, matched back to CMS offers by store product id.
 */
using Unicorn;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Unicorn.Store
{
	public class GemsPanel : MonoBehaviour
	{
		/// <summary>
		/// Template cloned for the buttons at indices 0 and 1. Its y position sets that row's
		/// height, and it is destroyed once Init has built the buttons.
		/// </summary>
		[SerializeField]
		private GemButton BluePrintButton;
		
		/// <summary>
		/// Template cloned for indices 2 up to the second-to-last icon.
		/// </summary>
		[SerializeField]
		private GemButton SecondRowBluePrintButton;

		/// <summary>
		/// Scene button reused, not cloned, for the last icon.
		/// </summary>
		[SerializeField]
		private GemButton BestDealButton;

		/// <summary>
		/// Each icon is matched by index to a CMS offer, and the icon count sets the button count,
		/// so the offers array needs at least as many entries.
		/// </summary>
		[SerializeField]
		private tk2dSprite[] ButtonIcons;
		
		private IAPController _IAPController;
		
		/// <summary>
		/// Keyed by CMS Id so Google product ids can be mapped back to an offer and its button.
		/// </summary>
		private Dictionary<string, CMS.ShopExternalOffer> _cmsProducts;

		private string[] _productIdentifiers;

		/// <summary>
		/// Keyed by CMS Id, the same id handed to each button and used as the purchase id.
		/// </summary>
		private Dictionary<string, GemButton> _gemButtons;

		private GemButton _currentButton;

		/// <summary>
		/// The gesture events are static, so the handlers are removed in OnDestroy.
		/// </summary>
		private void Awake()
		{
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
			_IAPController = MainController.Instance.StoreManager.IAPController;

			var products = MainController.Instance.CMSData.ShopSectionData["gems"].ExternalOffers;

			// create a dictionary of the products for quick lookup
			_cmsProducts = products.ToDictionary(item => item.Id, item => item);

			// create an array of CMS product keys for the purchase system
			_productIdentifiers = new string[products.Length];

			// create a dictionary of gem buttons for quick lookup when UI events occur
			_gemButtons = new Dictionary<string, GemButton>(ButtonIcons.Length);

			// With five icons, indices 0 and 1 clone the first template, 2 and 3 clone the second,
			// and 4 becomes the best-deal button.
			for (var i = 0; i < ButtonIcons.Length; i++)
 			{
				var product = products[i];
				var icon = ButtonIcons[i];

				GemButton newButton;

				if (i < ButtonIcons.Length - 1)
				{
					var originalY = BluePrintButton.transform.position.y;

					if (i < 2)
					{
						newButton = Instantiate(BluePrintButton);
					}
					else
					{
						newButton = Instantiate(SecondRowBluePrintButton);
						originalY = SecondRowBluePrintButton.transform.position.y;
					}

					// The price starts as the localised "unavailable" text until SetPriceLabels
					// gets an answer.
					newButton.Init(product.Id, icon.spriteId, icon.Collection, product.Name.ToUpper(), string.Empty, string.Empty, string.Empty, Localisation.Localiser.Localise("shop_price_unavailable"), GemButtonClicked);
					
					// move icon to match the location of the icon it is replacing (keeping offset off initial frame location)
					newButton.SetIconYPosition(icon.transform.position.y);

					var newTransform = newButton.transform;

					newTransform.parent = transform;
					// X comes from the replaced icon and y from the template's row, so buttons
					// line up per row.
					newTransform.position = new Vector3(icon.transform.position.x, originalY, newTransform.position.z);

					Destroy(icon.gameObject);
				}
				else
				{
					newButton = BestDealButton;
					
					// split the large text to give the second process on different visual line
					var parts = product.Name.ToUpper().Split(' ');
					var nameFirstPart = product.Name.ToUpper();
					var nameSecondPart = string.Empty;
					if (parts.Length > 1)
					{
						nameFirstPart = parts[0];
						nameSecondPart = parts[1];
					}

					newButton.Init(product.Id, icon.spriteId, icon.Collection, nameFirstPart, nameSecondPart, Localisation.Localiser.Localise("best_deal").ToUpper(), string.Empty, Localisation.Localiser.Localise("shop_price_unavailable"), GemButtonClicked);
				}

				if (!string.IsNullOrEmpty(product.PromotionalBanner))
				{
					newButton.SetPromotionalBanner(product.PromotionalBanner);
				}

				// move icon to match the location of the icon it is replacing
				newButton.SetIconYPosition(icon.transform.position.y);

				// Stored at the same index as the icon and offer.
				_productIdentifiers[i] = product.ProductId;
				// Add throws if two offers share a CMS Id.
				_gemButtons.Add(product.Id, newButton);
			}

			// we dont need the place holders anymore since the buttons have been created
			Destroy(BluePrintButton.gameObject);
			Destroy(SecondRowBluePrintButton.gameObject);

			SetPriceLabels();
		}

		private void GemButtonClicked(string buttonId)
		{
			_currentButton = _gemButtons[buttonId];
			
			BlockClicks(true);
			
			GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
			// The spinner and blocked colliders stay until one of the two callbacks runs.
			_IAPController.StartAndroidPurchase(buttonId, OnPurchaseSuccess, OnPurchaseFailed);
		}

		private void OnPurchaseSuccess()
		{
			StartCoroutine(PlaySuccessAnimations());
		}

		private IEnumerator PlaySuccessAnimations()
		{
			// Clicks stay blocked for the 0.2 second trail before the button is released.
			MainController.Instance.GlobalFXController.PlayTrailEffect(GlobalFXController.FXTrails.HardCurrency, _currentButton.transform.position, MainController.Instance.GetUserStatUI().HardCurrencyEffectPoint);
			yield return new WaitForSeconds(0.2f);
			BlockClicks(false);
			_currentButton = null;
		}

		private void OnPurchaseFailed()
		{
			// Failure unblocks at once, with no animation.
			_currentButton = null;
			BlockClicks(false);
		}
		
		private void OnSwipeStart(SwipeInfo sw)
		{
			// Swipes toggle the colliders without the spinner, so a tap cannot land on a button
			// mid-swipe.
			BlockClicks(true, false);
		}
		
		private void OnSwipeEnd(SwipeInfo sw)
		{
			BlockClicks(false, false);
		}
		
		/// <summary>
		/// showSpinner only decides the spinner. Colliders are toggled either way, and destroyed or
		/// missing buttons are skipped.
		/// </summary>
		private void BlockClicks(bool clicksBlocked, bool showSpinner = true)
		{
			if (showSpinner)
			{
				if (clicksBlocked)
				{
					MainController.Instance.PopupController.ShowSpinner();
				}
				else
				{
					MainController.Instance.PopupController.HideSpinner();
				}
			}

			foreach (var button in _gemButtons.Values)
			{
				if (button != null)
				{
					var buttonCollider = button.GetComponent<Collider>();
					
					if (buttonCollider != null)
					{
						buttonCollider.enabled = !clicksBlocked;
					}
				}
			}
		}

		private void SetPriceLabels()
		{
			// The failure callback does nothing, leaving the unavailable labels in place.
			_IAPController.FetchGoogleProducts(gProds => OnQueryInventorySucceeded(gProds), 
				() => { });
		}

		private void OnQueryInventorySucceeded(Dictionary<string, Prime31.GoogleSkuInfo> googleProducts)
		{
			foreach (var productInfo in googleProducts.Values)
			{
				var matches = _cmsProducts.Values.Where(item => item.ProductId == productInfo.productId);
				if (matches != null)
				{
					var matchingItems = matches.ToArray();
					if (matchingItems != null && matchingItems.Length > 0)
					{
						var product = matchingItems[0];
						// Only the first CMS offer with this store product id gets the price.
						if (_gemButtons.ContainsKey(product.Id))
						{
							_gemButtons[product.Id].SetPriceLabel(productInfo.price);
							Debug.Log("Gem Product INFO: " + productInfo);
						}
					}
					else
					{
						Debug.LogWarning(string.Format("CMS group shop_external_offers does not have a match for Google Play product {0}", productInfo.productId));
					}
				}
				else
				{
					Debug.LogWarning(string.Format("CMS group shop_external_offers does not have a match for Google Play product {0}", productInfo.productId));
				}
			}
		}
	}
}
