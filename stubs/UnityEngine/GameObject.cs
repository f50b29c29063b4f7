// Stand-in for Unity's GameObject: components, activation, lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>An object in the scene (or a layout template, which is not live) holding components.</summary>
	public sealed class GameObject : Object {
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _template, _keepOnLoad, _dying;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool template) {
			this.name = name;
			_template = template;
			Attach(new Transform());
			if (!template) EngineLoop.Objects.Add(this);
		}

		/// <summary>
		/// The setter takes any int here, while Unity accepts only layers 0 to 31 and logs an error
		/// for any other value.
		/// </summary>
		public int layer { get; set; }
		public GameObject gameObject => this;
		public Transform transform => (Transform)_components[0];
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool IsLive => !_template && !_destroyed && activeInHierarchy;

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			_activeSelf = value;
			RefreshTree();
		}

		/// <summary>Brings every behaviour below in line with its active state (Awake, OnEnable, OnDisable).</summary>
		internal void RefreshTree() {
			if (_template || _destroyed) return;
			foreach (var c in _components.ToArray()) (c as MonoBehaviour)?.Refresh();
			foreach (Transform t in transform) t.gameObject.RefreshTree();
		}

		/// <summary>Makes a built or copied template hierarchy live in the scene.</summary>
		internal void EnterScene() {
			foreach (var t in transform.GetComponentsInChildren<Transform>(true)) {
				var go = t.gameObject;
				if (!go._template) continue;
				go._template = false;
				EngineLoop.Objects.Add(go);
			}
			RefreshTree();
		}

		internal Component Attach(Component c) {
			c._gameObject = this;
			_components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (!type.IsInstanceOfType(transform)) {
					var t = (Transform)Activator.CreateInstance(type, true);
					t._gameObject = this;
					transform.ReplaceWith(t);
					_components[0] = t;
				}
				return transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			var c = Attach((Component)Activator.CreateInstance(type, true));
			(c as MonoBehaviour)?.Refresh();
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		void Collect<T>(List<T> found, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(_components.OfType<T>());
			foreach (Transform t in transform) t.gameObject.Collect(found, includeInactive);
		}
		internal override void DestroyNow() {
			if (_destroyed || _dying) return;
			_dying = true;
			foreach (var c in _components.ToArray()) if (!(c is Transform)) c.DestroyNow();
			foreach (Transform t in transform) t.gameObject.DestroyNow();
			transform.SetParentRaw(null);
			transform._destroyed = true;
			EngineLoop.Objects.Remove(this);
			base.DestroyNow();
		}
	}
}
