// Stand-in for Unity's Animator: no animation runs, but it remembers its bool parameters and the state played per layer.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Keeps parameters and the current state of each layer; names are hashed as Unity does.</summary>
	public class Animator : Behaviour {
		// Runtime state: a copy of the object starts afresh.
		[System.NonSerialized] Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		[System.NonSerialized] Dictionary<int, int> _layers = new Dictionary<int, int>();

		/// <summary>A stable hash of a name (FNV-1a), the same in every run.</summary>
		public static int StringToHash(string name) {
			unchecked {
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}

		public void SetBool(int id, bool value) => _bools[id] = value;
		internal bool GetBool(int id) => _bools.TryGetValue(id, out var v) && v;

		/// <summary>layer -1 means the base layer, as in Unity; with no animation to run, the point in the state does not matter.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => _layers[layer < 0 ? 0 : layer] = stateNameHash;

		internal AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { shortNameHash = _layers.TryGetValue(layerIndex, out var s) ? s : 0 };
	}

	/// <summary>The state a layer is in (the one last played on it).</summary>
	internal struct AnimatorStateInfo {
		public int shortNameHash { get; internal set; }
	}
}
