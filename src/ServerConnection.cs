/// <summary>
/// Low level, which Photon services this client is connected to.
/// </summary>
public enum ServerConnection : int
{
    /// <summary>Connected to Photon Master Server.</summary>
    MasterServer,

    /// <summary>Photon Game Server / room / actual match.</summary>
    GameServer,
    
    /// <summary>Photon Nameserver, to find the MasterServer.</summary>
    NameServer
}
