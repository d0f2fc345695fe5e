/// <summary>
/// Available options for targets of PUN RPCs. Consider the number of clients "in" a room: Who should an RPC reach?
/// </summary>
public enum PhotonTargets
{
    /// <summary>Sends the RPC to everyone.</summary>
    All,
    /// <summary>Sends the RPC to anyone else.</summary>
    Others,
    /// <summary>Sends the RPC to the Master Client only.</summary>
    MasterClient,
    /// <summary>Sends the RPC to everyone and buffers it for players that join later on. </summary>
    AllBuffered,
    /// <summary>Sends the RPC to everyone else and buffers it for players that join later on.</summary>
    OthersBuffered,
    /// <summary>Sends the RPC to everyone via the server.</summary>
    AllViaServer,
    /// <summary>Sends the RPC to everyone via the server and buffers it for players that join later on.</summary>
    AllBufferedViaServer
}
