/// <summary>
/// Encapsulates different transform data.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>Only distribute the Transform.Position</summary>
    OnlyPosition = 0,
    /// <summary>Only distribute the Transform.rotation</summary>
    OnlyRotation = 1,
    /// <summary>Only distribute the Transform.scale</summary>
    OnlyScale = 2,
    /// <summary>Distribute position and rotation.</summary>
    PositionAndRotation = 3,
    /// <summary>Distribute position, rotation and scale.</summary>
    All = 4
}
