// Stand-in for the Unity 4 engine: bodies, colliders and wheel colliders hold the settings that the
// game sets. Nothing is simulated: the host moves bodies and says what each wheel touches.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		// Tests the ray against the scene's box colliders; a ray that starts inside a box doesn't hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
		{
			Vector3 d = direction.normalized;
			foreach (GameObject g in Host.objects.ToArray()) {
				if (!g.activeInHierarchy)
					continue;
				foreach (BoxCollider box in g.components.OfType<BoxCollider>().ToArray()) {
					// The ray in the box's own space, where the box is centred and axis-aligned.
					Vector3 o = g.transform.InverseTransformPoint(origin) - box.center;
					Vector3 dl = g.transform.InverseTransformPoint(origin + d) - box.center - o;
					float[] start = { o.x, o.y, o.z }, step = { dl.x, dl.y, dl.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
					float near = float.NegativeInfinity, far = float.PositiveInfinity;
					bool missed = false;
					for (int axis = 0; axis < 3; axis++) {
						if (Math.Abs(step[axis]) < 1e-9f) {
							missed |= Math.Abs(start[axis]) > half[axis];
							continue;
						}
						float t1 = (-half[axis] - start[axis]) / step[axis], t2 = (half[axis] - start[axis]) / step[axis];
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (!missed && near <= far && near > 0 && near <= distance)
						return true;
				}
			}
			return false;
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1, drag, angularDrag = 0.05f;
		public Vector3 velocity, angularVelocity, centerOfMass;
		public Vector3 inertiaTensor = Vector3.one;
		public Quaternion inertiaTensorRotation = Quaternion.identity;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		public bool isKinematic;
		// The frame's added forces, summed; cleared at the start of each frame.
		public Vector3 force;

		public void AddForce(Vector3 f) { force += f; }
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction, staticFriction, bounciness, dynamicFriction2, staticFriction2;
		public Vector3 frictionDirection2;
		public PhysicMaterialCombine frictionCombine, bounceCombine;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
		public float forwardSlip, sidewaysSlip;
	}

	public class WheelCollider : Collider
	{
		public float mass = 1, radius = 0.5f, suspensionDistance = 0.1f;
		public Vector3 center;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public float motorTorque, brakeTorque, steerAngle, rpm;
		// The host's to set: whether the wheel touches the ground, and where and how it slips.
		public bool isGrounded;
		public WheelHit groundHit;

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = groundHit;
			return isGrounded;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}
}
