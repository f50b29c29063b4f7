using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

namespace Localisation
{
	/// <summary>
	/// Looks up display texts by key in the strings table of the current language, and gives text
	/// meshes that language's font.
	/// </summary>
	public static class Localiser {
		private const string kStringsPath = "Localisation/strings";
		private const string kFontAtlasPath = "Localisation/Fonts/";

		private static Dictionary<string, string> _strings;
		private static Texture2D _fontAtlas;
		// Font material presets -> their copies drawn with the current language's font atlas.
		private static readonly Dictionary<Material, Material> _localisedMaterials = new Dictionary<Material, Material>();

		/// <summary>
		/// The text for the key, with {0}, {1}... replaced by the args; a key missing from the
		/// table shows as itself.
		/// </summary>
		public static string Localise(this string key, params string[] args) {
			string text;
			if (key == null || !Strings.TryGetValue(key, out text)) {
				text = key;
			}
			if (args == null || args.Length == 0 || text == null) {
				return text;
			}
			return string.Format(Locale.Culture, text, args);
		}

		public static void LocaliseMesh(TextMeshPro mesh, string key) {
			mesh.text = Localise(key);
			ReassignMeshMaterial(mesh);
		}

		/// <summary>
		/// Keeps the mesh's material preset (outline, depth test...) but draws it with the current
		/// language's font atlas.
		/// </summary>
		public static void ReassignMeshMaterial(TextMeshPro mesh) {
			Material preset = mesh.fontSharedMaterial;
			if (preset == null || _localisedMaterials.ContainsValue(preset)) {
				return;
			}
			if (_fontAtlas == null) {
				_fontAtlas = Resources.Load<Texture2D>(kFontAtlasPath + Locale.kLanguage);
				if (_fontAtlas == null) {
					Debug.LogError("No font atlas for " + Locale.kLanguage);
					return;
				}
			}
			Material localised;
			if (!_localisedMaterials.TryGetValue(preset, out localised) || localised == null) {
				localised = new Material(preset);
				localised.mainTexture = _fontAtlas;
				_localisedMaterials[preset] = localised;
			}
			mesh.fontSharedMaterial = localised;
		}

		private static Dictionary<string, string> Strings {
			get {
				if (_strings == null) {
					TextAsset table = Resources.Load<TextAsset>(kStringsPath);
					if (table == null) {
						Debug.LogError("No strings table at Resources/" + kStringsPath);
						return new Dictionary<string, string>();
					}
					_strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text);
				}
				return _strings;
			}
		}
	}
}
