using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Rennelor;
using UnityEngine;

/// <summary>
/// The player's Facebook link: signing in, the player's picture, and the friends who play, with their
/// game data from the game's server.
/// </summary>
public class FacebookManager : MonoBehaviourSingleton<FacebookManager> {
    private const string kPictureUrl = "https://graph.facebook.com/{0}/picture?type=square";
    private const int kErrorTextureWidth = 8;
    private const string kProfileQuery = "me?fields=id,name,friends";
    private static readonly string[] kReadPermissions = { "public_profile", "user_friends" };

    private List<FacebookFriend> _friends = new List<FacebookFriend>();

    /// <summary>
    /// Friends who play and whose game data the server gave; empty until then.
    /// </summary>
    public List<FacebookFriend> ListFriends {
        get { return _friends; }
    }

    public static string GetPictureUrl(string facebookId) {
        return string.Format(kPictureUrl, facebookId);
    }

    /// <summary>
    /// Once the picture has loaded, shows it on the renderer (not the engine's failed-download
    /// texture, kErrorTextureWidth wide) and answers true; false while it loads.
    /// </summary>
    public static bool ShowPictureWhenLoaded(WWW picture, Renderer target) {
        if (!picture.isDone) {
            return false;
        }
        if (picture.texture.width != kErrorTextureWidth) {
            target.material.mainTexture = picture.texture;
            target.gameObject.SetActive(true);
        }
        return true;
    }

    void Awake() {
        // The SDK keeps the last session's token: a player still signed in gets friends at once.
        FB.Init(() => {
            if (FB.IsLoggedIn) {
                FetchFriends(null);
            }
        });
    }

    public bool IsFacebookLinked() {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// The player's picture URL, or null while not linked.
    /// </summary>
    public string GetUserImage() {
        return IsFacebookLinked() ? GetPictureUrl(AccessToken.CurrentAccessToken.UserId) : null;
    }

    /// <summary>
    /// Signs in; on success the friends are fetched first when asked for. onComplete gets whether the
    /// player is signed in.
    /// </summary>
    public void Login(Action<bool> onComplete, bool fetchFriends) {
        FB.LogInWithReadPermissions(kReadPermissions, result => {
            bool success = !result.Cancelled && string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn;
            if (success && fetchFriends) {
                FetchFriends(onComplete);
            } else if (onComplete != null) {
                onComplete(success);
            }
        });
    }

    public FacebookFriend FindFriend(string userId) {
        return _friends.Find(friend => friend.UserId == userId);
    }

    public void InviteFriendsPopup(float z) {
        Unicorn.Store.FacebookFriendsList.Open(Unicorn.Store.FacebookFriendsList.Mode.Invite, z);
    }

    public void RequestEnergyPopup(float z) {
        Unicorn.Store.FacebookFriendsList.Open(Unicorn.Store.FacebookFriendsList.Mode.RequestEnergy, z);
    }

    /// <summary>
    /// Asks Facebook for the friends who play, then the server for their game data; a failure at either
    /// step leaves the list as it was.
    /// </summary>
    private void FetchFriends(Action<bool> onComplete) {
        FB.API(kProfileQuery, HttpMethod.GET, result => {
            if (!string.IsNullOrEmpty(result.Error)) {
                Debug.LogWarning("Facebook: " + result.Error);
                Done(onComplete);
                return;
            }
            var names = new Dictionary<string, string>();
            var friends = result.ResultDictionary["friends"] as IDictionary<string, object>;
            foreach (IDictionary<string, object> friend in (IEnumerable<object>)friends["data"]) {
                names[(string)friend["id"]] = (string)friend["name"];
            }
            Server.FriendsService.GetFriendsData(names.Keys, data => {
                _friends = data.Select(d => new FacebookFriend(names[d.FacebookId], d)).ToList();
                Done(onComplete);
            }, status => {
                Debug.LogWarning("Friends' data unavailable (status " + status + ")");
                Done(onComplete);
            });
        });
    }

    private static void Done(Action<bool> onComplete) {
        if (onComplete != null) {
            onComplete(FB.IsLoggedIn);
        }
    }
}
