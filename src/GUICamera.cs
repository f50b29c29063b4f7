using Rennelor;
using UnityEngine;

/// <summary>
/// The camera the UI is seen through, kept across scenes, in front of every UI depth.
/// </summary>
public class GUICamera : MonoBehaviourSingleton<GUICamera> {
    private const float kDepth = -50f;

    private Camera _camera;

    public Camera GetCamera() {
        if (_camera == null) {
            _camera = gameObject.AddComponent<Camera>();
            transform.position = new Vector3(0f, 0f, kDepth);
        }
        return _camera;
    }
}
