// Stand-in for Unity's UnityEngine.Object: identity, destroyed-is-null, Instantiate (deep hierarchy copy), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>Base of everything the engine owns; a destroyed object compares equal to null.</summary>
	public class Object {
		static int _nextId;
		static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
		int _id = ++_nextId;
		string _name = "";
		internal bool _destroyed;

		public virtual string name { get => _name; set => _name = value; }
		public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && IsNull(this);
		public override int GetHashCode() => _id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

		/// <summary>Destroys at the end of the frame (a GameObject with its children and components).</summary>
		public static void Destroy(Object obj) {
			if (!IsNull(obj)) EngineLoop.PendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) {
			if (!IsNull(obj)) obj.DestroyNow();
		}
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this marks its root to survive loading, whereas Unity accepts
			// only root objects (or components on them) and warns for any other object.
			if (go) go.transform.root.gameObject._keepOnLoad = true;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectsOfType(typeof(T)).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		static IEnumerable<Object> FindObjectsOfType(Type type) {
			foreach (var go in EngineLoop.Objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go._components) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal virtual void DestroyNow() { _destroyed = true; }

		static Object Clone(Object original, Vector3? pos, Quaternion? rot) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) {
				// Assets and other objects outside the scene get a shallow memberwise copy, so
				// their list and array fields stay shared with the original, whereas Unity gives
				// the copy its own serialised data.
				var copy = (Object)original.MemberwiseClone();
				copy._destroyed = false;
				copy._id = ++_nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			var root = CopyTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
			// As in Unity, the copy has no parent and stands where the original stands in the world, unless a placement is given.
			root.transform.SetLocal(pos ?? srcGo.transform.position, rot ?? srcGo.transform.rotation, root.transform.localScale);
			root.EnterScene();
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map) {
			var go = new GameObject(src.name, true) { _activeSelf = src._activeSelf, layer = src.layer };
			map[src] = go;
			if (src.transform is RectTransform) go.AddComponent<RectTransform>();
			var st = src.transform;
			go.transform.SetLocal(st.localPosition, st.localRotation, st.localScale);
			map[st] = go.transform;
			foreach (var c in src._components)
				if (!(c is Transform)) {
					var copy = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
					if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
					map[c] = copy;
				}
			foreach (Transform child in st) CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		/// <summary>Copies what the engine would serialise: everything on the engine's own components, public and
		/// [SerializeField] fields on game scripts; references into the copied tree are re-pointed.</summary>
		static void CopyFields(object src, object dst, Dictionary<object, object> map) {
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static FieldInfo[] Fields(Type type) {
			lock (_fieldCache) {
				if (_fieldCache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				var stubs = typeof(Object).Assembly;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
						// Auto-property backing fields are skipped even when marked [field:
						// SerializeField], though Unity does serialise them. Fields of types Unity
						// cannot serialise, such as a public Dictionary, are passed to the copy by
						// reference here, while Unity leaves them at their initial value in the
						// copy.
						if (t.Assembly == stubs || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) list.Add(f);
					}
				return _fieldCache[type] = list.ToArray();
			}
		}

		static object Remap(object v, Dictionary<object, object> map) {
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
					return arr;
				case IList l when v.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) list.Add(Remap(e, map));
					return list;
			}
			var type = v.GetType();
			if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly) {
				var copy = Activator.CreateInstance(type, true);
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
