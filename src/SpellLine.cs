using UnityEngine;

public class SpellLine : MonoBehaviour {
    
    // Private Variables
    private Renderer _spellLineRenderer;
    private float _spellRetractSpeed = 2.0f;
    private bool _isRetracting;
    private Color _castingColor = Color.white;
    private Color _retractingColor = new Color(1.0f, 0.0f, 0.0f, 0.6f);
    private Color _completeColor = new Color(0.5f, 1f, 1f, 0.5f);
    private float _colorChangeSpeed = 4.0f;
    private float _colorBlendFraction;
    private bool _isComplete;

    void Awake() {
        _spellLineRenderer = GetComponent<Renderer>();
    }

    /// <summary>
    /// Values at or above 1 hide the whole traced section; retraction in Update lowers this value
    /// again over time.
    /// </summary>
    public void SetSpellCompleteFraction(float spellCompleteFraction) {
        // This affects the shader's "Cutoff Amount" property
        // i.e. the section of line to stop rendering.
        _spellLineRenderer.material.SetFloat("_Cutoff", spellCompleteFraction);
    }

    public void SetIsRetracting(bool isRetracting) {
        if(_isRetracting != isRetracting) {
            _isRetracting = isRetracting;
        }
    }

    public void PlayCompleteSequence() {
        SetSpellCompleteFraction(1.0f);
        _isComplete = true;

        // Ping-pong with one loop flashes to the completion colour and back once over 0.2 seconds
        // each way.
        LeanTween.value(gameObject, _castingColor, _completeColor, 0.2f)
        .setLoopPingPong(1)
        .setOnUpdate((Color color) => {
            _spellLineRenderer.material.SetColor("_TintColor", color);
        });
    }

    void Update () {
        // Once complete, Update no longer retracts or recolours, so the completion tint is left as
        // it is.
        if(_isComplete)
            return;

        // animation for spell line reversion if has stopped casting
        if(_isRetracting) {
            // Retracts at 2 units per second, so a full line clears in about half a second; the
            // value is not clamped and can go below zero.
            _spellLineRenderer.material.SetFloat("_Cutoff", _spellLineRenderer.material.GetFloat("_Cutoff") - _spellRetractSpeed * Time.deltaTime);
            _colorBlendFraction += _colorChangeSpeed * Time.deltaTime;
        } else {
            _colorBlendFraction = 0;
        }

        _colorBlendFraction = Mathf.Clamp01(_colorBlendFraction);

        _spellLineRenderer.material.SetColor("_TintColor", Color.Lerp(_castingColor, _retractingColor, _colorBlendFraction));
    }

    // don't use in update!
    // should only be used to check if spell has completed
    public float GetSpellFraction() {
        return _spellLineRenderer.material.GetFloat("_Cutoff");
    }
}
