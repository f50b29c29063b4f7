using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
	/// <summary>
	/// Starts each test on a fresh engine (no objects, no static engine state, an empty save folder) and runs frames.
	/// </summary>
	internal static class TestSupport
	{
		public const float kFrame = 1f / 30;

		public static void NewGame()
		{
			EngineLoop.Reset();
			EngineLoop.ResourcesPath = Path.Combine(Path.GetDirectoryName(Assembly.Load("Game").Location), "Resources");
			var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			EngineLoop.PersistentDataPath = dir;
		}

		/// <summary>A new game with its systems started, from the saved user given (JSON) or a new one; setUp (stand-ins' answers) runs just before.</summary>
		public static MainController StartSystems(string savedUser = null, Action setUp = null)
		{
			NewGame();
			if (savedUser != null) {
				File.WriteAllText(Path.Combine(Application.persistentDataPath, "user.json"), savedUser);
			}
			setUp?.Invoke();
			MainController.Instance.StartupGameSystems(null);
			return MainController.Instance;
		}

		/// <summary>Steps frames of 1/30 s covering the given time.</summary>
		public static void Run(float seconds)
		{
			for (int i = Math.Max(1, (int)Math.Round(seconds / kFrame)); i > 0; i--) {
				EngineLoop.Step(kFrame);
			}
		}

		/// <summary>Runs the action and returns what the engine logged meanwhile (Debug writes to the console).</summary>
		public static string Logged(Action action)
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try {
				action();
			} finally {
				Console.SetOut(console);
			}
			return log.ToString();
		}

		/// <summary>The name of the scene the engine has loaded last.</summary>
		public static string ActiveScene => SceneManager.GetActiveScene().name;

		/// <summary>Places a copy of the layout at the path in the scene, as the game's code does, and returns its T.</summary>
		public static T Spawn<T>(string layout) where T : Component =>
			(UnityEngine.Object.Instantiate(Resources.Load(layout)) as GameObject).GetComponent<T>();

		/// <summary>Whether one of the owner's audio sources is playing the clip.</summary>
		public static bool Playing(Component owner, string clip) =>
			owner.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);

		/// <summary>Loads a scene and steps the frame in which it is built.</summary>
		public static void LoadScene(string name)
		{
			SceneManager.LoadScene(name);
			EngineLoop.Step(kFrame);
		}
	}
}
