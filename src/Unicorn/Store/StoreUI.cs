namespace Unicorn.Store {
	using Localisation;
	using Popups;
	using System;
	using UnityEngine;

	/// <summary>
	/// The store screen: the energy, gems and offers panels side by side, one in view at a time
	/// (swiped between), and the prompts the panels ask for.
	/// </summary>
	public class StoreUI : MonoBehaviour {

		const string kSkillTreeLayout = "UI/SkillTree/UI_1920x1080";
		const float kPanelSlideTime = 0.3f;
		const float kSwipeMinDistance = 100f;

		[SerializeField]
		EnergyPanel EnergyPanel;
		[SerializeField]
		GemsPanel GemsPanel;
		[SerializeField]
		OffersPanel OffersPanel;
		[SerializeField]
		Transform PanelsHolder;
		[SerializeField]
		tk2dUIItem BackButton;

		Transform[] _panels;
		int _panelInView;
		Action _onClose;
		Action _onEnergyPurchaseClicked;
		Action _onEnergyPurchaseConfirmed;

		void OnDestroy() {
			IT_Gesture.onSwipeEndE -= OnSwipeEnd;
		}

		/// <summary>
		/// Starts the panels; the store tutorial shows the energy panel, otherwise the offers panel (the potions section) is in view.
		/// </summary>
		public void Init(Action onClose, Action onEnergyPurchaseClicked, Action onEnergyPurchaseConfirmed, bool isTutorial) {
			_onClose = onClose;
			_onEnergyPurchaseClicked = onEnergyPurchaseClicked;
			_onEnergyPurchaseConfirmed = onEnergyPurchaseConfirmed;
			_panels = new Transform[] { EnergyPanel.transform, GemsPanel.transform, OffersPanel.transform };

			EnergyPanel.Init(this);
			GemsPanel.Init(this);
			OffersPanel.Init(this);
			if(isTutorial) {
				EnergyPanel.SetAsTutorial();
			}

			BackButton.OnClick += () => {
				GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Cancel);
				_onClose();
			};
			IT_Gesture.onSwipeEndE += OnSwipeEnd;

			ShowPanel(isTutorial ? 0 : 2, false);
			MainController.Instance.GetUserStatUI().ForceUpdate();
		}

		void ShowPanel(int index, bool slide) {
			_panelInView = Mathf.Clamp(index, 0, _panels.Length - 1);
			Vector3 target = new Vector3(-_panels[_panelInView].localPosition.x, PanelsHolder.localPosition.y, PanelsHolder.localPosition.z);
			if(slide) {
				LeanTween.moveLocal(PanelsHolder.gameObject, target, kPanelSlideTime).setEase(LeanTweenType.easeInOutSine);
			} else {
				PanelsHolder.localPosition = target;
			}
		}

		void OnSwipeEnd(SwipeInfo swipe) {
			Vector2 move = swipe.endPoint - swipe.startPoint;
			if(Mathf.Abs(move.x) > kSwipeMinDistance && Mathf.Abs(move.x) > Mathf.Abs(move.y)) {
				ShowPanel(_panelInView + (move.x < 0 ? 1 : -1), true);
			}
		}

		public void ShowNotEnoughGemsPopup() {
			PopupController.GamePrompts prompts = MainController.Instance.PopupController.Game;
			prompts.ShowPrompt(Localiser.Localise("shop_not_enough_gems_title"), Localiser.Localise("shop_not_enough_gems"),
				Localiser.Localise("shop_get_gems"), () => ShowPanel(1, true), Localiser.Localise("button_cancel"), null, prompts.HidePrompt);
		}

		public void ShowErrorPrompt(string title, string body, string button, Action onClosed) {
			PopupController.GamePrompts prompts = MainController.Instance.PopupController.Game;
			prompts.ShowPrompt(title, body, button, onClosed, null, null, () => {
				prompts.HidePrompt();
				onClosed();
			});
		}

		/// <summary>
		/// Asks to confirm a gem purchase; the prompt spends nothing itself, onConfirm does. The tutorial's is free.
		/// </summary>
		public void ShowBuyPrompt(string name, string description, int price, Action onConfirm, bool isTutorial) {
			PopupController.GamePrompts prompts = MainController.Instance.PopupController.Game;
			prompts.ShowPrompt(new PromptData(name, description, null, Localiser.Localise("button_cancel"), onConfirm, null, prompts.HidePrompt, true, null, null, null) {
				IsPurchasePrompt = true,
				PurchaseCost = isTutorial ? 0 : price
			});
		}

		public void EnergyPurchaseClicked() {
			if(_onEnergyPurchaseClicked != null) {
				_onEnergyPurchaseClicked();
			}
		}

		public void EnergyPurchaseConfirmed() {
			if(_onEnergyPurchaseConfirmed != null) {
				_onEnergyPurchaseConfirmed();
			}
		}

		/// <summary>
		/// Opens the skill tree over the store for the offer buttonId; onOpened gets it to show a tier,
		/// onClosed runs once it is closed.
		/// </summary>
		public void OpenSkillsPopup(string buttonId, Action<SkillTreeUI> onOpened, Action onClosed) {
			GameObject popup = (GameObject)Instantiate(Resources.Load(kSkillTreeLayout));
			popup.transform.position = new Vector3(popup.transform.position.x, popup.transform.position.y, transform.position.z - 5f);
			SkillTreeUI skillTree = popup.GetComponent<SkillTreeUI>();
			skillTree.Init(MainController.Instance.CMSData.ShopInGameOfferData[buttonId].Name, onClosed);
			onOpened(skillTree);
		}
	}
}
