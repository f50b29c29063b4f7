/*
 * Waits 1.6 seconds after the scene starts, then loads the Logo scene.
 */
using System.Collections;
using System.Collections.Generic;
using Unicorn.Gateway.Model;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unicorn;

public class BootstrapScene : MonoBehaviour {
    private void Start() {
        StartCoroutine(StartUpSystemsWithDelay(1.6f));
    }

    private IEnumerator StartUpSystemsWithDelay(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        // The full qualification selects the Unicorn scene manager rather than Unity's
        // SceneManager, which is also imported above.
        Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.Logo);
    }
}
