using Rennelor;

namespace Unicorn {
    /// <summary>
    /// What one screen leaves for the next during a session: the friend whose profile to show, the scene
    /// popup to come back to, and whether the profile was opened from the profile button.
    /// </summary>
    public class SessionState : MonoBehaviourSingleton<SessionState> {
        public FacebookFriend FacebookFriendForProfile { get; set; }
        public HiddenObjectSceneEntry? ScenePopupToReturnTo { get; set; }
        public bool WasProfileSetupFromProfileButton { get; set; }
    }
}
