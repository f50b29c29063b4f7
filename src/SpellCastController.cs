/*
 * Turns pointer input into progress along a spell curve. Init flattens the spline points to 2D,
 * works out each point's normalised distance along the curve, subscribes to gesture events and
 * starts a muted looping tracing sound. A press near the first point starts casting. Each drag
 * then searches a short window of points ahead for the nearest ones and advances progress, while
 * straying too far or releasing resets the line and shows the try-again label. Update eases the
 * drawn line toward the current progress. Reaching the second-to-last point runs the completion
 * sequence, which invokes the callback two seconds later.
 */
using UnityEngine;
using Localisation;
using Rennelor;
using Rennelor.Tools.Extensions;
using System;
using System.Collections;

// Responsible for controlling the input for the spell casting.
public class SpellCastController : MonoBehaviour {

    /// <summary>
    /// Try-again label timing: fade in, hold, fade out, about 2.5 seconds per showing in total.
    /// </summary>
    private const float _tryAgainFadeInTime = 0.5f;
    private const float _tryAgainShowDuration = 1.5f;
    private const float _tryAgainFadeOutTime = 0.5f;

    // Public Exposed Parameters
    [SerializeField] private GameObject StartPromptParticles;
    [SerializeField] private SpellLine SpellLine;
    [SerializeField] private TMPro.TextMeshPro SpellCompleteText;
    [SerializeField] private GameObject TrailParticleEffectGameObject;
    [SerializeField] private TMPro.TextMeshPro TryAgainLabel;
    /// <summary>
    /// Null on low-end devices, because Awake destroys the trail there instead, so every loop over
    /// this array sits behind an _isLowEndDevice check.
    /// </summary>
    private ParticleSystem[] _childParticles;

    // Private Attributes
    private float _spellProgressFraction;
    /// <summary>
    /// Eased copy of _spellProgressFraction that drives the drawn line; see Update.
    /// </summary>
    private float _smoothedSpellProgress;
    /// <summary>
    /// Index of the curve point last matched; each drag's search window starts here, so progress
    /// never moves backwards while tracing.
    /// </summary>
    private int _spellProgressInt;
    /// <summary>
    /// Maximum world distance from the curve while tracing. A press that starts casting may be up
    /// to 1.5 times this, 2.25 units, from the first point.
    /// </summary>
    private float _distanceThreshold = 1.5f;
    private bool _castingInProgress;
    private Vector2[] _curve;
    /// <summary>
    /// Distance along the curve up to each point divided by the total length, rising from 0 at the
    /// first point to 1 at the last.
    /// </summary>
    private float[] _cumulativeCurveFraction;
    /// <summary>
    /// Set once completion starts. After that, drags are ignored, releases no longer reset progress
    /// and Update stops driving the line.
    /// </summary>
    private bool _yerAWizardHarry;
    private Action _spellCompleted;
    private string _spellDisplayName;
    private AudioClip _spellCastSound;
    private AudioClip _transitionToMinigameSound;
    private AudioClip _spellTracingOffPathSound;
    private AudioSource _spellTracingSound;
    private bool _isLowEndDevice;
    /// <summary>
    /// Prevents a second try-again coroutine from starting while one is still running.
    /// </summary>
    private bool _showingTryAgain = false;

    void Awake() {
        // Low-end devices lose the trail effect entirely; other devices keep it hidden and stopped
        // until a press starts it.
        if(CMS.MiscSettingsUtils.IsLowEndDevice(MainController.Instance.CMSData.MiscSettings)) {
            _isLowEndDevice = true;
            Destroy(TrailParticleEffectGameObject);
        }
        else { 
            TrailParticleEffectGameObject.SetActive(false);
            _childParticles = TrailParticleEffectGameObject.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < _childParticles.Length; i++) {
                _childParticles[i].Stop();
            }
        }
    }

    void Start() {
        SpellCompleteText.gameObject.SetActive(false);
        StartPromptParticles.SetActive(true);
        // The try-again label starts fully transparent; the coroutine fades it in and out.
        TryAgainLabel.color = TryAgainLabel.color.WithA(0);
    }

    void RegisterMouseInput() {
        IT_Gesture.onMouse1DownE += OnMouseDown;
        IT_Gesture.onTouchDownPosE += OnMouseDown;
        IT_Gesture.onMouse1UpE += OnMouseUp;
        IT_Gesture.onTouchUpPosE += OnMouseUp;
        IT_Gesture.onDraggingE += OnDrag;
    }

    /// <summary>
    /// Undoes every subscription made in RegisterMouseInput, so the static gesture events stop
    /// calling this destroyed object.
    /// </summary>
    void OnDestroy() {
        IT_Gesture.onMouse1DownE -= OnMouseDown;
        IT_Gesture.onTouchDownPosE -= OnMouseDown;
        IT_Gesture.onMouse1UpE -= OnMouseUp;
        IT_Gesture.onTouchUpPosE -= OnMouseUp;
        IT_Gesture.onDraggingE -= OnDrag;
    }

    void Update() {
        if(_castingInProgress && !_yerAWizardHarry) {
            // Each frame closes 30% of the remaining gap. With the target at 0.5 and the line at
            // 0, the line shows 0.15, then 0.255, and so on.
            _smoothedSpellProgress = Mathf.Lerp(_smoothedSpellProgress, _spellProgressFraction, 0.3f);
            SpellLine.SetSpellCompleteFraction(_smoothedSpellProgress);
        }
    }

    public void Init(Vector3[] curvePositions, string spellDisplayName, Action spellCompleted) {
        _spellCompleted = spellCompleted;        
        _spellDisplayName = spellDisplayName;
        // Places the start prompt at the first curve point, shifted by Vector3.back.
        StartPromptParticles.transform.position = curvePositions[0] + Vector3.back;

        _curve = new Vector2[curvePositions.Length];
        _cumulativeCurveFraction = new float[curvePositions.Length];

        float curveLength = 0;

        // Accumulates segment lengths. Points (0,0), (3,0) and (3,4) give 0, 3 and 7, which the
        // next loop turns into 0, about 0.43 and 1.
        for (int i = 0; i < curvePositions.Length; i++) {
            Vector3 wayPointPosition = curvePositions[i];
            _curve[i] = new Vector2(wayPointPosition.x, wayPointPosition.y);
            if(i > 0)
                curveLength = curveLength + Vector2.Distance(_curve[i-1], _curve[i]);

            _cumulativeCurveFraction[i] = curveLength;
        }

        // Normalise the cumulative curve lengths.
        for (int i = 0; i < _cumulativeCurveFraction.Length; i++) {
            _cumulativeCurveFraction[i] = _cumulativeCurveFraction[i] / curveLength;
        }

        _castingInProgress = false;

        RegisterMouseInput();

        // Load Audio clips
        _spellCastSound = Resources.Load("sfx_projectunicorn_casting_spell") as AudioClip;
        _spellTracingOffPathSound = Resources.Load("sfx_projectunicorn_spell_tracing_off_path") as AudioClip;
        _transitionToMinigameSound = Resources.Load("sfx_projectunicorn_spell_transition_to_minigame") as AudioClip;

        var loopingTracingSound = Resources.Load("sfx_projectunicorn_tracing_spell_loop") as AudioClip;
        // The loop starts here and is muted at once; OnMouseDown restarts it at full volume when
        // casting begins.
        _spellTracingSound = AudioLib.Instance.PlayLoopingSFX(loopingTracingSound, 1);

        MuteTracingSound();
    }

    void SetParticleTrailPosition(Vector2 ScreenPosition) {
        if(_isLowEndDevice)
            return;

        // Converts the screen point to world space and shifts it by Vector3.forward.
        TrailParticleEffectGameObject.transform.position = GUICamera.Instance.GetCamera().ScreenToWorldPoint(ScreenPosition) + Vector3.forward;
    }

    private void OnMouseDown(Vector2 touchPosition) {
        // only capture a mouse down when we're starting a spell
        if(!_castingInProgress) {
            if(!_isLowEndDevice) {
                //Play the trailing Particles
                TrailParticleEffectGameObject.SetActive(true);
                // Particles restart on every press, even one too far from the curve to begin
                // casting.
                for(int i = 0; i < _childParticles.Length; i++) {
                    _childParticles[i].Play();
                }

                //Adjust the trailing particle position
                SetParticleTrailPosition(touchPosition);
            }

            Vector3 worldPosition = GUICamera.Instance.GetCamera().ScreenToWorldPoint(touchPosition);
            float dist = Vector2.Distance(worldPosition, _curve[0]);
            // Starting is more lenient than following: the press must land within 2.25 world units
            // of the first point.
            if(dist < _distanceThreshold * 1.5f) {
                _castingInProgress = true;
                SpellLine.SetIsRetracting(false);
                StartPromptParticles.SetActive(false);

                _spellTracingSound.Play();
                _spellTracingSound.volume = 1f;
            }
        }
    }

    private void MuteTracingSound() {

        // Stops the loop and zeroes its volume; OnMouseDown sets the volume back to 1 after
        // calling Play.
        _spellTracingSound.Stop();
        _spellTracingSound.volume = 0f;
    }

    private void OnMouseUp(Vector2 upPosition) {
        // stop the particle trails if they enabled
        if(!_isLowEndDevice) {
            for(int i = 0; i < _childParticles.Length; i++) {
                _childParticles[i].Stop();
            }
        }

        // only process mouse up if we haven't completed the spell
        if(!_yerAWizardHarry) {
            // Releasing before completion always discards progress, so the player has to start
            // again from the first point.
            _castingInProgress = false;
            SpellLine.SetIsRetracting(true);
            StartPromptParticles.SetActive(true);

            _spellProgressFraction = 0;
            _smoothedSpellProgress = 0;
            _spellProgressInt = 0;

            ShowAndHideTryAgain();
            
            MuteTracingSound();
        }
    }

    void ShowAndHideTryAgain() {
        if(!_showingTryAgain) {
            StartCoroutine(ShowAndHideTryAgainCoroutine());
        }
    }

    IEnumerator ShowAndHideTryAgainCoroutine() {
        _showingTryAgain = true;

        float timer = 0f;
        while(timer < _tryAgainFadeInTime) {
            timer += Time.deltaTime;
            TryAgainLabel.color = TryAgainLabel.color.WithA(timer / _tryAgainFadeInTime);
            yield return null;
        }

        yield return new WaitForSeconds(_tryAgainShowDuration);

        timer = _tryAgainFadeOutTime;
        // Counts down from the fade-out time, so alpha falls from 1 toward 0.
        while(timer > 0f) {
            timer -= Time.deltaTime;
            TryAgainLabel.color = TryAgainLabel.color.WithA(timer / _tryAgainFadeOutTime);
            yield return null;
        }

        _showingTryAgain = false;
    }

    private void OnDrag(DragInfo dragInfo) {
        // don't process dragging if spell complete
        if(_yerAWizardHarry)
            return;

        //Adjust the trailing particle position
        SetParticleTrailPosition(dragInfo.pos);

        float distance;
        // 10000 means no point has been found yet; the first point checked always replaces it.
        float minDistance = 10000;
        int closestSplineIndex = 0;
        float secondMinDistance = 10000;
        int secondClosestSplineIndex = 0;

        // are we starting to cast the spell?
        if(_castingInProgress) {
            // check all points that are right ahead of the current progress
            int endIndex = Mathf.Min(_spellProgressInt + 10, _curve.Length);
            for(int i = _spellProgressInt; i < endIndex; ++i) {
                Vector3 worldPosition = GUICamera.Instance.GetCamera().ScreenToWorldPoint(dragInfo.pos);
                distance = Vector2.Distance(worldPosition, _curve[i]);
                // Tracks the nearest and second-nearest points; when a new nearest point appears,
                // the old nearest becomes the second.
                if(distance < minDistance) {
                    secondMinDistance = minDistance;
                    secondClosestSplineIndex = closestSplineIndex;
                    minDistance = distance;
                    closestSplineIndex = i;
                } else if(distance < secondMinDistance) {
                    secondMinDistance = distance;
                    secondClosestSplineIndex = i;
                }
            }

			if (minDistance < _distanceThreshold) {
				// Progress is recomputed only when the nearest point changes.
				if (_spellProgressInt != closestSplineIndex) {
					_spellProgressInt = closestSplineIndex;

					float firstPointFraction = _cumulativeCurveFraction[closestSplineIndex];
					float secondPointFraction = _cumulativeCurveFraction[secondClosestSplineIndex];
					// Blends from the nearest point toward the second by its share of the two
					// distances. Distances 0.2 and 0.6 give 0.25, so fractions 0.40 and 0.42 give
					// 0.405.
					float interpolationFraction = minDistance / (minDistance + secondMinDistance);

					_spellProgressFraction = Mathf.Lerp(firstPointFraction, secondPointFraction, interpolationFraction);

					// check for spell completion
					if (_spellProgressInt >= _curve.Length-2) { // finish 1 less than the end
						// With 100 points, this triggers on reaching index 98. StartCoroutine runs
						// SpellCompleted up to its first yield straight away, so _yerAWizardHarry
						// is already set before the next drag arrives.
						StartCoroutine(SpellCompleted());
					}
				}
			} else {
				// we're too far away from the spline - cancel the casting process
				_castingInProgress = false;
                SpellLine.SetIsRetracting(true);
				StartPromptParticles.SetActive(true);
                ShowAndHideTryAgain();
                // Plays the off-path sound once, on top of the same retract, prompt and try-again
                // steps that a release uses.
                AudioLib.Instance.PlayOneShotSFX(_spellTracingOffPathSound);

                MuteTracingSound();
			}
        }
    }

    IEnumerator SpellCompleted() {
        if(!_isLowEndDevice) {
            for(int i = 0; i < _childParticles.Length; i++) {
                _childParticles[i].Stop();
            }
        }

        _yerAWizardHarry = true;
        // Sets the line fully drawn and stops its retract and tint updates.
        SpellLine.PlayCompleteSequence();

        MuteTracingSound();

        AudioLib.Instance.PlayOneShotSFX(_spellCastSound);

        // anim code for spell complete
        Localiser.ReassignMeshMaterial(SpellCompleteText);
        SpellCompleteText.text = _spellDisplayName;
        SpellCompleteText.gameObject.SetActive(true);
        // The title pops to 1.3x with overshoot over 0.6 seconds, then grows to 2.4x while its
        // alpha fades to 0.1 over 0.4 seconds.
        LeanTween.scale(SpellCompleteText.gameObject, 1.3f * Vector3.one, 0.6f)
        .setEase(LeanTweenType.easeOutBack)
        .setOnComplete(() => {
            LeanTween.scale(SpellCompleteText.gameObject, 2.4f * Vector3.one, 0.6f);

            LeanTween.value(SpellCompleteText.gameObject, SpellCompleteText.color.a, 0.1f, 0.4f)
            .setOnUpdate((float value) => {
                SpellCompleteText.color = SpellCompleteText.color.WithA(value);
            });
        });

        AudioLib.Instance.PlayOneShotSFX(_transitionToMinigameSound);

        // The callback fires 2 seconds after completion, whether or not the tweens have finished.
        yield return new WaitForSeconds(2f);
        _spellCompleted.Invoke();
    }
}
