/// <summary>
/// State that outlives a scene.
/// </summary>
public static class GameStateManager
{
    /// <summary>
    /// The annoyance a level was won with, which the next level starts from.
    /// </summary>
    public static float currentAnnoyanceLevel;
}
