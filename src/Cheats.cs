using Rennelor;

/// <summary>
/// Debug switches for testing the game.
/// </summary>
public class Cheats : MonoBehaviourSingleton<Cheats> {
    public bool DisableTutorial { get; set; }
}
