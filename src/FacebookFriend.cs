using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A Facebook friend who plays the game: the name from Facebook and the game data from the server.
/// </summary>
public class FacebookFriend : IPartner {
    private readonly string _name;
    private readonly Server.FriendGameData _data;

    public FacebookFriend(string name, Server.FriendGameData data) {
        _name = name;
        _data = data;
    }

    /// <summary>
    /// The friend's game account, as mailbox messages name their sender.
    /// </summary>
    public string UserId { get { return _data.UserId; } }
    public string FacebookId { get { return _data.FacebookId; } }
    public int BeastsIdentified { get { return _data.BeastsIdentified; } }
    public int TotalSceneObjectsFound { get { return _data.TotalSceneObjectsFound; } }
    public List<string> BeastQuestsCompleted { get { return _data.BeastQuestsCompleted; } }

    /// <summary>
    /// The best score over every scene, 0 before any.
    /// </summary>
    public int HighestScore {
        get { return _data.SceneScores.Count > 0 ? _data.SceneScores.Values.Max() : 0; }
    }

    public int GetLevel() {
        return _data.Level;
    }

    public string GetName() {
        return _name;
    }

    public string GetBakedPortrait() {
        return null;
    }

    public string GetWebPortrait() {
        return FacebookManager.GetPictureUrl(FacebookId);
    }

    /// <summary>
    /// The scene where the friend scored this, or an empty string.
    /// </summary>
    public string GetSceneWithScore(int score) {
        foreach (var scene in _data.SceneScores) {
            if (scene.Value == score) {
                return scene.Key;
            }
        }
        return string.Empty;
    }

    public bool TryGetSceneScore(string sceneId, out int score) {
        return _data.SceneScores.TryGetValue(sceneId, out score);
    }
}
