/*
 * Runs Google Play in-app purchases for the shop offers listed in the CMS data. It starts billing,
 * asks the store for those product ids and shows the confirm and error prompts. It then sends each
 * signed receipt to the server through the user object and consumes the product once the server
 * accepts or firmly rejects it. Work moves through one-shot handlers on GoogleIABManager events,
 * each removing itself when it fires, in the order init, billing supported, inventory query, then
 * per purchase: confirm, awaiting verification, server redeem, consume. _currentState and
 * GoogleProducts record how far setup got, and FetchGoogleProducts resumes from there.
 */
using System.Collections.Generic;
using System.Linq;
using CMS;
using Localisation;
using Rennelor;
using Rennelor.Tools.Net;
using Newtonsoft.Json;
using Prime31;
using UnityEngine;
using Unicorn.Gateway.Api.Dto;

namespace Unicorn.Store
{
    public class IAPController
    {
        #region Constants
        /// <summary>
        /// InitAndroidIAP passes devKey to GoogleIAB.init when Config.InternalIAP is true and
        /// prodKey otherwise.
        /// </summary>
        private const string devKey = "YOUR_GOOGLE_PLAY_DEV_LICENSE_KEY";
        private const string prodKey = "YOUR_GOOGLE_PLAY_PROD_LICENSE_KEY";
        #endregion

        /// <summary>
        /// CMS offers, read once in the constructor. ShowConfirmPurchasePrompt indexes them by the
        /// button id it is given; the other methods search them by each offer's ProductId.
        /// </summary>
        private ShopExternalOfferData _cmsProducts;
        /// <summary>
        /// Store product ids sent to GoogleIAB.queryInventory, one per CMS offer, in the order the
        /// offers' Values enumerate.
        /// </summary>
        private string[] _productIdentifiers;

        /// <summary>
        /// Caller callbacks for the current purchase, set by StartAndroidPurchase and shared by
        /// every prompt and handler below. Only one pair is held, so a new purchase replaces the
        /// callbacks of an earlier one.
        /// </summary>
        private System.Action _onPurchaseSucceeded;
        private System.Action _onPurchaseFailed;

        /// <summary>
        /// The CMS data must be loaded on MainController before this runs, because the product ids
        /// are copied here and billing init starts at once.
        /// </summary>
        public IAPController()
        {
            _cmsProducts = MainController.Instance.CMSData.ShopExternalOfferData;
            // The array is sized from Count and filled by walking Values. With three offers, the
            // ids land at indexes 0, 1 and 2.
            _productIdentifiers = new string[_cmsProducts.Count];

            int i = 0;
            foreach (ShopExternalOffer item in _cmsProducts.Values)
            {
                _productIdentifiers[i] = item.ProductId;
                i++;
            }

            InitAndroidIAP();
        }

        #region Google Play

        /// <summary>
        /// Setup progress for billing and the inventory query. FetchGoogleProducts reads it to
        /// decide whether a stalled setup must be restarted.
        /// </summary>
        private enum State
        {
            Initialising,
            BillingNotSupported,
            QueryingInventory,
            QueryingInventoryFailed,
            Initialised,
        }

        /// <summary>
        /// Holds BillingNotSupported from the start of InitAndroidIAP until QueryInventory sets
        /// QueryingInventory.
        /// </summary>
        private State _currentState;

        /// <summary>
        /// Store SKU details keyed by productId. It stays null until the first successful inventory
        /// query and is read afterwards for prices and currency codes.
        /// </summary>
        public Dictionary<string, GoogleSkuInfo> GoogleProducts { get; private set; }

        /// <summary>
        /// Waiting callbacks stored by FetchGoogleProducts. Whichever inventory outcome arrives
        /// calls its own callback once and clears the stored pair.
        /// </summary>
        private System.Action<Dictionary<string, GoogleSkuInfo>> _queryingInventorySucceeded;
        private System.Action _queryingInventoryFailed;

        /// <summary>
        /// Subscribes to both billing outcome events before calling init, so the outcome reaches
        /// the handlers either way. Success moves on to QueryInventory.
        /// </summary>
        public void InitAndroidIAP()
        {
            // Marking the state as unsupported up front means that a FetchGoogleProducts call made
            // before an outcome arrives will start init again.
            _currentState = State.BillingNotSupported;

            GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;

            string key = Config.InternalIAP ? devKey : prodKey;

            // A false return from init is treated like a billing-not-supported event, so the same
            // cleanup and failure callback run.
            bool initWorked = GoogleIAB.init(key);
            if (!initWorked)
            {
                OnBillingNotSupportedEvent(string.Format("Reason: Platform not supported. {0}", Application.platform));
            }
        }

        /// <summary>
        /// Removes both billing handlers so that a later InitAndroidIAP does not stack a second
        /// copy, then continues into the inventory query.
        /// </summary>
        void OnBillingSupportedEvent()
        {
            GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
            
            QueryInventory();
        }

        /// <summary>
        /// Records the failure and removes both billing handlers. If FetchGoogleProducts left a
        /// failure callback waiting, it is called once and cleared.
        /// </summary>
        void OnBillingNotSupportedEvent(string error)
        {
            _currentState = State.BillingNotSupported;
            
            GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
            
            if (_queryingInventoryFailed != null)
            {
                _queryingInventoryFailed();
                _queryingInventoryFailed = null;
            }
        }
        
        /// <summary>
        /// Subscribes to both query outcome events, then asks the store for details of every CMS
        /// product id. The result arrives through OnQueryInventorySucceededEvent or
        /// OnQueryInventoryFailedEvent.
        /// </summary>
        private void QueryInventory()
        {
            _currentState = State.QueryingInventory;
            
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;

            GoogleIAB.queryInventory(_productIdentifiers);
        }
        
        /// <summary>
        /// Completes setup. It builds GoogleProducts, hands it to any waiting FetchGoogleProducts
        /// caller, then redeems any purchases the store reports as still owned.
        /// </summary>
        void OnQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            _currentState = State.Initialised;
            
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;

            // ToDictionary throws if two SKUs share a productId, and later lookups throw if a
            // product id is missing from the SKUs the store returned.
            GoogleProducts = skus.ToDictionary(x => x.productId, x => x);
            // Both stored callbacks are cleared together, so a later failure event cannot call a
            // failure callback left over from this request.
            if (_queryingInventorySucceeded != null)
            {
                _queryingInventorySucceeded(GoogleProducts);
                _queryingInventorySucceeded = null;
                _queryingInventoryFailed = null;
            }

            // This runs after GoogleProducts is set, because ProcessPendingTransactions reads
            // prices and currency codes from it.
            if (purchases != null)
            {
                ProcessPendingTransactions(purchases);
            }
        }

        /// <summary>
        /// Records the failure so that the next FetchGoogleProducts call re-runs QueryInventory,
        /// then notifies and clears any waiting callbacks.
        /// </summary>
        void OnQueryInventoryFailedEvent(string error)
        {
            _currentState = State.QueryingInventoryFailed;

            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
            
            if (_queryingInventoryFailed != null)
            {
                _queryingInventoryFailed();
                _queryingInventorySucceeded = null;
                _queryingInventoryFailed = null;
            }
        }
        
        /// <summary>
        /// Calls onSucceed at once if the SKU details are cached. Otherwise it stores both
        /// callbacks and either restarts setup or leaves them waiting for a step already under way.
        /// onFail is only called by a later failure event, never directly here.
        /// </summary>
        public void FetchGoogleProducts(System.Action<Dictionary<string, GoogleSkuInfo>> onSucceed, System.Action onFail)
        {
            if (GoogleProducts == null)
            {
                _queryingInventorySucceeded = onSucceed;
                _queryingInventoryFailed = onFail;

                // BillingNotSupported restarts init and QueryingInventoryFailed restarts the
                // query. In the other states an outcome event is still pending and will call the
                // stored callbacks.
                switch (_currentState)
                {
                    case State.BillingNotSupported:
                        InitAndroidIAP();
                        break;

                    case State.QueryingInventoryFailed:
                        QueryInventory();
                        break;
                }
            }
            else
            {
                onSucceed(GoogleProducts);
            }
        }
        
        /// <summary>
        /// Sends the server a receipt for each purchase the store still holds. On success the
        /// product is consumed. On either of the two payment-reservation status codes it is also
        /// consumed, so it is dropped. Other errors leave it owned, so a later inventory query
        /// picks it up again.
        /// </summary>
        private void ProcessPendingTransactions(List<GooglePurchase> purchases)
        {
            int count = purchases.Count;
            for (int i = 0; i < count; i++)
            {
                GooglePurchase purchase = purchases[i];

                // The receipt wraps the store's original purchase JSON and its signature, then is
                // serialised to JSON for the server.
                var googleSignedReceipt = new AndroidPurchaseReceipt()
                {
                    PurchaseData = purchase.originalJson,
                    Signature = purchase.signature
                };
                var jsonReceipt = JsonConvert.SerializeObject(googleSignedReceipt);
                var main = MainController.Instance;
                var user = main.User;
                var priceCurrencyCode = GoogleProducts[purchase.productId].priceCurrencyCode;
                // The empty string fills the second argument in the same way TryToValidatePurchase
                // does. The price is the store's display string for the product.
                user.RedeemExternalOfferPurchase(jsonReceipt, string.Empty, priceCurrencyCode, GoogleProducts[purchase.productId].price, () =>
                {
                    ConsumeProduct(purchase.productId);
                },
                                                            error =>
                {
                    if (error.HttpStatusCode == HttpUtils.HttpStatusCode.PaymentReservationProviderInvalid ||
                        error.HttpStatusCode == HttpUtils.HttpStatusCode.PaymentReservationUserInvalid)
                    {
                        ConsumeProduct(purchase.productId);
                    }
                });
            }
        }
        
        /// <summary>
        /// Entry point for a purchase. It stores the caller's callbacks, makes sure SKU details are
        /// loaded, then shows the confirm prompt. If loading fails, the generic failure popup is
        /// shown and the failure callback runs.
        /// </summary>
        public void StartAndroidPurchase(string buttonId, System.Action onSuccess, System.Action onFail)
        {
            _onPurchaseSucceeded = onSuccess;
            _onPurchaseFailed = onFail;

            FetchGoogleProducts(googleProducts =>
            {
                ShowConfirmPurchasePrompt(buttonId, googleProducts);
            }, () =>
            {
                ShowPurchaseFailPopup();
                if (_onPurchaseFailed != null) _onPurchaseFailed();
            });
        }
        #endregion Google Play

        #region Common
        /// <summary>
        /// Retry prompt for a lost connection. Retry restarts StartAndroidPurchase with the same
        /// stored callbacks. Cancel and the Android back button both close the prompt and run the
        /// failure callback.
        /// </summary>
        private void ShowNoInternetPrompt(string buttonId)
        {
            MainController main = MainController.Instance;
            main.PopupController.HideSpinner();

            main.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("connection_error"),
                                Localiser.Localise("communication_error_message"),
                                Localiser.Localise("button_retry"),
                                Localiser.Localise("button_cancel"),
                                false);

                    prompt.OnConfirm += () =>
                    {
                        main.PopupController.Game.HidePrompt();
                        StartAndroidPurchase(buttonId, _onPurchaseSucceeded, _onPurchaseFailed);
                    };

                    System.Action cancelAction = () =>
                    {
                        main.PopupController.Game.HidePrompt();
                        if (_onPurchaseFailed != null)
                        {
                            _onPurchaseFailed();
                        }
                    };

                    prompt.OnCancel += cancelAction;

                    main.PopupController.HideSpinner();
                    main.PopupController.Game.ShowPrompt(prompt);

                    // Saves the current back-button handler and installs one that runs the cancel
                    // action and then restores the saved handler. The prompts below repeat this
                    // pattern.
                    System.Action curBack = main.AndroidBackButton.GetCurrentAndroidBackButton();
                    main.AndroidBackButton.SetBackButton(() =>
                    {
                        cancelAction();
                        main.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }

        /// <summary>
        /// itemId is a CMS key. It yields the offer name and its store ProductId, and the ProductId
        /// is used to read the localised price from googleProducts for the message.
        /// </summary>
        public void ShowConfirmPurchasePrompt(string itemId, Dictionary<string, GoogleSkuInfo> googleProducts)
        {
            var cmsProduct = _cmsProducts[itemId];
            var itemName = cmsProduct.Name;
            var formattedPrice = googleProducts[cmsProduct.ProductId].price;
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("are_you_sure"),
                                Localiser.Localise("confirm_iap_purchase", new string[] { itemName, formattedPrice }),
                                Localiser.Localise("button_buy"),
                                Localiser.Localise("button_cancel"),
                                false);

                    // Shows the spinner and attaches the purchase handlers before starting the
                    // store purchase, so its result events reach them.
                    prompt.OnConfirm += () =>
                    {
                        MainController.Instance.PopupController.ShowSpinner();
                        // The failed handler stays attached until OnPurchaseSucceeded or
                        // OnPurchaseFailed removes it, which spans the whole server check.
                        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnProductPurchasedAndWaitingForServerValidation;
                        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;

                        GoogleIAB.purchaseProduct(_cmsProducts[itemId].ProductId);

                        MainController.Instance.PopupController.Game.HidePrompt();
                    };

                    // Cancel, and the back button through the wrapper below, report failure to the
                    // caller and close the prompt without contacting the store.
                    System.Action cancelAction = () =>
                    {
                        if (_onPurchaseFailed != null)
                        {
                            _onPurchaseFailed();
                        }

                        MainController.Instance.PopupController.Game.HidePrompt();
                    };

                    prompt.OnCancel += cancelAction;

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        cancelAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }

        /// <summary>
        /// Runs when the store has charged but the purchase still needs verifying. It switches from
        /// the awaiting handler to the success handler, reads productId from the purchase JSON and
        /// sends the signed receipt for server validation.
        /// </summary>
        private void OnProductPurchasedAndWaitingForServerValidation(string purchaseData, string signature)
        {
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnProductPurchasedAndWaitingForServerValidation;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;

            var purchaseInfoDic = Prime31.JsonExtensions.dictionaryFromJson(purchaseData);

            string productId = purchaseInfoDic["productId"].ToString();

            var googleSignedReceipt = new AndroidPurchaseReceipt()
            {
                PurchaseData = purchaseData,
                Signature = signature
            };

            var jsonReceipt = JsonConvert.SerializeObject(googleSignedReceipt);

            TryToValidatePurchase(jsonReceipt, productId);
        }

        /// <summary>
        /// Redeems the receipt on the server using the price and currency of the cached SKU. On
        /// success it plays a sound, shows the purchased popup, whose close calls the success
        /// callback, and consumes the product. ShowValidationFailedPopup calls this again on retry.
        /// </summary>
        private void TryToValidatePurchase(string jsonReceipt, string productId)
        {
            MainController main = MainController.Instance;
            var user = main.User;
            var priceCurrencyCode = GoogleProducts[productId].priceCurrencyCode;
            user.RedeemExternalOfferPurchase(jsonReceipt, 
                                             string.Empty, 
                                             priceCurrencyCode,
                                             GoogleProducts[productId].price, 
                                             () =>
                                             {
                                                 GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.IAPPurchaseSuccess);
                                                 // Picks the first CMS offer whose ProductId matches,
                                                 // for its display name. ToArray()[0] throws if none
                                                 // matches.
                                                 var shopExternalOfferDatas = _cmsProducts.Values.Where(item => item.ProductId == productId);
                                                 var product = shopExternalOfferDatas.ToArray()[0];
                                                 MainController.Instance.StoreManager.ShowItemPurchasedPopup(product.Name, () =>
                                                 {
                                                     if (_onPurchaseSucceeded != null)
                                                     {
                                                         _onPurchaseSucceeded();
                                                     }
                                                 });
                                                 // Consumption starts straight away and does not wait
                                                 // for the popup to close.
                                                 ConsumeProduct(productId);
                                             },
                                             error =>
                                             {
                                                 // The two payment-reservation codes consume the
                                                 // product without a popup. Any other error shows the
                                                 // retry popup with the same receipt. In both cases
                                                 // the failure callback then runs, even while the
                                                 // retry popup is open.
                                                 if (error.HttpStatusCode == HttpUtils.HttpStatusCode.PaymentReservationProviderInvalid || 
                                                     error.HttpStatusCode == HttpUtils.HttpStatusCode.PaymentReservationUserInvalid)
                                                 {
                                                     ConsumeProduct(productId);
                                                 }
                                                 else
                                                 {
                                                     ShowValidationFailedPopup(jsonReceipt, productId);
                                                 }

                                                 if (_onPurchaseFailed != null)
                                                 {
                                                     _onPurchaseFailed();
                                                 }
                                             });
        }

        /// <summary>
        /// Removes the failed and succeeded handlers, then finds the first CMS offer with the
        /// purchased productId and passes it to the user's purchase-event method.
        /// </summary>
        private void OnPurchaseSucceeded(GooglePurchase purchase)
        {
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;

            var matchingOffers = _cmsProducts.Values.Where(item => item.ProductId == purchase.productId);
            var matchingOfferArray = matchingOffers.ToArray();
            var offer = matchingOfferArray[0];
            MainController.Instance.User.SendSwrvePurchaseEvents(offer);
        }

        /// <summary>
        /// Removes all three purchase handlers whatever stage was reached, picks a popup by
        /// response code and then reports failure to the caller.
        /// </summary>
        private void OnPurchaseFailed(string result, int response)
        {
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnProductPurchasedAndWaitingForServerValidation;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;

            // -1002 shows the could-not-verify popup and 7 shows the already-bought popup. Both
            // later re-query the inventory. Any other code shows the generic failure popup.
            if (response == -1002)
            {
                ShowPurchaseFailedAfterChargingPopup();
            }
            else if (response == 7)
            {
                ShowItemAlreadyBoughtPopup();
            }
            else
            {
                ShowPurchaseFailPopup();
            }

            if (_onPurchaseFailed != null)
            {
                _onPurchaseFailed();
            }
        }
        #endregion Common

        #region Google Play

        #region Consume Item
        /// <summary>
        /// Refreshes the user stat UI first, then subscribes to both consume outcome events and
        /// asks the store to consume the product. Both outcome handlers only remove themselves, so
        /// a failed consume is not retried here.
        /// </summary>
        public void ConsumeProduct(string productId)
        {
            MainController.Instance.GetUserStatUI().ForceUpdate();

            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
            GoogleIAB.consumeProduct(productId);
        }

        private void OnConsumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailedEvent;
        }

        private void OnConsumePurchaseFailedEvent(string error)
        {
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailedEvent;
        }
        #endregion Consume Item

        #region Popups
        /// <summary>
        /// OK, or the back button, closes the prompt and re-runs QueryInventory. Any purchase the
        /// store still holds then reaches ProcessPendingTransactions and is redeemed on the server.
        /// </summary>
        private void ShowPurchaseFailedAfterChargingPopup()
        {
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("connection_error"),
                                Localiser.Localise("shop_could_not_verify"),
                                Localiser.Localise("button_ok"));

                    System.Action confirmAction = () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                        QueryInventory();
                    };

                    prompt.OnConfirm += confirmAction;

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        confirmAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }

        /// <summary>
        /// Same close-and-requery flow as the could-not-verify popup, with the already-bought
        /// message. A held purchase is redeemed and consumed through the pending-transaction path.
        /// </summary>
        private void ShowItemAlreadyBoughtPopup()
        {
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("purchase_failed"),
                                Localiser.Localise("item_already_bought"),
                                Localiser.Localise("button_ok"));

                    System.Action closeAction = () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                        QueryInventory();
                    };

                    prompt.OnConfirm += closeAction;

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        closeAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }

        /// <summary>
        /// Keeps the receipt and productId so that Retry can call TryToValidatePurchase again.
        /// Cancel leads to the cannot-complete popup. The back button runs the retry action, not
        /// the cancel path.
        /// </summary>
        private void ShowValidationFailedPopup(string jsonReceipt, string productId)
        {
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("connection_error"),
                                Localiser.Localise("shop_could_not_verify"),
                                Localiser.Localise("button_retry"),
                                Localiser.Localise("button_cancel"),
                                false);

                    System.Action retryAction = () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                        TryToValidatePurchase(jsonReceipt, productId);
                    };

                    prompt.OnConfirm += retryAction;

                    prompt.OnCancel += () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                        ShowPurchaseCannotCompletePopup();
                    };

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        retryAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }

        /// <summary>
        /// Final notice after validation retries are cancelled. Closing it, with OK or back, runs
        /// the failure callback again, in addition to the call TryToValidatePurchase already made.
        /// </summary>
        private void ShowPurchaseCannotCompletePopup()
        {
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("connection_error"),
                                Localiser.Localise("shop_purchase_cannot_complete"),
                                Localiser.Localise("button_ok"));

                    System.Action closeAction = () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                        if (_onPurchaseFailed != null)
                        {
                            _onPurchaseFailed();
                        }
                    };

                    prompt.OnConfirm += closeAction;

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        closeAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }
        #endregion Popups

        /// <summary>
        /// Generic store failure notice. The message is two localised strings joined by a newline.
        /// Closing it only hides the prompt and does not call the purchase callbacks, which the
        /// callers run themselves.
        /// </summary>
        public void ShowPurchaseFailPopup()
        {
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init(Localiser.Localise("connection_error"),
                                string.Format("{0}\n{1}", Localiser.Localise("cannot_connect_to_store"), Localiser.Localise("purchase_failed_message")),
                                Localiser.Localise("button_ok"));

                    System.Action closeAction = () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                    };

                    prompt.OnConfirm += closeAction;

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        closeAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }

        /// <summary>
        /// Shows a notice with an empty title and the localised transaction-cancelled message. OK
        /// or back only closes it, then the earlier back-button handler is restored.
        /// </summary>
        public void ShowTransactionCancelledPopup()
        {
            MainController.Instance.PopupController.Game.ShowPrompt(
                prompt =>
                {
                    prompt.Init("",
                                Localiser.Localise("transaction_cancelled"),
                                Localiser.Localise("button_ok"));

                    System.Action closeAction = () =>
                    {
                        MainController.Instance.PopupController.Game.HidePrompt();
                    };

                    prompt.OnConfirm += closeAction;

                    MainController.Instance.PopupController.HideSpinner();
                    MainController.Instance.PopupController.Game.ShowPrompt(prompt);

                    System.Action curBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
                    MainController.Instance.AndroidBackButton.SetBackButton(() =>
                    {
                        closeAction();
                        MainController.Instance.AndroidBackButton.SetBackButton(curBack);
                    });
                },
                "UI/GenericPopup/UI_1920x1080"
            );
        }
        #endregion Google Play
    }
}
