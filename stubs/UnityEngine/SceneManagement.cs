// Stand-in for Unity's UnityEngine.SceneManagement: scenes are the layouts Resources/Scenes/<name>.json.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine.SceneManagement {
	/// <summary>A loaded scene.</summary>
	public struct Scene {
		public string name { get; }
		internal Scene(string name) { this.name = name; }
	}

	/// <summary>Loads scenes at the end of the frame: the old scene's objects go (not DontDestroyOnLoad ones), the new layout is built.</summary>
	public static class SceneManager {
		static string _active = "", _pending;

		public static void LoadScene(string sceneName) => _pending = sceneName;
		public static Scene GetActiveScene() => new Scene(_active);

		internal static void LoadPending() {
			if (_pending == null) return;
			var name = _pending;
			_pending = null;
			foreach (var go in EngineLoop.Objects.ToArray())
				if (go.transform.parent == null && !go._keepOnLoad) go.DestroyNow();
			_active = name;
			Console.WriteLine("[scene] " + name);
			var file = Path.Combine(EngineLoop.ResourcesPath, "Scenes", name + ".json");
			if (!File.Exists(file)) return;
			var json = JToken.Parse(File.ReadAllText(file));
			foreach (var root in json is JArray roots ? roots : new JArray(json)) Layout.Build(root.ToString()).EnterScene();
		}

		internal static void Reset() {
			_active = "";
			_pending = null;
		}
	}
}
