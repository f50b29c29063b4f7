// Stands in for the game's server, friends part: the game data of the player's friends, asked for by their
// Facebook ids, and the social events the game reports (a Facebook sign-up). By default the server cannot
// be reached: a request answers with no HTTP status (0), so the game's friends list stays empty. Only a
// test's own (internal) call makes it answer with friends' data. Answers come back at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Server {
	/// <summary>One friend's game data, as the server answers it.</summary>
	public class FriendGameData {
		public string UserId;
		public string FacebookId;
		public int Level;
		public int BeastsIdentified;
		public int TotalSceneObjectsFound;
		/// <summary>Best score by hidden-object scene id.</summary>
		public Dictionary<string, int> SceneScores = new Dictionary<string, int>();
		public List<string> BeastQuestsCompleted;
	}

	/// <summary>Friends' game data and social events.</summary>
	public static class FriendsService {
		/// <summary>Status given when no reply arrives.</summary>
		public const int kNoResponse = 0;

		static List<FriendGameData> _friends;
		static readonly List<string> _events = new List<string>();

		static FriendsService() {
			EngineLoop.ResetDone += Clear;
		}

		/// <summary>Asks for the game data of the players with these Facebook ids; onError gets the HTTP status.</summary>
		public static void GetFriendsData(IEnumerable<string> facebookIds, Action<List<FriendGameData>> onSuccess, Action<int> onError) {
			var ids = new HashSet<string>(facebookIds);
			var friends = _friends;
			EngineLoop.Answer(() => {
				if(friends == null) {
					onError(kNoResponse);
				} else {
					onSuccess(friends.Where(f => ids.Contains(f.FacebookId)).ToList());
				}
			});
		}

		/// <summary>Records a social event (name and its values).</summary>
		public static void SendEvent(string name, IDictionary<string, string> payload) {
			_events.Add(name + "(" + string.Join(", ", payload.Select(p => p.Key + "=" + p.Value)) + ")");
		}

		/// <summary>Test set-up: the server is reachable and knows these players.</summary>
		internal static void SetFriendsData(params FriendGameData[] friends) {
			_friends = new List<FriendGameData>(friends);
		}

		/// <summary>Events received, as "name(key=value, ...)".</summary>
		internal static IList<string> Events { get { return _events; } }

		static void Clear() {
			_friends = null;
			_events.Clear();
		}
	}
}
