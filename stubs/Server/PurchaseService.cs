// Stands in for the game's server, purchase part: redeeming a store receipt (the server checks it with the
// store and credits the player) and the purchase events it forwards to analytics. By default the server
// cannot be reached: a redeem answers with no HTTP status (0). Only a test's own (internal) calls set the
// answer. Answers come back at the end of the frame, as a request's reply would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Server {
	/// <summary>
	/// Receipt redemption and purchase events.
	/// </summary>
	public static class PurchaseService {
		/// <summary>Status given when no reply arrives.</summary>
		public const int kNoResponse = 0;

		static int? _redeemStatus;
		static readonly List<string> _events = new List<string>();

		static PurchaseService() {
			EngineLoop.ResetDone += Clear;
		}

		/// <summary>
		/// Asks the server to redeem a receipt; onError gets the HTTP status (kNoResponse when unreachable).
		/// </summary>
		public static void Redeem(string receipt, string payload, string currencyCode, string price, Action onSuccess, Action<int> onError) {
			int status = _redeemStatus ?? kNoResponse;
			EngineLoop.Answer(() => {
				if(status == 200) {
					onSuccess();
				} else {
					onError(status);
				}
			});
		}

		/// <summary>Records a purchase event (name and its values) for analytics.</summary>
		public static void SendEvent(string name, IDictionary<string, string> payload) {
			_events.Add(name + "(" + string.Join(", ", payload.Select(p => p.Key + "=" + p.Value)) + ")");
		}

		/// <summary>Test set-up: the server is reachable and answers every redeem with this HTTP status.</summary>
		internal static void SetRedeemStatus(int status) {
			_redeemStatus = status;
		}

		/// <summary>Events received, as "name(key=value, ...)".</summary>
		internal static IList<string> Events { get { return _events; } }

		static void Clear() {
			_redeemStatus = null;
			_events.Clear();
		}
	}
}
