/*
 * Adds a glow sprite to a button that fades in while the button is pressed and fades out on
 * release. Awake reuses a child already named InkButtonFX or spawns one from Resources. It sizes
 * the glow to the button's mesh bounds unless a manual scale is set, then hooks the tk2d tween
 * item's down and release events to alpha tweens.
 */
using UnityEngine;

public class InkButtonGlowFX : MonoBehaviour {

    [SerializeField]
    bool OverrideScale = false;
    [SerializeField]
    Vector2 ManualScale = new Vector2();

    /// <summary>
    /// Spawn offset along Vector3.back, placing the glow 0.1 units toward negative z from the
    /// button.
    /// </summary>
    private const float _buttonFXSpawnDistance = 0.1f;
    private const string kFXName = "InkButtonFX";

    private GameObject _buttonFXGO;
    private SpriteRenderer _buttonFXSprite;
    private MeshRenderer _attachedButtonRenderer;
    void Awake()
    {
        // Reusing an existing child avoids adding a second glow when the object already carries
        // one.
        bool isFound = CheckForExistingButtonFX();
        if (!isFound)
        {
            _buttonFXGO = Instantiate(Resources.Load("ParticleFX/ButtonFX"),
                    transform.position + (Vector3.back * _buttonFXSpawnDistance),
                    Quaternion.identity) as GameObject;
            _buttonFXGO.transform.parent = transform;
            _buttonFXGO.name = kFXName;
        }

        _attachedButtonRenderer = GetComponent<MeshRenderer>();
        _buttonFXSprite = GetComponentInChildren<SpriteRenderer>();

        if (_attachedButtonRenderer != null)
        {

            if (OverrideScale)
            {
                _buttonFXGO.transform.localScale = new Vector3(ManualScale.x, ManualScale.y, 1);
            }
            else
            {
                // Scale is the ratio of button bounds to glow sprite bounds: a 2×1 button with a
                // 0.5×0.5 sprite gives (4, 2, 1).
                _buttonFXGO.transform.localScale = new Vector3(
                        _attachedButtonRenderer.bounds.size.x / _buttonFXSprite.bounds.size.x,
                        _attachedButtonRenderer.bounds.size.y / _buttonFXSprite.bounds.size.y,
                        1f);
            }
        }

        tk2dUITweenItem uiTweenItem = GetComponent<tk2dUITweenItem>();
        if (uiTweenItem != null)
        {
            uiTweenItem.uiItem.OnDown += () => PlayOnClickAnimation();
            uiTweenItem.uiItem.OnRelease += () => PlayOnReleaseAnimation();
        }
    }
    bool CheckForExistingButtonFX()
    {
        for (int childIndex = 0; childIndex < transform.childCount;
                childIndex ++)
        {
            Transform childTransform = transform.GetChild(childIndex);
            if (childTransform != null && childTransform.name == kFXName)
            {
                _buttonFXGO = childTransform.gameObject;
                return true;
            }
        }

        return false;
    }

    public void PlayOnClickAnimation()
    {
        // Cancels any running tween on this object first, so the press and release fades never
        // compete over the alpha.
        LeanTween.cancel(gameObject);
        TweenBetween(0f, 0.4f);
    }
    public void PlayOnReleaseAnimation()
    {
        LeanTween.cancel(gameObject);
        TweenBetween(0.4f, 0f);
    }

    void TweenBetween(float fromAlpha, float toAlpha)
    {
        LeanTween.value(gameObject, fromAlpha, toAlpha, 0.2f).setOnUpdate((
                    float value) =>
            {
                // Only alpha changes; the colour is forced to white, overriding any tint on the
                // sprite.
                _buttonFXSprite.color = new Color(1f, 1f, 1f, value);
            });
    }
}
