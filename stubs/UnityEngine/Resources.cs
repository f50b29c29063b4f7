// Stand-in for Unity's Resources: loads layouts, text and blank placeholder assets from the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>Loads what the game asks for by path: .json layouts (templates) or text, .txt text, placeholders by extension.</summary>
	public static class Resources {
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, string> kAssetTypes = new Dictionary<string, string> {
			{ ".wav", "AudioClip" }, { ".png", "Texture2D" }, { ".shader", "Shader" }, { ".mat", "Material" }, { ".txt", "TextAsset" }, { ".json", "TextAsset" }
		};
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type) {
			bool wantsText = type.Name == "TextAsset";
			string key = path + (wantsText ? "|text" : "");
			if (!_cache.TryGetValue(key, out var asset) || !asset) _cache[key] = asset = LoadFile(path, type, wantsText);
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		static Object LoadFile(string path, Type type, bool wantsText) {
			var full = Path.Combine(EngineLoop.ResourcesPath, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			var file = files.FirstOrDefault(f => !wantsText || kAssetTypes.TryGetValue(Path.GetExtension(f), out var n) && n == "TextAsset");
			if (file == null) return null;
			var ext = Path.GetExtension(file);
			// A .json file that is not asked for as text is built into a layout object in this
			// stub, whereas Unity loads .json files only as TextAsset.
			if (ext == ".json" && !wantsText) return Layout.Build(File.ReadAllText(file));
			if (!kAssetTypes.TryGetValue(ext, out var typeName)) return null;
			var assetType = FindType(typeName);
			if (assetType == null) return null;
			var text = typeName == "TextAsset" ? File.ReadAllText(file) : null;
			bool byText = text != null && assetType.GetConstructor(new[] { typeof(string) }) != null;
			// Non-text assets are created blank in this stub, unlike Unity, which loads the file's
			// content. For example, a .png becomes a 64x64 Texture2D with no pixels.
			var asset = (Object)(byText ? Activator.CreateInstance(assetType, text) : Activator.CreateInstance(assetType, true));
			asset.name = Path.GetFileName(path);
			if (text != null && !byText) SetMember(asset, "text", text);
			return asset;
		}

		/// <summary>Sets a field or settable property (private ones too, up the class chain).</summary>
		internal static void SetMember(object target, string name, object value) {
			var m = Member(target.GetType(), name);
			if (m is FieldInfo f) f.SetValue(target, value);
			else (m as PropertyInfo)?.SetValue(target, value);
		}

		internal static Type MemberType(Type type, string name) => (Member(type, name) as FieldInfo)?.FieldType ?? (Member(type, name) as PropertyInfo)?.PropertyType;

		static MemberInfo Member(Type type, string name) {
			const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null; t = t.BaseType) {
				var m = t.GetField(name, kAll) ?? t.GetField($"<{name}>k__BackingField", kAll) ?? (MemberInfo)t.GetProperty(name, kAll);
				if (m is FieldInfo || m is PropertyInfo p && p.CanWrite) return m;
			}
			return null;
		}

		/// <summary>Finds a type by full or short name in the loaded assemblies built on the engine (the game is loaded by then).</summary>
		internal static Type FindType(string name) {
			lock (_types) {
				if (_types.TryGetValue(name, out var found)) return found;
				var stubs = typeof(Object).Assembly;
				var matches = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
					.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
					.Where(t => t.FullName == name || t.Name == name).ToList();
				found = matches.FirstOrDefault(t => t.FullName == name) ?? matches.FirstOrDefault();
				if (found != null && found.FullName != name && matches.Count > 1) Debug.LogWarning($"Type name {name} is ambiguous; using {found.FullName}");
				return _types[name] = found;
			}
		}

		internal static void ClearCache() {
			foreach (var asset in _cache.Values) if (asset is GameObject go) go.DestroyNow();
			_cache.Clear();
		}
	}
}
