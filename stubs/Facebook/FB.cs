// Stands in for the Facebook SDK for Unity (Facebook.Unity): sign-in, the Graph API query of the signed-in
// user (id, name, friends who play the game) and app requests (invites, energy requests). Nobody is logged
// in, and a login or an app request answers cancelled. Only a test's own (internal) call logs in, with a
// user id, a name and friends; then an app request to recipients is sent. Answers come back at the end of
// the frame, as the SDK's callbacks do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	/// <summary>What every SDK answer carries.</summary>
	public interface IResult {
		bool Cancelled { get; }
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	public interface IAppRequestResult : IResult { }

	/// <summary>The signed-in user's token; null while logged out.</summary>
	public class AccessToken {
		public string UserId { get; private set; }

		public static AccessToken CurrentAccessToken { get; internal set; }

		internal AccessToken(string userId) {
			UserId = userId;
		}
	}

	/// <summary>The SDK's entry points.</summary>
	public static class FB {
		class Result : ILoginResult, IGraphResult, IAppRequestResult {
			public bool Cancelled { get; set; }
			public string Error { get; set; }
			public IDictionary<string, object> ResultDictionary { get; set; }
		}

		static string _name;
		static Dictionary<string, string> _friends = new Dictionary<string, string>();

		static FB() {
			EngineLoop.ResetDone += Clear;
		}

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(Action onInitComplete) {
			EngineLoop.Answer(() => onInitComplete?.Invoke());
		}

		/// <summary>Logged out, the login dialog is cancelled; logged in, it succeeds.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			var result = new Result { Cancelled = !IsLoggedIn };
			EngineLoop.Answer(() => callback?.Invoke(result));
		}

		/// <summary>Answers "me?fields=..." with the user's id, name and friends ({"data": [{"id", "name"}]}).</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
			var result = new Result();
			if (!IsLoggedIn) {
				result.Error = "An active access token must be used to query information about the current user.";
			} else if (!query.StartsWith("me")) {
				result.Error = "Unsupported query " + query;
			} else {
				var data = _friends.Select(f => (object)new Dictionary<string, object> { { "id", f.Key }, { "name", f.Value } }).ToList();
				result.ResultDictionary = new Dictionary<string, object> {
					{ "id", AccessToken.CurrentAccessToken.UserId }, { "name", _name },
					{ "friends", new Dictionary<string, object> { { "data", data } } }
				};
			}
			EngineLoop.Answer(() => callback?.Invoke(result));
		}

		/// <summary>The request dialog: sent when logged in and given recipients, else the user closes it.</summary>
		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback) {
			var result = new Result { Cancelled = !IsLoggedIn || to == null || !to.Any() };
			EngineLoop.Answer(() => callback?.Invoke(result));
		}

		/// <summary>Test set-up: logs the user in, with these friends (id to name) who play the game.</summary>
		internal static void TestLogIn(string userId, string name, IDictionary<string, string> friends) {
			AccessToken.CurrentAccessToken = new AccessToken(userId);
			_name = name;
			_friends = new Dictionary<string, string>(friends);
		}

		static void Clear() {
			AccessToken.CurrentAccessToken = null;
			_name = null;
			_friends = new Dictionary<string, string>();
		}
	}
}
