/*
 * Wraps Unity's Social API. It reports whether the local user is signed in, opens the platform's
 * achievements view, and signs in with separate success and failure callbacks. A failed sign-in
 * can be shown to the player as a popup prompt with localised title, message and OK button.
 */
using System;
using Localisation;
using UnityEngine;

/// <summary>
/// The platform's achievements (Game Center, Google Play Games) through Unity's Social API.
/// </summary>
public class Achievements {
    public bool IsAuthenticated {
        get { return Social.localUser.authenticated; }
    }

    public void ShowAchievementsUI() {
        Social.ShowAchievementsUI();
    }

    public void Authenticate(Action onSuccess, Action onFailure) {
        Social.localUser.Authenticate(success => {
            // Only one of the two callbacks runs, chosen by the result, and either may be null, in
            // which case the result is simply dropped.
            Action done = success ? onSuccess : onFailure;
            if (done != null) {
                done();
            }
        });
    }

    public void ShowAuthenticationFailedMsg() {
        MainController.Instance.PopupController.Game.ShowPrompt(Localiser.Localise("authentication_failed_title"), Localiser.Localise("authentication_failed_msg"), Localiser.Localise("button_ok"));
    }
}
