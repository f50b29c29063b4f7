using System.Collections.Generic;
using Rennelor.Tools.Extensions;
using TMPro;
using UnityEngine;

/// <summary>
/// Gives the alpha set by SetAlpha to every sprite and text of the objects added to it, each scaled
/// by its own alpha as it was when added.
/// </summary>
public class AlphaFader : MonoBehaviour {
    private float _alpha = 1f;

    private readonly List<tk2dBaseSprite> _sprites = new List<tk2dBaseSprite>();
    private readonly List<TextMeshPro> _texts = new List<TextMeshPro>();
    private readonly List<float> _spriteAlphas = new List<float>();
    private readonly List<float> _textAlphas = new List<float>();

    public void Add(GameObject target) {
        foreach (tk2dBaseSprite sprite in target.GetComponentsInChildren<tk2dBaseSprite>(true)) {
            _sprites.Add(sprite);
            _spriteAlphas.Add(sprite.color.a);
        }
        foreach (TextMeshPro text in target.GetComponentsInChildren<TextMeshPro>(true)) {
            _texts.Add(text);
            _textAlphas.Add(text.color.a);
        }
        ApplyAlpha();
    }

    public void SetAlpha(float alpha) {
        _alpha = alpha;
        ApplyAlpha();
    }

    private void ApplyAlpha() {
        for (int i = 0; i < _sprites.Count; i++) {
            if (_sprites[i] != null) {
                _sprites[i].color = _sprites[i].color.WithA(_spriteAlphas[i] * _alpha);
            }
        }
        for (int i = 0; i < _texts.Count; i++) {
            if (_texts[i] != null) {
                _texts[i].color = _texts[i].color.WithA(_textAlphas[i] * _alpha);
            }
        }
    }
}
