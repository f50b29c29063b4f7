using Localisation;
using UnityEngine;

/// <summary>
/// Asks the player, once ever, to rate the app; rating opens the store page of rate_app_settings.
/// </summary>
public class RateAppController {
    private const string kShownKey = "RateAppShown";

    /// <summary>
    /// The level-up popup calls this when rate_app_settings trigger at the user's level; the prompt
    /// shows only if it never has.
    /// </summary>
    public void ShowRatingsAppIfAppropriate() {
        if (PlayerPrefs.GetInt(kShownKey, 0) == 1) {
            return;
        }

        PlayerPrefs.SetInt(kShownKey, 1);
        MainController.Instance.PopupController.Game.ShowPrompt(Localiser.Localise("rate_app_title"), Localiser.Localise("rate_app_message"),
            Localiser.Localise("rate_app_rate"), () => Application.OpenURL(MainController.Instance.CMSData.RateAppSettings.StoreUrl),
            Localiser.Localise("rate_app_later"), null);
    }
}
