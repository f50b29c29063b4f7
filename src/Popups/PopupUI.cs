using System;
using TMPro;
using UnityEngine;

namespace Popups {
    /// <summary>
    /// The generic prompt: a title, a text and up to three buttons. Confirm, cancel and close run
    /// their actions and close the popup.
    /// </summary>
    public class PopupUI : MonoBehaviour {
        [SerializeField] TextMeshPro Title;
        [SerializeField] TextMeshPro Text;
        [SerializeField] tk2dUIItem ConfirmButton;
        [SerializeField] TextMeshPro ConfirmLabel;
        [SerializeField] tk2dUIItem CancelButton;
        [SerializeField] TextMeshPro CancelLabel;
        [SerializeField] tk2dUIItem CloseButton;

        public event Action OnConfirm;
        public event Action OnCancel;
        internal event Action OnClosed;

        /// <summary>
        /// A button whose label is null is hidden; the close button counts as cancel.
        /// </summary>
        public void Init(string title, string text, string confirm, string cancel = null, bool showCloseButton = true) {
            Title.text = title;
            Text.text = text;
            SetButton(ConfirmButton, ConfirmLabel, confirm);
            SetButton(CancelButton, CancelLabel, cancel);
            CloseButton.gameObject.SetActive(showCloseButton);

            ConfirmButton.OnClick += () => Close(OnConfirm);
            CancelButton.OnClick += () => Close(OnCancel);
            CloseButton.OnClick += () => Close(OnCancel);
        }

        private void SetButton(tk2dUIItem button, TextMeshPro label, string text) {
            button.gameObject.SetActive(text != null);
            label.text = text;
        }

        private void Close(Action action) {
            if (action != null) {
                action();
            }
            Destroy(gameObject);
        }

        private void OnDestroy() {
            if (OnClosed != null) {
                OnClosed();
            }
        }
    }
}
