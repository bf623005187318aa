/// <summary>
/// Holds the global debug flag, which the demo report prints.
/// </summary>
public static class Game
{
    public static bool debugMode;
}
