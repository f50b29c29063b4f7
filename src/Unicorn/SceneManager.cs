using System;

namespace Unicorn {
	/// <summary>
	/// Loads the game's scenes by name and remembers the scene the game came from.
	/// </summary>
	public static class SceneManager {
		public enum SceneName { Logo, Intro, ProfileDisplay, CaseSelect, CaseHub }

		private static SceneName _previousScene;
		private static SceneName _lastLoadedScene;

		public static void LoadScene(SceneName scene) {
			_previousScene = DetermineCurrentScene();
			_lastLoadedScene = scene;
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene.ToString());
		}

		public static SceneName GetPreviousScene() {
			return _previousScene;
		}

		/// <summary>
		/// A scene outside the list (start-up, outro, mini-games) counts as the last one loaded here.
		/// </summary>
		public static SceneName DetermineCurrentScene() {
			SceneName scene;
			string name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			return Enum.TryParse(name, out scene) ? scene : _lastLoadedScene;
		}
	}
}
