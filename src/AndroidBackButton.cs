using System;
using UnityEngine;

/// <summary>
/// Holds what the device back key does; the key does nothing while blocked or while a tutorial
/// controller holds it.
/// </summary>
public class AndroidBackButton : MonoBehaviour {
    private Action _onBack;
    private bool _tutorialControllerActive;

    public bool IsBackButtonBlocked { get; private set; }

    public void SetBackButton(Action onBack) {
        _onBack = onBack;
    }

    public Action GetCurrentAndroidBackButton() {
        return _onBack;
    }

    public void SetBackButtonBlocked(bool blocked) {
        IsBackButtonBlocked = blocked;
    }

    public void FlagTutorialControllerActive(bool active) {
        _tutorialControllerActive = active;
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && !IsBackButtonBlocked && !_tutorialControllerActive && _onBack != null) {
            _onBack();
        }
    }
}
