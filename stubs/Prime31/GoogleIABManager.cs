// Stands in for Prime31's GoogleIABManager: the events through which Google Play billing answers the calls
// made on GoogleIAB. The billing stand-in (GoogleIAB) raises them.
using System;
using System.Collections.Generic;

namespace Prime31 {
	/// <summary>
	/// Billing answers, raised by GoogleIAB a frame after each call.
	/// </summary>
	public static class GoogleIABManager {
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void RaiseBillingNotSupported(string error) { billingNotSupportedEvent?.Invoke(error); }
		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
		internal static void RaiseQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
		internal static void RaisePurchaseCompleteAwaitingVerification(string data, string signature) { purchaseCompleteAwaitingVerificationEvent?.Invoke(data, signature); }
		internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }

		/// <summary>Drops every listener (the engine was reset).</summary>
		internal static void Clear() {
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null;
			consumePurchaseFailedEvent = null;
		}
	}
}
