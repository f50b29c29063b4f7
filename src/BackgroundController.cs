/*
 * Instantiates background prefabs loaded from Resources and moves each one to the requested z,
 * keeping the x and y stored in the prefab. The abstract background is returned through its
 * AbstractBackground component, and the case hub background is returned as its GameObject.
 */
using Rennelor.Tools.Extensions;
using UnityEngine;

/// <summary>
/// Creates the backgrounds that scenes and popups put behind themselves, at a given depth.
/// </summary>
public class BackgroundController : MonoBehaviour {
    private const string kAbstractBackgroundPath = "UI/AbstractBackground/UI_1920x1080";
    private const string kCaseHubBackgroundPath = "UI/Backgrounds/CaseHubBackground";

    public AbstractBackground CreateInstanceOfAbstractBackground(float z) {
        return CreateAtDepth(kAbstractBackgroundPath, z).GetComponent<AbstractBackground>();
    }

    public GameObject CreateCaseHubBackgroundAtDepth(float z) {
        return CreateAtDepth(kCaseHubBackgroundPath, z);
    }

    private GameObject CreateAtDepth(string path, float z) {
        var background = Instantiate(Resources.Load(path)) as GameObject;
        // Only the depth changes, because WithZ returns a copy of the position with z replaced.
        background.transform.position = background.transform.position.WithZ(z);
        return background;
    }
}
