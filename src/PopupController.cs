using System;
using Localisation;
using Popups;
using UnityEngine;

/// <summary>
/// Shows the waiting spinner and, through Game, the game's prompts: one prompt at a time.
/// </summary>
public class PopupController : MonoBehaviour {
    private const string kSpinnerPath = "UI/Spinner/UI_1920x1080";

    private GameObject _spinner;

    public GamePrompts Game { get; private set; }

    private void Awake() {
        Game = new GamePrompts();
    }

    public void ShowSpinner() {
        if (_spinner == null) {
            _spinner = Instantiate(Resources.Load(kSpinnerPath)) as GameObject;
            _spinner.transform.parent = transform;
        }
        _spinner.SetActive(true);
    }

    public void HideSpinner() {
        if (_spinner != null) {
            _spinner.SetActive(false);
        }
    }

    /// <summary>
    /// Builds prompts from PromptData and keeps the one shown.
    /// </summary>
    public class GamePrompts {
        private PopupUI _current;

        /// <summary>
        /// Without labels the popup shows only its close button; onBackButton is run by the device
        /// back key while the prompt is shown.
        /// </summary>
        public void ShowPrompt(string title, string text, string confirmLabel = null, Action onConfirm = null, string cancelLabel = null, Action onCancel = null, Action onBackButton = null) {
            ShowPrompt(new PromptData(title, text, confirmLabel, cancelLabel, onConfirm, onCancel, onBackButton, true, null, null, null));
        }

        /// <summary>
        /// Hands the new, still hidden popup to onInstantiate, which sets it up and shows it.
        /// </summary>
        public void ShowPrompt(Action<PopupUI> onInstantiate, string popupAddress) {
            ShowPrompt(new PromptData(onInstantiate, popupAddress));
        }

        public void ShowPrompt(PopupUI popup) {
            if (_current != null && _current != popup) {
                UnityEngine.Object.Destroy(_current.gameObject);
            }
            _current = popup;
            popup.gameObject.SetActive(true);
        }

        public void HidePrompt() {
            if (_current != null) {
                UnityEngine.Object.Destroy(_current.gameObject);
                _current = null;
            }
        }

        /// <summary>
        /// A purchase prompt's confirm label shows its cost, or that it is free.
        /// </summary>
        public void ShowPrompt(PromptData data) {
            var popup = (UnityEngine.Object.Instantiate(Resources.Load(data.PopupAddress)) as GameObject).GetComponent<PopupUI>();
            popup.gameObject.SetActive(false);
            popup.OnClosed += () => {
                if (_current == popup) {
                    _current = null;
                }
            };
            if (data.OnInstantiate != null) {
                data.OnInstantiate(popup);
                return;
            }

            string confirmLabel = !data.IsPurchasePrompt ? data.ConfirmLabel
                : data.PurchaseCost == 0 ? Localiser.Localise("shop_free") : Localiser.Localise("shop_buy_for_gems", data.PurchaseCost.ToString("N0", Locale.Culture));
            popup.Init(data.Title, data.Text, confirmLabel, data.CancelLabel, confirmLabel == null && data.CancelLabel == null);
            popup.OnConfirm += data.OnConfirm;
            popup.OnCancel += data.OnCancel;
            if (data.OnBackButton != null) {
                AndroidBackButton back = MainController.Instance.AndroidBackButton;
                Action previous = back.GetCurrentAndroidBackButton();
                back.SetBackButton(data.OnBackButton);
                popup.OnClosed += () => back.SetBackButton(previous);
            }
            ShowPrompt(popup);
        }
    }
}
