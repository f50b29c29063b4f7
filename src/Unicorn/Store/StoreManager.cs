namespace Unicorn.Store {
	using Localisation;
	using System;
	using UnityEngine;

	/// <summary>
	/// Opens the store over the current scene and owns the in-app purchase controller.
	/// </summary>
	public class StoreManager : MonoBehaviour {

		public enum Sections {
			Potions
		}

		const string kStoreLayout = "UI/Store/UI_1920x1080";

		StoreUI _storeUI;

		public IAPController IAPController { get; private set; }

		/// <summary>
		/// Called once the content is loaded: the controller reads the external offers and starts billing.
		/// </summary>
		public void Init() {
			IAPController = new IAPController();
		}

		/// <summary>
		/// Shows the store at its potions section (the only section), z deep; closing it makes back the device back key's action again.
		/// The tutorial hooks run when the store tutorial's energy purchase is clicked and confirmed.
		/// </summary>
		public void Open(Sections section, Action onOpened, float z, Action onEnergyPurchaseClicked, Action onEnergyPurchaseConfirmed, Action back, bool isTutorial) {
			if(_storeUI != null) {
				return;
			}
			GameObject store = (GameObject)Instantiate(Resources.Load(kStoreLayout));
			store.transform.position = new Vector3(store.transform.position.x, store.transform.position.y, z);
			_storeUI = store.GetComponent<StoreUI>();

			Action close = () => Close(back);
			MainController.Instance.AndroidBackButton.SetBackButton(close);
			_storeUI.Init(close, onEnergyPurchaseClicked, onEnergyPurchaseConfirmed, isTutorial);

			if(onOpened != null) {
				onOpened();
			}
		}

		void Close(Action back) {
			if(_storeUI == null) {
				return;
			}
			Destroy(_storeUI.gameObject);
			_storeUI = null;
			MainController.Instance.AndroidBackButton.SetBackButton(back);
		}

		/// <summary>
		/// Tells the player a bought item was credited; onClosed runs when the prompt is closed.
		/// </summary>
		public void ShowItemPurchasedPopup(string name, Action onClosed) {
			PopupController popups = MainController.Instance.PopupController;
			popups.HideSpinner();
			popups.Game.ShowPrompt(Localiser.Localise("shop_item_purchased_title"), Localiser.Localise("shop_item_purchased", name),
				Localiser.Localise("button_ok"), onClosed, null, null, () => {
					popups.Game.HidePrompt();
					if(onClosed != null) {
						onClosed();
					}
				});
		}
	}
}
