/// <summary>
/// Lobby type defines the underlying data structures and capabilities.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>
    /// Lobby should provide basic filtering capabilities.
    /// </summary>
    Default = 1,

    /// <summary>
    /// Lobby that allows for SQL-like filtering.
    /// </summary>
    SqlLobby = 2
}
