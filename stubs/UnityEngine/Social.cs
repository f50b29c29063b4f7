// Stand-in for Unity's Social API (the platform's achievements service, Game Center or Google Play Games):
// the local user is not authenticated, authenticating answers false, and the achievements UI cannot open.
using System;

namespace UnityEngine.SocialPlatforms {
	/// <summary>The player signed in to the platform's service.</summary>
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine {
	/// <summary>The platform's social service.</summary>
	public static class Social {
		class LocalUser : SocialPlatforms.ILocalUser {
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback) {
				callback?.Invoke(false);
			}
		}

		static readonly SocialPlatforms.ILocalUser _localUser = new LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return _localUser; } }

		/// <summary>Unity logs and shows nothing while the user is not authenticated.</summary>
		public static void ShowAchievementsUI() {
			if(!localUser.authenticated) {
				Debug.Log("Social: ShowAchievementsUI needs an authenticated user");
			}
		}
	}
}
