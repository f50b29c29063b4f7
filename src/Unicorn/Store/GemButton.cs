/*
 * Store button for a gem product that adds a product identifier, an optional promotional banner
 * and price-background handling to ShopItemButton. Awake dims the price background to
 * half-transparent black; SetPriceLabel makes it opaque white and sets the price text.
 */
namespace Unicorn.Store {
	using Localisation;
	using SA_Common.Pattern;
	using TMPro;
	using UnityEngine;

	public class GemButton : ShopItemButton {

		public string ProductIdentifier { get; private set; }

		[SerializeField]
		protected PromotionalBanner PromotionalBanner;

		tk2dSprite _priceBG;

		protected override void Awake() {
			if(_priceBG == null) {
				// fix left over opacity
				_priceBG = PriceButtonHolder.GetComponentInChildren<tk2dSprite>();
				_priceBG.color = new Color(0, 0, 0, 0.5f);
			}
			base.Awake();
		}

		public void SetProductIdentifier(string pId) {
			ProductIdentifier = pId;
		}

		public void SetPromotionalBanner(string text = "") {
			if(PromotionalBanner == null) {
				return;
			}
			PromotionalBanner.SetLabel(text);
		}

		/// <summary>
		/// Sets the price label.
		/// </summary>
		public void SetPriceLabel(string price) {
			// fix left over opacity
			if(_priceBG == null) {
				// Looks the background up here as well if Awake has not set it yet.
				_priceBG = PriceButtonHolder.GetComponentInChildren<tk2dSprite>();
			}
			_priceBG.color = new Color(1f, 1f, 1f, 1f);
			Localiser.ReassignMeshMaterial(PriceLabel);
			PriceLabel.text = price;
		}
	}
}
