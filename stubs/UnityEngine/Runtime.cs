// Stand-in for Unity's runtime services: Time, Screen, Debug, Random, PlayerPrefs, Application, Input, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
	/// <summary>Frame time (nothing changes the time scale, so scaled time is real time).</summary>
	public static class Time {
		internal static double _time;
		public static float deltaTime { get; private set; }
		public static float time => (float)_time;
		internal static int frameCount { get; private set; }
		internal static void Advance(float seconds) {
			frameCount++;
			deltaTime = seconds;
			_time += seconds;
		}
		internal static void Reset() {
			_time = 0;
			deltaTime = 0;
		}
	}

	/// <summary>The display: a 1920x1080 landscape screen.</summary>
	public static class Screen {
		public static int width => 1920;
		public static int height => 1080;
	}

	/// <summary>Console logging.</summary>
	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
		public static void LogError(object message) => Console.WriteLine("[error] " + message);
		public static void LogError(object message, Object context) => LogError(context ? $"{message} ({context.name})" : message);
		public static void LogException(Exception e) => Console.WriteLine("[exception] " + e);
	}

	/// <summary>Random numbers.</summary>
	public static class Random {
		static readonly System.Random _random = new System.Random();
		/// <summary>An int in [min, max).</summary>
		public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
	}

	/// <summary>Small saved values, kept in playerprefs.json under persistentDataPath.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, int> _values;
		static string _file;
		static Dictionary<string, int> Values {
			get {
				var file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (_values == null || _file != file) {
					_file = file;
					_values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(file)) : new Dictionary<string, int>();
				}
				return _values;
			}
		}
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>Sets the value and writes the file at once.</summary>
		public static void SetInt(string key, int value) {
			Values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(_file));
			File.WriteAllText(_file, JsonConvert.SerializeObject(_values));
		}
		internal static void Unload() => _values = null;
	}

	/// <summary>Platforms a player can run on.</summary>
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

	/// <summary>The running application: a desktop player.</summary>
	public static class Application {
		public static string persistentDataPath => EngineLoop.PersistentDataPath;
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static void OpenURL(string url) => Debug.Log("[url] " + url);
	}

	/// <summary>Keys the game reads.</summary>
	public enum KeyCode { Escape = 27 }

	/// <summary>Keyboard state of the current frame (the Player's back key is Escape).</summary>
	public static class Input {
		internal static readonly HashSet<KeyCode> _pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		internal static void BeginFrame() {
			_down.Clear();
			_down.UnionWith(_pending);
			_pending.Clear();
		}
		public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
	}

	/// <summary>Marks a private field as serialised (wired in a layout, copied by Instantiate).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>Runs the script in the editor too (no effect in a player).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	/// <summary>AddComponent adds the named components first when they are missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	/// <summary>Menu placement of a script in the editor (no effect in a player).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}
}

namespace UnityEngine.Serialization {
	/// <summary>Old name of a serialised field (only the editor's data migration reads it).</summary>
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAs : System.Attribute {
		public FormerlySerializedAs(string oldName) { }
	}
}

namespace UnityEngine.Rendering {
	/// <summary>Depth/stencil comparison modes.</summary>
	public enum CompareFunction { LessEqual = 4 }
}

// The scripts import these two namespaces and use nothing from them; a namespace reaches a referencing assembly only with a type in it.
namespace UnityEngine.UI {
	/// <summary>Makes the namespace exist for the scripts' using directives.</summary>
	internal static class NamespaceMarker { }
}

namespace UnityEngine.Assertions {
	/// <summary>Makes the namespace exist for the scripts' using directives.</summary>
	internal static class NamespaceMarker { }
}
