/// <summary>
/// Detailed connection state.
/// </summary>
public enum ConnectionState : int
{
    /// <summary>Not initialized connection. Not usable.</summary>
    Disconnected,

    /// <summary>
    /// Connecting is a non-public State which you should never see.
    /// </summary>
    Connecting,

    /// <summary>Connected is the general combination of "the network-level connection is ready for use, we're authenticated and ready for operations".</summary>
    Connected,

    /// <summary>
    /// Disconnecting is a non-public State which you should never see.
    /// </summary>
    Disconnecting,

    /// <summary>
    /// InitializingApplication is a non-public State which you should never see.
    /// </summary>
    InitializingApplication,
}
