/*
 * Shows the level-up popup. On enable it fills in the user's current level and the energy reward
 * per level-up from CMS data. Init sets the background alpha, hooks the continue button, fades in
 * and plays the level-up sound. Pressing continue fades the popup out. When the fade completes,
 * the caller's callback runs, the popup is destroyed, and the CMS rate-app settings decide whether
 * to offer the rating prompt.
 */
using Localisation;
using System;
using TMPro;
using UnityEngine;

public class LevelUpPopupUi : Unicorn.UI.FadingPopup
{
    private const float _kBGAlphaTarget = 0.65f;
    
    [SerializeField] private TextMeshPro LevelUpNumber;
    [SerializeField] private TextMeshPro TotalEnergyRewarded;
    [SerializeField] private tk2dUIItem ContinueButton;
    private Action _onContinuePressed;

    private void OnEnable()
    {
        LevelUpNumber.text = MainController.Instance.User.GetLevel().ToString();
        TotalEnergyRewarded.text = MainController.Instance.CMSData.EnergySettings.EnergyRewardedPerLevelUp.ToString("N0", Locale.Culture);
    }

    public void Init(Action onContinuePressed)
    {
        _abstractBGTargetAlpha = _kBGAlphaTarget;
        SetDefaultAlphaRanges();

        _onContinuePressed = onContinuePressed;
        ContinueButton.OnClick += OnContinuePressed;
        SetAlphaToZero();
        StartFadeIn();
        GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.LevelUpSound);
    }

    private void OnContinuePressed()
    {
        StartFadeOut(OnFadeComplete);
    }

    private void OnFadeComplete()
    {
        if (_onContinuePressed != null)
        {
            _onContinuePressed();
        }

        // Unity defers Destroy until the end of the frame, so the rating check below still runs on
        // this component.
        Destroy(gameObject);

        // Attempt to show app rating prompt
        CMS.RateAppSettings rateAppData = MainController.Instance.CMSData.RateAppSettings;
        
        int currentLevel = MainController.Instance.User.GetLevel();
        // With TriggerLevel 5, level 5 always triggers and level 7 triggers only when
        // TriggerForGreaterThanOrEqualLevel is set. If rate-app data is missing or
        // TriggerAfterLevelUp is off, nothing is shown.
        if(rateAppData != null && rateAppData.TriggerAfterLevelUp && ((currentLevel >= rateAppData.TriggerLevel && rateAppData.TriggerForGreaterThanOrEqualLevel) || currentLevel == rateAppData.TriggerLevel))
        {
			MainController.Instance.RateAppController.ShowRatingsAppIfAppropriate();
        }
    }
}
