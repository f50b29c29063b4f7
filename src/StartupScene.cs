using UnityEngine;
using Rennelor;

// Handles startup of an initial scene, ensuring the app is initialised correctly
public class StartupScene : MonoBehaviour {

	void Start() {
        // The intro scene is loaded only after startup finishes and calls back.
        MainController.Instance.StartupGameSystems(OnStartupComplete);
	}

    void OnStartupComplete() {
        Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.Intro);
    }
}
