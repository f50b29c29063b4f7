/*
 * Shows a minigame results panel in steps. A background fades in, the panel pops in, the score
 * counts up with a looping sound, and then an energy reward trail flies to the user stats bar.
 * Init must run first, because it creates the background and wires the continue button that later
 * fades the background out. ShowScoreAnimation chains the steps through tween callbacks.
 */
using UnityEngine;
using System;
using Rennelor;
using TMPro;
using Rennelor.Tools.Extensions;

public class MinigameResultsUI : MonoBehaviour {

    [SerializeField] TextMeshPro rankLabel;
    [SerializeField] TextMeshPro scoreValue;

    [SerializeField] Transform EnergyRewardStartTransform = null;

    [SerializeField] tk2dUIItem continueButton = null;

    [SerializeField] Transform RewardTransform = null;

    /// <summary>
    /// The score count lasts 0.8 seconds and starts 0.8 seconds after the panel appears.
    /// </summary>
    const float _ValueTweenDuration = 0.8f,
          _ValueTweenStartDelay = 0.8f;
    AbstractBackground _abstractBackground = null;

    AudioClip _resultAppearSound,
        _totallingClip;

    AudioSource _scoreTotallingSoundLoop;

    public void Init(Action continueCallback)
    {
        // The background is created 2.5 units further along z than this panel and stays hidden
        // until ShowScoreAnimation fades it in.
        _abstractBackground = MainController.Instance.BackgroundController.
            CreateInstanceOfAbstractBackground(transform.position.z + 2.5f);
        _abstractBackground.gameObject.SetActive(false);

        // The energy display is refreshed before the caller's callback runs, and the background
        // fade-out starts after it.
        continueButton.OnClick += () =>
        {
            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
            MainController.Instance.GetUserStatUI().ForceUpdateEnergy();
            continueCallback();
            _abstractBackground.FadeOutAbstractBackground(2.5f, null);
        };

        gameObject.SetActive(false);
    }

    public void ShowScoreAnimation (int totalScore, string rank)
    {
        // trigger sfx once - totaling
        // end on the total score - denoting the rank threshold
        scoreValue.text = "0";

        rankLabel.ReassignMeshMaterial();
        rankLabel.text = rank;

        // Single-digit scores shift the reward 0.4 units to the right.
        if(totalScore < 10)
        {
            RewardTransform.position += Vector3.right * 0.4f;
        }

        _resultAppearSound = (AudioClip)Resources.Load ("sfx_projectunicorn_results_screen_appearance");
        if (_resultAppearSound != null)
        {
            AudioLib.Instance.PlayOneShotSFX (_resultAppearSound);
        }
        _totallingClip = Resources.Load ("sfx_projectunicorn_score_totalling_loop") as AudioClip;

        _abstractBackground.FadeInAbstractBackground(0.5f, () =>{
           gameObject.SetActive(true);
           transform.localScale = Vector3.one * 0.8f;
           LeanTween.scale(gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);

           // The count starts only after the background fade, with its own delay. The value is
           // truncated for display, so 99.7 shows 99 until the tween reaches the total.
           var scoreValueTween = LeanTween.value(gameObject, 0f, totalScore, _ValueTweenDuration);
            scoreValueTween.setDelay(_ValueTweenStartDelay);
            scoreValueTween.setOnUpdate((float value) =>
            {
               // Called on every update, but it starts the loop only while no loop source exists.
               StartLoopingScoreSoundIfNecessary();
                scoreValue.text = ((int)value).ToString("N0", Localisation.Locale.Culture);
            });
            // The energy trail begins when the count finishes.
            scoreValueTween.onComplete = PlayEnergyEarnTrail;
       }, 1f);
    }

    void PlayEnergyEarnTrail()
    {
       var userStat = MainController.Instance.GetUserStatUI();
       var previousUserStatZDepth = userStat.transform.position.z;
        // The stats bar is moved to 3 units below the background's z so it shows over it during
        // the trail. The trail's callback restores its previous depth and hides it.
        userStat.transform.position = userStat.transform.position.WithZ(_abstractBackground.transform.position.z - 3f);
        userStat.SetActive(true);

       var fxController = MainController.Instance.GlobalFXController;
        fxController.PlayTrailEffect(GlobalFXController.FXTrails.Energy,
                EnergyRewardStartTransform.position,
                userStat.EnergyEffectPoint, 1f,
                () =>
        {
        userStat.transform.position = userStat.transform.position.WithZ(previousUserStatZDepth);
        userStat.SetActive(false);
       }, blockTutorialPause: false);

       // The glow and the energy refresh are delayed by 1 second, matching the 1 second trail
       // duration.
       userStat.Invoke("PlayEnergyBarGlow", 1f);
       userStat.Invoke("ForceUpdateEnergy", 1f);

       StopLoopingScoreSound();
    }

    void StartLoopingScoreSoundIfNecessary()
    {
        if (_scoreTotallingSoundLoop == null && _totallingClip != null)
        {
            _scoreTotallingSoundLoop = AudioLib.Instance.PlayLoopingSFX(_totallingClip);
        }
    }

    void StopLoopingScoreSound()
    {
        if (_scoreTotallingSoundLoop != null)
        {
            // The loop is stopped and its volume zeroed, but the reference is kept, so
            // StartLoopingScoreSoundIfNecessary will not start it again.
            _scoreTotallingSoundLoop.Stop();
            _scoreTotallingSoundLoop.volume = 0f;
        }
    }
}
