/*
 * Holds the settings for one popup. It is built either from a prefab address plus a setup
 * callback, or from the full set of texts, callbacks and image fields for the generic popup. The
 * purchase fields and OnConfirm can still be changed after construction.
 */
using System;

namespace Popups
{
    public class PromptData
    {
        /// <summary>
        /// Only the callback and address are set here. Other properties keep their defaults: null
        /// strings and actions, Modal false and TargetAlpha 0.
        /// </summary>
        public PromptData(Action<PopupUI> onInstantiate, string popupAddress)
        {
            OnInstantiate = onInstantiate;
            PopupAddress = popupAddress;
        }

        /// <summary>
        /// When popupAddress is left out, the default generic popup address is used. OnInstantiate
        /// stays null.
        /// </summary>
        public PromptData(string title, string text, string confirmLabel, string cancelLabel, Action onConfirm, Action onCancel, Action onBackButton, bool modal, tk2dSpriteCollectionData spriteCollection, string spriteId, string imageTitle, float targetAlpha = 1f, string popupAddress = "UI/GenericPopup/UI_1920x1080")
        {
            Title = title;
            Text = text;
            ConfirmLabel = confirmLabel;
            CancelLabel = cancelLabel;
            OnConfirm = onConfirm;
            OnCancel = onCancel;
            OnBackButton = onBackButton;
            Modal = modal;
            SpriteCollection = spriteCollection;
            SpriteId = spriteId;
            ImageTitle = imageTitle;
            TargetAlpha = targetAlpha;
            PopupAddress = popupAddress;
        }

        #region Properties
        public string Title { get; private set; }
        public string Text { get; private set; }
        public string ConfirmLabel { get; private set; }
        public string CancelLabel { get; private set; }
        /// <summary>
        /// Unlike the other callbacks, this one has a public setter, so it can be swapped after
        /// construction.
        /// </summary>
        public Action OnConfirm { get; set; }
        public Action OnCancel { get; private set; }
        public Action OnBackButton { get; private set; }

        public Action<PopupUI> OnInstantiate { get; private set; }
        public bool Modal { get; private set; }
        public tk2dSpriteCollectionData SpriteCollection { get; private set; }
        public string SpriteId { get; private set; }
        public string ImageTitle { get; private set; }

        /// <summary>
        /// No constructor sets these, so they stay false or 0 unless assigned afterwards.
        /// </summary>
        public bool IsPurchasePrompt { get; set; }
        public int PurchaseCost { get; set; }

        public bool HardCurrency { get; set; }        
        public float TargetAlpha { get; set; }

        public string PopupAddress { get; set; }
        #endregion
    }
}
