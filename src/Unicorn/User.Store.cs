using System;
using System.Collections.Generic;
using System.Linq;
using CMS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rennelor.Tools.Net;

namespace Unicorn
{
    /// <summary>
    /// Store part of the user: offers bought with gems or real money, the store tutorial's free
    /// energy, upgrades bought.
    /// </summary>
    public partial class User
    {
        private const string kUpgradesTutorialId = "upgrades_tutorial";

        [JsonProperty] private List<string> _upgradesPurchased = new List<string>();

        /// <summary>
        /// Why the server did not redeem a receipt.
        /// </summary>
        public class RedeemError
        {
            public HttpUtils.HttpStatusCode HttpStatusCode { get; private set; }

            public RedeemError(HttpUtils.HttpStatusCode status)
            {
                HttpStatusCode = status;
            }
        }

        /// <summary>
        /// Pays the offer's gem price and grants each of its items.
        /// </summary>
        public void InGameStoreOfferPurchased(ShopInGameOffer offer)
        {
            AddHardCurrency(-offer.HardCurrencyPrice);
            GrantShopItems(offer.ShopItems);
        }

        /// <summary>
        /// The store tutorial's energy purchase is free and fills the energy up to its maximum.
        /// </summary>
        public void TutorialStoreEnergyPurchased()
        {
            int missing = MaximumEnergy - CurrentEnergy;
            if (missing > 0) {
                AddEnergy(missing);
            }
        }

        /// <summary>
        /// Asks the server to redeem a store receipt; once redeemed, the external offer with the
        /// receipt's product id is granted.
        /// </summary>
        public void RedeemExternalOfferPurchase(string receipt, string payload, string currencyCode, string price, Action onSuccess, Action<RedeemError> onError)
        {
            Server.PurchaseService.Redeem(receipt, payload, currencyCode, price, () => {
                string purchaseData = JObject.Parse(receipt).Value<string>("PurchaseData");
                string productId = JObject.Parse(purchaseData).Value<string>("productId");
                ShopExternalOffer offer = MainController.Instance.CMSData.ShopExternalOfferData.Values.FirstOrDefault(o => o.ProductId == productId);
                if (offer != null) {
                    GrantShopItems(offer.ShopItems);
                }
                onSuccess();
            }, status => onError(new RedeemError((HttpUtils.HttpStatusCode)status)));
        }

        /// <summary>
        /// Reports a real-money purchase and what it gave to the analytics events.
        /// </summary>
        public void SendSwrvePurchaseEvents(ShopExternalOffer offer)
        {
            Server.PurchaseService.SendEvent("iap", new Dictionary<string, string> { { "product_id", offer.ProductId }, { "offer", offer.Id } });
            foreach (ShopItem item in offer.ShopItems ?? new ShopItem[0]) {
                Server.PurchaseService.SendEvent("currency_given", new Dictionary<string, string> {
                    { "given", item.ShopItemAction.ActionType.ToString() }, { "amount", item.ShopItemAction.Amount.ToString() } });
            }
        }

        public bool UpgradePurchased(UpgradeDefinition upgrade)
        {
            return _upgradesPurchased.Contains(upgrade.Id);
        }

        public bool HasSeenUpgradesTutorial()
        {
            return IsTutorialSequenceViewed(kUpgradesTutorialId);
        }

        private void GrantShopItems(ShopItem[] items)
        {
            foreach (ShopItem item in items ?? new ShopItem[0]) {
                ShopItemAction action = item.ShopItemAction;
                switch (action.ActionType) {
                    case ShopItemAction.Type.GrantHardCurrency:
                        AddHardCurrency(action.Amount);
                        break;
                    case ShopItemAction.Type.GrantSoftCurrency:
                        AddSoftCurrency(action.Amount);
                        break;
                    case ShopItemAction.Type.GrantEnergy:
                        AddEnergy(action.Amount);
                        break;
                    case ShopItemAction.Type.GrantPotion:
                        AddPotion(action.Potion.Id, action.Amount);
                        break;
                    case ShopItemAction.Type.GrantPotionIngredient:
                        AddIngredient(action.PotionIngredient.Id, action.Amount);
                        break;
                }
            }
        }
    }
}
