/// <summary>
/// Encapsulates different rigidbody data.
/// </summary>
public enum OnSerializeRigidBody
{
    /// <summary>Only distribute the velocity Vector3 of a RigidBody3D</summary>
    OnlyVelocity = 0,
    /// <summary>Only distribute the angularVelocity Vector3 of a RigidBody3D</summary>
    OnlyAngularVelocity = 1,
    /// <summary>Distribute the velocity, angularVelocity and rotation</summary>
    All = 2
}
