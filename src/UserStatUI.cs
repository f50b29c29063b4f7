using Rennelor.Tools.Extensions;
using TMPro;
using UnityEngine;

/// <summary>
/// The bar showing the user's energy and currencies; its icons are where reward trails land.
/// Labels change only when told to, so a trail can arrive before the new value shows.
/// </summary>
public class UserStatUI : MonoBehaviour {
    private const float kSettingsFadeTime = 0.3f;
    private const float kGlowTime = 0.25f;

    [SerializeField] TextMeshPro EnergyLabel;
    [SerializeField] TextMeshPro HardCurrencyLabel;
    [SerializeField] TextMeshPro SoftCurrencyLabel;
    [SerializeField] Transform EnergyIcon;
    [SerializeField] Transform HardCurrencyIcon;
    [SerializeField] Transform SoftCurrencyIcon;
    [SerializeField] tk2dSprite SettingsIcon;
    [SerializeField] tk2dSprite EnergyBarGlow;

    public Vector3 EnergyEffectPoint {
        get { return EnergyIcon.position; }
    }

    public Vector3 HardCurrencyEffectPoint {
        get { return HardCurrencyIcon.position; }
    }

    public Vector3 SoftCurrencyEffectPoint {
        get { return SoftCurrencyIcon.position; }
    }

    /// <summary>
    /// Shows or hides the bar; its labels keep the values they last showed.
    /// </summary>
    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }

    public void ForceUpdate() {
        ForceUpdateEnergy();
        ForceUpdateHardCurrency();
        ForceUpdateSoftCurrency();
    }

    public void ForceUpdateEnergy() {
        EnergyLabel.text = MainController.Instance.User.CurrentEnergy.ToString();
    }

    public void ForceUpdateHardCurrency() {
        HardCurrencyLabel.text = MainController.Instance.User.GetHardCurrency().ToString();
    }

    public void ForceUpdateSoftCurrency() {
        SoftCurrencyLabel.text = MainController.Instance.User.GetSoftCurrency().ToString();
    }

    public void SetSettingsIconActive(bool active) {
        LeanTween.cancel(SettingsIcon.gameObject);
        SettingsIcon.color = SettingsIcon.color.WithA(1f);
        SettingsIcon.gameObject.SetActive(active);
    }

    public void FadeSettingsIcon(bool fadeIn) {
        LeanTween.cancel(SettingsIcon.gameObject);
        LeanTween.value(SettingsIcon.gameObject, SettingsIcon.color.a, fadeIn ? 1f : 0f, kSettingsFadeTime)
            .setOnUpdate((float alpha) => SettingsIcon.color = SettingsIcon.color.WithA(alpha));
    }

    /// <summary>
    /// The glow brightens and dims once.
    /// </summary>
    public void PlayEnergyBarGlow() {
        LeanTween.cancel(EnergyBarGlow.gameObject);
        LeanTween.value(EnergyBarGlow.gameObject, 0f, 1f, kGlowTime).setLoopPingPong(1)
            .setOnUpdate((float alpha) => EnergyBarGlow.color = EnergyBarGlow.color.WithA(alpha));
    }
}
