using UnityEngine;

namespace Unicorn {
    /// <summary>
    /// Base of the scene controllers: starts the game systems when this scene is the first one run,
    /// then initialises the scene.
    /// </summary>
    public class SceneController : MonoBehaviour {
        protected virtual void Awake() {
            MainController.Instance.StartupGameSystems(Init);
        }

        /// <summary>
        /// The previous scene's back action points at destroyed objects, so each scene starts without
        /// one and sets its own.
        /// </summary>
        protected virtual void Init() {
            MainController.Instance.AndroidBackButton.SetBackButton(null);
        }
    }
}
