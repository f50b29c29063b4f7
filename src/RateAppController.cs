using Localisation;
using UnityEngine;

/// <summary>
/// Asks the player, once ever, to rate the app; rating opens the store page of rate_app_settings.
/// </summary>
public class RateAppController {
	private const string kShownKey = "RateAppShown";

	/// <summary>
	/// Appropriate when the settings ask for it at the user's level (exactly, or at or above it
	/// when so set) and the prompt has never been shown.
	/// </summary>
	public void ShowRatingsAppIfAppropriate() {
		CMS.RateAppSettings settings = MainController.Instance.CMSData.RateAppSettings;
		int level = MainController.Instance.User.GetLevel();
		bool atLevel = level == settings.TriggerLevel || (settings.TriggerForGreaterThanOrEqualLevel && level >= settings.TriggerLevel);
		if (!atLevel || PlayerPrefs.GetInt(kShownKey, 0) == 1) {
			return;
		}

		PlayerPrefs.SetInt(kShownKey, 1);
		MainController.Instance.PopupController.Game.ShowPrompt(Localiser.Localise("rate_app_title"), Localiser.Localise("rate_app_message"),
			Localiser.Localise("rate_app_rate"), () => Application.OpenURL(settings.StoreUrl),
			Localiser.Localise("rate_app_later"), null);
	}
}
