/// <summary>
/// Internal choice of how a client gets into a room: create, join, random, or either.
/// </summary>
internal enum JoinType
{
    CreateGame = 0,
    JoinGame = 1,
    JoinRandomGame = 2,
    JoinOrCreateOnDemand = 3
}
