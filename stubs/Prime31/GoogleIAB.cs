// Stands in for Prime31's Google In-App Billing plug-in (GoogleIAB, the Java bridge to Google Play billing).
// Nothing is paid here: by default billing is not supported on this device, so init returns false. Only a
// test's own (internal) calls make billing supported, list products, leave purchases owned and set how the
// next purchase ends. Answers come back through GoogleIABManager's events at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31 {
	/// <summary>
	/// Google Play billing calls; the device's billing state lives here.
	/// </summary>
	public static class GoogleIAB {
		static bool _supported, _initialised;
		static List<GoogleSkuInfo> _products = new List<GoogleSkuInfo>();
		static List<GooglePurchase> _owned = new List<GooglePurchase>();
		static string _nextSignature;
		static int? _nextFailure;
		static int _orders;

		static GoogleIAB() {
			EngineLoop.ResetDone += Clear;
		}

		/// <summary>Starts billing; false when billing is not supported here.</summary>
		public static bool init(string publicKey) {
			_initialised = _supported;
			if(_supported) {
				EngineLoop.Answer(GoogleIABManager.RaiseBillingSupported);
			} else {
				EngineLoop.Answer(() => GoogleIABManager.RaiseBillingNotSupported("Billing service unavailable on device"));
			}
			return _supported;
		}

		public static void queryInventory(string[] skus) {
			if(!_initialised) {
				EngineLoop.Answer(() => GoogleIABManager.RaiseQueryInventoryFailed("Billing not initialised"));
				return;
			}
			var skuList = _products.Where(p => skus.Contains(p.productId)).ToList();
			var purchases = new List<GooglePurchase>(_owned);
			EngineLoop.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuList));
		}

		public static void purchaseProduct(string sku) {
			int response;
			string message;
			if(!_initialised) {
				response = 3; message = "Billing unavailable";
			} else if(!_products.Any(p => p.productId == sku)) {
				response = 4; message = "Item unavailable";
			} else if(_owned.Any(p => p.productId == sku)) {
				response = 7; message = "Item Already Owned";
			} else if(_nextFailure.HasValue) {
				response = _nextFailure.Value; message = "Purchase failed";
			} else if(_nextSignature != null) {
				GooglePurchase purchase = AddOwnedPurchase(sku, _nextSignature);
				_nextSignature = null;
				EngineLoop.Answer(() => {
					GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
					GoogleIABManager.RaisePurchaseSucceeded(purchase);
				});
				return;
			} else {
				response = -1005; message = "User canceled";
			}
			_nextFailure = null;
			EngineLoop.Answer(() => GoogleIABManager.RaisePurchaseFailed(message, response));
		}

		public static void consumeProduct(string sku) {
			GooglePurchase purchase = _owned.FirstOrDefault(p => p.productId == sku);
			if(purchase == null) {
				EngineLoop.Answer(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned"));
				return;
			}
			_owned.Remove(purchase);
			EngineLoop.Answer(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}

		/// <summary>Test set-up: billing is supported and sells these products.</summary>
		internal static void SetBillingSupported(params GoogleSkuInfo[] products) {
			_supported = true;
			_products = new List<GoogleSkuInfo>(products);
		}

		/// <summary>Test set-up: the next purchase is paid and awaits verification with this signature.</summary>
		internal static void SetNextPurchasePaid(string signature) {
			_nextSignature = signature;
			_nextFailure = null;
		}

		/// <summary>Test set-up: the next purchase fails with this response code.</summary>
		internal static void SetNextPurchaseFailed(int response) {
			_nextFailure = response;
			_nextSignature = null;
		}

		/// <summary>Products bought and not consumed yet.</summary>
		internal static IEnumerable<string> OwnedProductIds {
			get { return _owned.Select(p => p.productId); }
		}

		/// <summary>Test set-up (and a paid purchase): a purchase of this product, owned until consumed.</summary>
		internal static GooglePurchase AddOwnedPurchase(string sku, string signature) {
			var purchase = new GooglePurchase(sku, JsonConvert.SerializeObject(new Dictionary<string, object> {
				{ "orderId", "GPA.0000-" + (++_orders) }, { "productId", sku },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 },
				{ "purchaseToken", "token." + sku + "." + _orders } }), signature);
			_owned.Add(purchase);
			return purchase;
		}

		static void Clear() {
			_supported = _initialised = false;
			_products.Clear();
			_owned.Clear();
			_nextSignature = null;
			_nextFailure = null;
			GoogleIABManager.Clear();
		}
	}
}
