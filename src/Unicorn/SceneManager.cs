using System;
using Rennelor;

namespace Unicorn {
    /// <summary>
    /// Loads the game's scenes by name and remembers the scene the game came from.
    /// </summary>
    public static class SceneManager {
        public enum SceneName { Logo, Intro, ProfileDisplay, CaseSelect, CaseHub }

        public static void LoadScene(SceneName scene) {
            SceneHistory history = SceneHistory.Instance;
            history.Previous = DetermineCurrentScene();
            history.LastLoaded = scene;
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene.ToString());
        }

        public static SceneName GetPreviousScene() {
            return SceneHistory.Instance.Previous;
        }

        /// <summary>
        /// A scene outside the list (start-up, outro, mini-games) counts as the last one loaded here.
        /// </summary>
        public static SceneName DetermineCurrentScene() {
            SceneName scene;
            string name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            return Enum.TryParse(name, out scene) ? scene : SceneHistory.Instance.LastLoaded;
        }

        /// <summary>
        /// The history lives on an object kept across scene loads, so it ends with the game's other objects.
        /// </summary>
        private class SceneHistory : MonoBehaviourSingleton<SceneHistory> {
            public SceneName Previous;
            public SceneName LastLoaded;
        }
    }
}
