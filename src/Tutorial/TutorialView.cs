/*
 * A view that tutorial code reaches through Instance. It shows one element at a time, either as a
 * message or as a popup, with localised text and an optional highlight circle. Pressing continue
 * hides everything and then runs the registered callback. Instance is the view that awoke most
 * recently, and it is cleared only when that same view is destroyed.
 */
using System;
using CMS;
using Localisation;
using TMPro;
using UnityEngine;

namespace Tutorial {
    /// <summary>
    /// Shows one tutorial element at a time: a message, or a popup whose continue button runs the
    /// registered callback, with an optional highlight circle.
    /// </summary>
    public class TutorialView : MonoBehaviour {
        [SerializeField] GameObject MessageNode;
        [SerializeField] TextMeshPro MessageText;
        [SerializeField] GameObject PopupNode;
        [SerializeField] TextMeshPro PopupText;
        [SerializeField] tk2dUIItem ContinueButton;
        [SerializeField] Transform Highlight;

        private Action _onContinue;

        public static TutorialView Instance { get; private set; }

        private void Awake() {
            // Hides all nodes on wake, so nothing shows until an element is given.
            Instance = this;
            ContinueButton.OnClick += OnContinuePressed;
            HideCurrentTutorialElement();
        }

        private void OnDestroy() {
            if (Instance == this) {
                Instance = null;
            }
        }

        /// <summary>
        /// The element's own text, else its shared text, as a localisation key.
        /// </summary>
        public void ShowTutorialElement(TutorialElement element) {
            bool popup = element.messageType == TutorialElement.MessageType.Popup;
            TextMeshPro text = popup ? PopupText : MessageText;
            // The element's shared TextRef is read only when its own Text is null.
            Localiser.LocaliseMesh(text, element.Text ?? element.TextRef.Text);
            MessageNode.SetActive(!popup);
            PopupNode.SetActive(popup);

            // A radius of zero or less hides the circle. Otherwise the circle is scaled to the
            // diameter, so radius 50 gives a scale of 100 on x and y, and it is placed at
            // PositionX and PositionY while keeping its z.
            Highlight.gameObject.SetActive(element.Radius > 0f);
            Highlight.localPosition = new Vector3(element.PositionX, element.PositionY, Highlight.localPosition.z);
            Highlight.localScale = new Vector3(element.Radius * 2f, element.Radius * 2f, 1f);
        }

        public void RegisterPopupContinueCallback(Action onContinue) {
            // Only one callback is kept. Registering replaces the previous one, and the callback
            // remains after it runs until RemoveCallback clears it.
            _onContinue = onContinue;
        }

        public void RemoveCallback() {
            _onContinue = null;
        }

        public void HideCurrentTutorialElement() {
            MessageNode.SetActive(false);
            PopupNode.SetActive(false);
            Highlight.gameObject.SetActive(false);
        }

        private void OnContinuePressed() {
            HideCurrentTutorialElement();
            if (_onContinue != null) {
                _onContinue();
            }
        }
    }
}
