// Stand-in for Unity's prefab and scene files: builds GameObject hierarchies from the project's JSON layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	/// <summary>Builds a layout (name, position, rotation, scale, active, components with field values, children) as a template hierarchy.</summary>
	internal static class Layout {
		internal static GameObject Build(string json) {
			var wired = new List<(Component, JObject)>();
			var root = Create((JObject)JToken.Parse(json), null, wired);
			foreach (var (c, fields) in wired)
				foreach (var p in fields.Properties()) {
					var type = Resources.MemberType(c.GetType(), p.Name);
					if (type == null) Debug.LogWarning($"Layout {root.name}: {c.GetType().Name} has no field {p.Name}");
					else Resources.SetMember(c, p.Name, Convert(p.Value, type, root));
				}
			return root;
		}

		static GameObject Create(JObject node, Transform parent, List<(Component, JObject)> wired) {
			var go = new GameObject((string)node["name"] ?? "GameObject", true) { _activeSelf = (bool?)node["active"] ?? true };
			if (parent != null) go.transform.SetParentRaw(parent);
			var t = go.transform;
			// Unity's scene and prefab files store rotation as a quaternion, but here it is read
			// as Euler degrees. A missing position or rotation gives zero and a missing scale
			// gives (1, 1, 1).
			t.SetLocal(Vec(node["position"]), Quaternion.Euler(Vec(node["rotation"])), node["scale"] != null ? Vec(node["scale"]) : Vector3.one);
			if (node["components"] is JObject comps)
				foreach (var p in comps.Properties()) {
					var type = Resources.FindType(p.Name);
					if (type == null || !typeof(Component).IsAssignableFrom(type)) {
						Debug.LogError($"Layout {go.name}: unknown component {p.Name}");
						continue;
					}
					var c = go.GetComponent(type) is Component existing && existing.GetType() == type ? existing : go.AddComponent(type);
					if (p.Value is JObject fields && fields.HasValues) wired.Add((c, fields));
				}
			if (node["children"] is JArray children)
				foreach (JObject child in children) Create(child, go.transform, wired);
			return go;
		}

		static Vector3 Vec(JToken v) => v is JArray a ? new Vector3(F(a, 0), F(a, 1), F(a, 2)) : Vector3.zero;
		static float F(JArray a, int i) => i < a.Count ? (float)a[i] : 0;

		static object Convert(JToken v, Type type, GameObject root) {
			if (v.Type == JTokenType.Null) return null;
			if (v.Type == JTokenType.String && typeof(Object).IsAssignableFrom(type)) {
				var s = (string)v;
				// Unity's files refer to objects by file and object ids. Here "#path" names an
				// object under the root ("#" alone is the root) and "@path" names a resource,
				// dropping a leading "Resources/".
				if (s.StartsWith("#")) return Reference(root, s.Substring(1), type);
				if (s.StartsWith("@")) {
					s = s.Substring(1);
					if (s.StartsWith("Resources/")) s = s.Substring(10);
					var asset = Resources.Load(s, typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) ? type : typeof(Object));
					if (asset == null) Debug.LogError($"Layout {root.name}: no resource {s} for {type.Name}");
					return type.IsInstanceOfType(asset) ? asset : null;
				}
			}
			if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, (int)v);
			if (v is JArray a) {
				if (type == typeof(Vector2)) return new Vector2(F(a, 0), F(a, 1));
				if (type == typeof(Vector3)) return Vec(a);
				if (type == typeof(Vector4)) return new Vector4(F(a, 0), F(a, 1), F(a, 2), F(a, 3));
				if (type == typeof(Quaternion)) return Quaternion.Euler(Vec(a));
				if (type == typeof(Color)) return new Color(F(a, 0), F(a, 1), F(a, 2), a.Count > 3 ? F(a, 3) : 1);
				var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
				var items = a.Select(e => Convert(e, element, root)).ToArray();
				if (type.IsArray) {
					var arr = Array.CreateInstance(element, items.Length);
					Array.Copy(items, arr, items.Length);
					return arr;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (var i in items) list.Add(i);
				return list;
			}
			if (v is JObject o && !typeof(Object).IsAssignableFrom(type)) {
				var value = Activator.CreateInstance(type, true);
				foreach (var p in o.Properties()) {
					var mt = Resources.MemberType(type, p.Name);
					if (mt != null) Resources.SetMember(value, p.Name, Convert(p.Value, mt, root));
				}
				return value;
			}
			return v.ToObject(type);
		}

		static object Reference(GameObject root, string path, Type type) {
			var t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (t == null) {
				Debug.LogError($"Layout {root.name}: no object #{path}");
				return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			var c = t.GetComponent(type);
			if (c == null) Debug.LogError($"Layout {root.name}: #{path} has no {type.Name}");
			return c;
		}
	}
}
