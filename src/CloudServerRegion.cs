/// <summary>
/// Defines the cloud server IDs currently supported.
/// </summary>
public enum CloudServerRegion
{
    /// <summary>Region EU.</summary>        
    EU = 0,
    /// <summary>Region US.</summary>
    US = 1,
    /// <summary>Region Asia.</summary>
    Asia = 2,
    /// <summary>Region Japan.</summary>
    Japan = 3,
}
