/*
 * Hides the user stat panel and starts menu music when the outro loads, then wires the finish
 * button to play a click and return to the intro scene.
 */
using Rennelor;
using Unicorn;
using UnityEngine;

public class OutroScene : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem FinishGameButton;

    private void Awake()
    {
        MainController.Instance.GetUserStatUI().SetActive(false);
        MusicPlayer.Instance.PlayMusic(MusicPlayer.MusicType.BrowsingMenus, 0.5f, MusicPlayer.MusicType.Undefined);
        // The handler is attached in Awake, so the button works from the scene's first frame.
        FinishGameButton.OnClick += delegate()
            {
                GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
                SceneManager.LoadScene(SceneManager.SceneName.Intro);
            };
    }
}
