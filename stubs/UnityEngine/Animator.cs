// Stand-in for Unity's Animator: no animation runs, but it remembers its bool parameters and the state played per layer.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Keeps parameters and the current state of each layer; names are hashed as Unity does.</summary>
	public class Animator : Behaviour {
		// Runtime state: a copy of the object starts afresh.
		[System.NonSerialized] Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		[System.NonSerialized] Dictionary<int, (int state, float normalizedTime)> _layers = new Dictionary<int, (int, float)>();

		/// <summary>A stable hash of a name (FNV-1a), the same in every run.</summary>
		public static int StringToHash(string name) {
			unchecked {
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}

		public void SetBool(int id, bool value) => _bools[id] = value;
		public bool GetBool(int id) => _bools.TryGetValue(id, out var v) && v;

		/// <summary>layer -1 means the base layer, as in Unity; normalizedTime 1 is the end of the state.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => _layers[layer < 0 ? 0 : layer] = (stateNameHash, normalizedTime);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			_layers.TryGetValue(layerIndex, out var s) ? new AnimatorStateInfo(s.state, s.normalizedTime) : default;
	}

	/// <summary>The state a layer is in (the one last played on it).</summary>
	public struct AnimatorStateInfo {
		internal AnimatorStateInfo(int hash, float time) { shortNameHash = hash; normalizedTime = time; }
		public int shortNameHash { get; }
		public float normalizedTime { get; }
	}
}
