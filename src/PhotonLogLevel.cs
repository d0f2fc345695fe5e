/// <summary>
/// Available log levels for unity PUN logging. Affects amount of logging.
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>Show only errors. Minimal log output.</summary>
    ErrorsOnly,
    /// <summary>Logs some additional details.</summary>
    Informational,
    /// <summary>Every available log call gets into the console/log. Only use for debugging.</summary>
    Full
}
