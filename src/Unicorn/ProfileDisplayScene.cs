/*
 * Drives the profile screen. Init creates the mailbox popup, then shows either a friend's profile,
 * when the session holds one, or the player's own profile, and hides the stats UI. Both paths
 * instantiate the UI prefab over a background, resolve the high-score scene key to a location name
 * through two CMS tables, fill the UI and choose the scene that Back returns to. The Android back
 * button switches between leaving the scene and closing the mailbox. Accepting or declining a
 * message updates the user, refreshes the badge and rebuilds the popup from the current message
 * list.
 */
using Localisation;
using Rennelor;
using UnityEngine;

namespace Unicorn
{
    public class ProfileDisplayScene : SceneController
    {
        /// <summary>
        /// Z depth handed to the mailbox popup factory.
        /// </summary>
        public const float kZOverlay = -5f;

        private Mailbox.MailboxUI _mailboxPopup;
        private ProfileDisplayUI _profileDisplayUI;
        /// <summary>
        /// Scene loaded by OnProfileDisplayBack; set by whichever Show method ran.
        /// </summary>
        private SceneManager.SceneName _sceneToReturnTo;

        protected override void Init()
        {
            base.Init();

            // Created before either profile is shown, so ShowMailboxUI and the accept and decline
            // handlers always have a popup to activate.
            SetupMailboxPopup();

            if (SessionState.Instance.FacebookFriendForProfile != null)
            {
                ShowFacebookFriendProfile(SessionState.Instance.FacebookFriendForProfile);
                // The session value is consumed here, so the next visit shows the player's own
                // profile unless a friend is set again.
                SessionState.Instance.FacebookFriendForProfile = null;
            }
            else
            {
                ShowProfileDisplayUI();
            }

            MainController.Instance.GetUserStatUI().SetActive(false);
        }

        void InstantiateProfileDisplayUI()
        {
            // The background goes at depth 2, and the UI is then placed at z 1.
            MainController.Instance.BackgroundController.CreateCaseHubBackgroundAtDepth(2f);

            var profileDisplayGO = Instantiate(Resources.Load("UI/ProfileDisplay/UI_ProfileDisplay_1920x1080")) as GameObject;
            profileDisplayGO.transform.position = Vector3.forward;

            // GetComponent may return null; both callers check for this and stop.
            _profileDisplayUI = profileDisplayGO.GetComponent<ProfileDisplayUI>();
        }

        void ShowProfileDisplayUI()
        {
            InstantiateProfileDisplayUI();

            // Without the component, no profile is filled and no back handler is registered.
            if (_profileDisplayUI == null)
            {
                return;
            }

            var cmsData = MainController.Instance.CMSData;
            var user = MainController.Instance.User;

            string sceneObjectHighScoreString;
            // Returns the score and, through the out parameter, the key of the scene where it was
            // set; an empty key leaves the scene label empty.
            var highScore = user.GetHiddenObjectHighScore(out sceneObjectHighScoreString);
            var highScoreScene = string.Empty;

            if (sceneObjectHighScoreString != string.Empty)
            {   
                // The key is looked up in the regular scene definitions first, then in the bonus
                // ones, where the name comes through the bonus entry's SceneDefinition. If neither
                // table has the key, the label stays empty.
                if (cmsData.HiddenObjectSceneDefinitionsData.ContainsKey(sceneObjectHighScoreString))
                {
                    highScoreScene = cmsData.HiddenObjectSceneDefinitionsData[sceneObjectHighScoreString].Location.Name;
                }
                else if (cmsData.HiddenObjectSceneBonusDefinitionData.ContainsKey(sceneObjectHighScoreString))
                {
                    highScoreScene = cmsData.HiddenObjectSceneBonusDefinitionData[sceneObjectHighScoreString].SceneDefinition.Location.Name;
                }
            }

            var beastsEncountered = user.GetBeastsEncounteredNumber(cmsData.CasesData);

            // "N0" formats with group separators and no decimals in the localised culture; for
            // example, 12345 becomes "12,345" under an English culture.
            _profileDisplayUI.Init(
                user.GetProfileFullName(),
                user.GetLevel().ToString(),
                beastsEncountered.ToString(),
                user.TotalSceneObjectsFound.ToString("N0", Locale.Culture),
                highScore.ToString("N0", Locale.Culture),
                highScoreScene,
                user.GetQuestsCompletedByTier(CMS.Quest.QuestTier.Bronze).ToString(),
                user.GetQuestsCompletedByTier(CMS.Quest.QuestTier.Silver).ToString(),
                user.GetQuestsCompletedByTier(CMS.Quest.QuestTier.Gold).ToString(),
                FacebookManager.Instance.IsFacebookLinked(),
                FacebookManager.Instance.GetUserImage(),
                OnProfileDisplayBack,
                ShowMailboxUI,
                ShowAchievementsOnMobile,
                LoginToFacebook);

            // Android back leaves the profile, matching the on-screen back button.
            MainController.Instance.AndroidBackButton.SetBackButton(OnProfileDisplayBack);

            // By default Back returns to the previous scene. A profile-button visit overrides this
            // with CaseSelect and clears the flag, so the override applies once.
            _sceneToReturnTo = SceneManager.GetPreviousScene();

            if (SessionState.Instance.WasProfileSetupFromProfileButton)
            {
                _sceneToReturnTo = SceneManager.SceneName.CaseSelect;
                SessionState.Instance.WasProfileSetupFromProfileButton = false;
            }
        }

        void ShowFacebookFriendProfile(FacebookFriend friend)
        {
            // A null friend leaves the scene without a UI or a back handler.
            if (friend != null)
            {
                InstantiateProfileDisplayUI();

                if (_profileDisplayUI != null)
                {
                    // The friend's best scene is found by looking up which scene holds their
                    // highest score.
                    string friendSceneHighScoreString = friend.GetSceneWithScore(friend.HighestScore);
                    var cmsData = MainController.Instance.CMSData;
                    string friendHighScoreScene = string.Empty;

                    if(friendSceneHighScoreString != string.Empty)
                    {
                        if (cmsData.HiddenObjectSceneDefinitionsData.ContainsKey(friendSceneHighScoreString))
                        {
                            friendHighScoreScene = cmsData.HiddenObjectSceneDefinitionsData[friendSceneHighScoreString].Location.Name;
                        }
                        else if (cmsData.HiddenObjectSceneBonusDefinitionData.ContainsKey(friendSceneHighScoreString))
                        {
                            friendHighScoreScene = cmsData.HiddenObjectSceneBonusDefinitionData[friendSceneHighScoreString].SceneDefinition.Location.Name;
                        }     
                    }

                    int friendBronzeQuestsCompleted = 0;
                    int friendSilverQuestsCompleted = 0;
                    int friendGoldQuestsCompleted = 0;

                    // Tiers are tallied from completed quest IDs. IDs missing from QuestsData and
                    // tiers other than the three are ignored, and a null list gives zeros. For
                    // example, IDs for a Bronze quest, a Gold quest and an unknown ID give 1, 0
                    // and 1.
                    if (friend.BeastQuestsCompleted != null)
                    {
                        for (int i = 0; i < friend.BeastQuestsCompleted.Count; i++)
                        {
                            var questId = friend.BeastQuestsCompleted[i];
                            if (cmsData.QuestsData.ContainsKey(questId))
                            {
                                var quest = cmsData.QuestsData[questId];
                                if (quest.Tier == CMS.Quest.QuestTier.Bronze)
                                {
                                    friendBronzeQuestsCompleted ++;
                                }
                                else if (quest.Tier == CMS.Quest.QuestTier.Silver)
                                {
                                    friendSilverQuestsCompleted ++;
                                }
                                else if (quest.Tier == CMS.Quest.QuestTier.Gold)
                                {
                                    friendGoldQuestsCompleted ++;
                                }   
                            }
                        }
                    }

                    // The friend's web portrait is passed where InitForFriend expects the picture
                    // URL.
                    _profileDisplayUI.InitForFriend(
                        friend.GetName(),
                        friend.GetLevel().ToString(),
                        friend.BeastsIdentified.ToString(),
                        friend.TotalSceneObjectsFound.ToString("N0", Locale.Culture),
                        friend.HighestScore.ToString("N0", Locale.Culture),
                        friendHighScoreScene,
                        friendBronzeQuestsCompleted.ToString(),
                        friendSilverQuestsCompleted.ToString(),
                        friendGoldQuestsCompleted.ToString(),
                        friend.GetWebPortrait(),
                        OnProfileDisplayBack);

                    MainController.Instance.AndroidBackButton.SetBackButton(OnProfileDisplayBack);
                    // Friend profiles always return to CaseHub, whatever scene came before.
                    _sceneToReturnTo = SceneManager.SceneName.CaseHub;
                }
            }
        }

        void OnProfileDisplayBack()
        {
            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Cancel);
            // Loads the scene chosen when the profile was shown.
            SceneManager.LoadScene(_sceneToReturnTo);
        }

        void LoginToFacebook()
        {
            // Only on success is the signup event sent, tagged "profile_display" and only when a
            // user exists, and the UI switched to logged in, which starts the picture download. A
            // failure leaves the UI unchanged.
            FacebookManager.Instance.Login((success) =>
                {
                    if (success)
                    {
                        var user = MainController.Instance.User;
                        if (user != null)
                        {
                            user.SendFBSignupEvent("profile_display");
                        }

                        _profileDisplayUI.SetFacebookStatus(true, FacebookManager.Instance.GetUserImage());
                    }
                }, true);
        }

        #region Mailbox

        void SetupMailboxPopup()
        {
            // Stored for reuse; the popup is activated and deactivated rather than recreated.
            _mailboxPopup = Mailbox.MailboxUI.Instantiate(kZOverlay);
        }

        void ShowMailboxUI()
        {
            Debug.Log("ShowMailboxUI called!");

            // Reactivates the popup and rebuilds it with the current messages before the click
            // sound plays.
            InitMailbox();

            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);

            // Android Back button
            MainController.Instance.AndroidBackButton.SetBackButton(HideMailboxUI);
        }

        /// <summary>
        /// Re-run after every accept or decline, so the popup always lists the user's current
        /// messages.
        /// </summary>
        void InitMailbox()
        {
            var user = MainController.Instance.User;

            _mailboxPopup.gameObject.SetActive(true);
            _mailboxPopup.Init(user.GetMailboxMessages(), new Mailbox.MailboxUI.Callbacks
            {
                _onAccept = AcceptMessage,
                _onDecline = DeclineMessage,
                _onBack = HideMailboxUI
            });
        }

        void AcceptMessage(Unicorn.Gateway.Api.Dto.MailboxMessage message)
        {
            // The message is applied to the user first, so the badge and the rebuilt list both
            // reflect the change.
            MainController.Instance.User.AcceptMailboxMessage(message);
            _profileDisplayUI.UpdateMailboxIndicator();
            InitMailbox();
        }

        void DeclineMessage(Unicorn.Gateway.Api.Dto.MailboxMessage message)
        {
            MainController.Instance.User.DeclineMailboxMessage(message);
            _profileDisplayUI.UpdateMailboxIndicator();
            InitMailbox();
        }

        void HideMailboxUI()
        {
            // Closing the popup hands Android back to leaving the scene again, undoing
            // ShowMailboxUI.
            _mailboxPopup.gameObject.SetActive(false);
            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Cancel);

            // Android back button
            MainController.Instance.AndroidBackButton.SetBackButton(OnProfileDisplayBack);
        }

        #endregion
        #region Achievements

        /// <summary>
        /// On mobile, an authenticated player sees the achievements UI at once; otherwise a prompt
        /// offers authentication. Other platforms get a fixed, unlocalised notice.
        /// </summary>
        void ShowAchievementsOnMobile()
        {
            if (Application.isMobilePlatform)
            {
                if (MainController.Instance.Achievements.IsAuthenticated)
                {
                    MainController.Instance.Achievements.ShowAchievementsUI();
                }
                else
                {
                    string title = Localiser.Localise("authentication_android_authenticate_title");
                    string msg = Localiser.Localise("authentication_android_authenticate_msg");
                    // OK runs Authenticate, and Cancel has no callback, so it only closes the
                    // prompt.
                    MainController.Instance.PopupController.Game.ShowPrompt(title, msg, Localiser.Localise("button_ok"), Authenticate, Localiser.Localise("button_cancel"), null, null);
                }
            }
            else
            {
                MainController.Instance.PopupController.Game.ShowPrompt("Device Only", "You only have Achievements on iOS or Android");
            }
        }

        /// <summary>
        /// On success the achievements UI opens; on failure the failure message is shown instead.
        /// </summary>
        void Authenticate()
        {
            MainController.Instance.Achievements.Authenticate(
                () =>
                {
                    MainController.Instance.Achievements.ShowAchievementsUI();
                },
                () =>
                {
                    MainController.Instance.Achievements.ShowAuthenticationFailedMsg();
                });
        }

        #endregion
    }
}
