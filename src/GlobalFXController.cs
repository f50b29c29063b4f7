/*
 * Plays particle trails that fly along a curved path between two world points for energy,
 * currency, star and XP rewards. Awake loads one prefab per trail type from Resources, parents it
 * under this object and stops all of its particle systems, so nothing plays until a trail is
 * requested. PlayTrailEffect picks the stored instance for the type. MoveTrailEffect then tweens
 * it along a Bézier path and can count two TextMeshPro numbers at the same time. Afterwards a
 * coroutine clears the particles, runs the callback and turns tk2d UI input back on, which
 * MoveTrailEffect turned off for the whole trail.
 */
using UnityEngine;
using System;
using System.Collections;
using Localisation;
using Rennelor;
using TMPro;

public class GlobalFXController : MonoBehaviour
{
    /// <summary>
    /// Z used for both trail endpoints, so trails render at one fixed depth whatever positions are
    /// passed in. It changes only through SetFXZDepth and is read at each MoveTrailEffect call.
    /// </summary>
    private float _effectZDepth = -14.5f;
    /// <summary>
    /// One shared instance per trail type, reused for every play, so a second trail of a type
    /// started before the first ends moves the same object.
    /// </summary>
    private Transform _energyTrailFX,
        _hardCurrencyTrailFX,
        _softCurrencyTrailFX,
        _starTrailFX,
        _xPTrailFX;
    /// <summary>
    /// Cached particle systems of each instance, inactive children included, so play, stop and
    /// clear reach every layer of the effect.
    /// </summary>
    private ParticleSystem[] _energyTrailParticles,
        _hardCurrencyTrailParticles,
        _softCurrencyTrailParticles,
        _starTrailParticles,
        _xPTrailParticles;

    public enum FXTrails
    {
        Energy = 0,
        HardCurrency,
        SoftCurrency,
        XP,
        Star
    }

    public float EffectZDepth
    {
        get { return _effectZDepth; }
    }

    void Awake()
    {
        _energyTrailFX = InstantiateParticleEffect("ParticleFX/EnergyTrail");
        _hardCurrencyTrailFX = InstantiateParticleEffect("ParticleFX/HardCurrencyTrail");
        _softCurrencyTrailFX = InstantiateParticleEffect("ParticleFX/SoftCurrencyTrail");
        _starTrailFX = InstantiateParticleEffect("ParticleFX/SealsTrail");
        _xPTrailFX = InstantiateParticleEffect("ParticleFX/LevelTrail");

        _energyTrailParticles = GetAllParticleSystemsAndStopPlayback(_energyTrailFX);
        _hardCurrencyTrailParticles = GetAllParticleSystemsAndStopPlayback(_hardCurrencyTrailFX);
        _softCurrencyTrailParticles = GetAllParticleSystemsAndStopPlayback(_softCurrencyTrailFX);
        _starTrailParticles = GetAllParticleSystemsAndStopPlayback(_starTrailFX);
        _xPTrailParticles = GetAllParticleSystemsAndStopPlayback(_xPTrailFX);
    }

    /// <summary>
    /// Loads the prefab at the Resources path and parents the clone under this controller so it
    /// lives and dies with it. The cast assumes the asset is a GameObject.
    /// </summary>
    Transform InstantiateParticleEffect(string resourcePath)
    {
        GameObject particleGO =
            Instantiate(Resources.Load(resourcePath)) as GameObject;
        particleGO.transform.parent = transform;
        return particleGO.transform;
    }
    ParticleSystem[] GetAllParticleSystemsAndStopPlayback(Transform effectRoot)
    {
        ParticleSystem[] particleSystems =
            effectRoot.GetComponentsInChildren<ParticleSystem>(true);
        for(int particleIndex = 0; particleIndex < particleSystems.Length;
                particleIndex ++)
        {
            // Stopped at once because the prefab's systems may play on awake; they start only in
            // MoveTrailEffect.
            particleSystems[particleIndex].Stop();
        }

        return particleSystems;
    }

    public void PlayTrailEffect(FXTrails trailType, Vector3 fromPosition,
            Vector3 toPosition, float trailDuration = 1f, Action onTrailFinished = null,
            int amountAdjusted = 0, TextMeshPro fromText = null,
            TextMeshPro toText = null, bool blockTutorialPause = false)
    {
        Transform trailTransform = null;
        ParticleSystem[] trailParticles = null;
        switch(trailType)
        {
            case FXTrails.Energy:
                trailTransform = _energyTrailFX;
                trailParticles = _energyTrailParticles;
                break;
            case FXTrails.HardCurrency:
                trailTransform = _hardCurrencyTrailFX;
                trailParticles = _hardCurrencyTrailParticles;
                break;
            case FXTrails.SoftCurrency:
                trailTransform = _softCurrencyTrailFX;
                trailParticles = _softCurrencyTrailParticles;
                break;
            case FXTrails.XP:
                trailTransform = _xPTrailFX;
                trailParticles = _xPTrailParticles;
                break;
            case FXTrails.Star:
                trailTransform = _starTrailFX;
                trailParticles = _starTrailParticles;
                break;
            // An unknown type moves nothing but still runs the callback at once, so code waiting
            // on it continues.
            default:
                Debug.LogError("Unrecognised trail type: " + trailType);
                if (onTrailFinished != null)
                {
                    onTrailFinished();
                }
                break;
        }

        if (trailTransform != null && trailParticles != null)
        {
            MoveTrailEffect(trailTransform, trailParticles, fromPosition, toPosition, trailDuration, onTrailFinished, amountAdjusted, fromText, toText);

            // The back button is only blocked here; WaitForFXToFinishToExecuteAction releases it
            // at the end.
            if (blockTutorialPause)
            {
                MainController.Instance.AndroidBackButton.SetBackButtonBlocked(true);
            }
        }
    }

    void MoveTrailEffect(Transform effectToMove, ParticleSystem[] trailParticles,
            Vector3 fromPosition, Vector3 toPosition, float trailDuration,
            Action onTrailFinished, int amountAdjusted = 0,
            TextMeshPro fromText = null, TextMeshPro toText = null)
    {
            // Disables tk2d UI input for the trail. It is re-enabled only in
            // WaitForFXToFinishToExecuteAction, 0.8 seconds after the tween ends.
            tk2dUIManager.Instance.enabled = false;

        effectToMove.position = fromPosition;
        for (int particleIndex = 0; particleIndex < trailParticles.Length;
                particleIndex ++)
        {
            trailParticles[particleIndex].Play();
        }

        int fromStartValue = 0;
        if (fromText != null)
        {
            // Start values are parsed once, so the texts must hold plain integers for int.Parse.
            // Counting is derived from these values, not from the live text.
            fromStartValue = int.Parse(fromText.text);
        }

        int toStartValue = 0;
        if (toText != null)
        {
            toStartValue = int.Parse(toText.text);
        }

        // Tween from & to currency objects...
        // Calculate bezier vector using the angle from fromPos to toPos
        // Create midpoint for middle of path
        // Create to and from points for control positions
        // Tween toPosition and fromPosition values using control points.
        fromPosition.z = _effectZDepth;
        toPosition.z = _effectZDepth;

        // If both points coincide, the direction is zero and the distance is 0, so every path
        // point collapses onto the start.
        Vector3 toDirectionNormalized = (toPosition - fromPosition).normalized;

        float distance = Vector3.Distance(fromPosition, toPosition);

        // The cross product with Vector3.back gives the in-plane perpendicular, scaled to a
        // quarter of the distance. From (0,0) to (4,0) it is (0,1,0) and bends the trail upward; a
        // leftward trail bends downward.
        Vector3 perpendicularOffset = Vector3.Cross(toDirectionNormalized,
                Vector3.back) * (distance * 0.25f);

        // Both control points sit a quarter of the way in from their ends and share the offset,
        // e.g. (1,1) and (3,1) for the path above, which gives a symmetric arc.
        Vector3 fromControlPosition = fromPosition +
            (toDirectionNormalized * (distance * 0.25f)) +
            perpendicularOffset;

        Vector3 toControlPosition = toPosition -
            (toDirectionNormalized * (distance * 0.25f)) +
            perpendicularOffset;

        LTBezierPath trailBezierPath = new LTBezierPath(new Vector3[] {
            fromPosition, toControlPosition,
            fromControlPosition, toPosition
        });

        // Tweens a 0..1 parameter instead of the position, so one value moves the effect along the
        // path and advances both counters together.
        LTDescr trailDescription = LeanTween.value(gameObject, 0f, 1f,
                trailDuration);
        trailDescription.setOnUpdate((float value) =>
        {
            effectToMove.position = trailBezierPath.point(value);
            if (fromText != null)
            {
                // The source text counts down with CeilToInt and the target counts up with
                // FloorToInt. From 100 and 10 with amountAdjusted 30, at value 0.5 they read 85
                // and 25.
                fromText.text = Mathf.CeilToInt(fromStartValue -
                        (value * amountAdjusted)).ToString();
            }
            if (toText != null)
            {
                toText.text = Mathf.FloorToInt(toStartValue +
                        (value * amountAdjusted)).ToString();
            }
        });

        trailDescription.setOnComplete(() =>
        {
            // Snaps to the exact end point and writes the exact final values, e.g. 70 and 40,
            // since the last eased update may fall short.
            effectToMove.position = toPosition;
            for (int particleIndex = 0; particleIndex < trailParticles.Length;
                    particleIndex ++)
            {
                trailParticles[particleIndex].Stop();
            }

            if (fromText != null)
            {
                fromText.text = (fromStartValue - amountAdjusted).ToString();
            }
            if (toText != null)
            {
                toText.text = (toStartValue + amountAdjusted).ToString();
            }

            // Particles are stopped here but not cleared, so emitted particles linger until Clear
            // runs after the wait.
            StartCoroutine(WaitForFXToFinishToExecuteAction(trailParticles,
                    onTrailFinished));
        });

        trailDescription.setEase(LeanTweenType.easeInOutCubic);
    }

    IEnumerator WaitForFXToFinishToExecuteAction(
            ParticleSystem[] trailParticles, Action onTrailFinished)
    {
        // The 0.8 second tail is fixed and does not depend on trailDuration. It runs before
        // clearing and calling back.
        yield return new WaitForSeconds(0.8f);
        for (int particleIndex = 0; particleIndex < trailParticles.Length;
                particleIndex ++)
        {
            trailParticles[particleIndex].Clear();
        }

        tk2dUIManager.Instance.enabled = true;

        if (onTrailFinished != null)
        {
            onTrailFinished();
        }

        // Releases the back button whenever it is blocked, even if this trail did not request the
        // block.
        if (MainController.Instance.AndroidBackButton.IsBackButtonBlocked)
        {
            MainController.Instance.AndroidBackButton.SetBackButtonBlocked(false);
        }
    }

    /// <summary>
    /// Affects only trails started afterwards, because a running tween keeps the depth already
    /// built into its path.
    /// </summary>
    public void SetFXZDepth(float newZDepth)
    {
        _effectZDepth = newZDepth;
    }
}
