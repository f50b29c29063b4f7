// Stand-in for Unity's Component and Behaviour.
using System;

namespace UnityEngine {
	/// <summary>Something attached to a GameObject.</summary>
	public class Component : Object {
		internal GameObject _gameObject;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject.transform;
		public override string name { get => _gameObject.name; set => _gameObject.name = value; }

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

		internal override void DestroyNow() {
			if (_destroyed) return;
			_gameObject?._components.Remove(this);
			base.DestroyNow();
		}
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component {
		internal bool _enabled = true;

		public bool enabled {
			get => _enabled;
			set {
				if (_enabled == value) return;
				_enabled = value;
				(this as MonoBehaviour)?.Refresh();
			}
		}
	}
}
