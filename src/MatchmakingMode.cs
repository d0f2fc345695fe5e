/// <summary>Internally used to define matchmaking behavior of a room.</summary>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// Default mode - fill rooms up to capacity, then open next.
    /// </summary>
    FillRoom = 0,
    /// <summary>
    /// Joins rooms one after another.
    /// </summary>
    SerialMatching = 1,

    /// <summary>
    /// Chooses a room by random.
    /// </summary>
    RandomMatching = 2,
}
