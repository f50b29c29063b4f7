/// <summary>
/// Someone shown beside the player on a leaderboard: a name and a portrait, baked (a sprite name) or
/// from the web (a URL); either may be null.
/// </summary>
public interface IPartner {
    string GetName();
    string GetBakedPortrait();
    string GetWebPortrait();
}
