using System;
using Rennelor.Tools.Extensions;
using UnityEngine;

/// <summary>
/// Full-screen shade put behind popups; its fades run their callback once the target alpha is
/// reached.
/// </summary>
public class AbstractBackground : MonoBehaviour {
    [SerializeField] tk2dSprite Shade;

    private float _alpha;

    private void Awake() {
        SetAlpha(0f);
    }

    public void FadeInAbstractBackground(float duration, Action onComplete = null, float targetAlpha = 1f) {
        gameObject.SetActive(true);
        Fade(targetAlpha, duration, onComplete);
    }

    public void FadeOutAbstractBackground(float duration, Action onComplete = null, float targetAlpha = 0f) {
        Fade(targetAlpha, duration, onComplete);
    }

    /// <summary>
    /// A new fade replaces one in progress, whose callback then never runs.
    /// </summary>
    private void Fade(float targetAlpha, float duration, Action onComplete) {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, _alpha, targetAlpha, duration).setOnUpdate(SetAlpha).setOnComplete(() => {
            SetAlpha(targetAlpha);
            if (onComplete != null) {
                onComplete();
            }
        });
    }

    private void SetAlpha(float alpha) {
        _alpha = alpha;
        Shade.color = Shade.color.WithA(alpha);
    }
}
