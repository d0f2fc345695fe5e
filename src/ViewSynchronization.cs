/// <summary>
/// Synchronization modes of a view.
/// </summary>
public enum ViewSynchronization
{
    /// <summary>
    /// Turns synchronization/serialization off.
    /// </summary>
    Off,

    /// <summary>
    /// Uses reliable serialization and delta-compression of the data stream.
    /// </summary>
    ReliableDeltaCompressed,

    /// <summary>
    /// Unreliable serialization.
    /// </summary>
    Unreliable,

    /// <summary>Unreliable serialization when there are changes.</summary>
    UnreliableOnChange
}
