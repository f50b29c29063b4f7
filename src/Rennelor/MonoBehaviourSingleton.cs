using UnityEngine;

namespace Rennelor {
	/// <summary>
	/// A component that exists once: the first Instance creates a GameObject holding it, kept across
	/// scene loads, and creates it again if that object has been destroyed.
	/// </summary>
	public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour {
		private static T _instance;

		public static T Instance {
			get {
				if (_instance == null) {
					var go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
				return _instance;
			}
		}

		public static bool InstanceExists {
			get { return _instance != null; }
		}
	}
}
