using UnityEngine;

/// <summary>
/// Sits on a wheel hub beside its WheelCollider. Globals.LoadVehicle sets its flags and model,
/// then calls StartPublic. Each frame it moves the wheel model with the suspension, steer and spin,
/// and lays a skid mark while the wheel slides.
/// </summary>
public class Wheel : MonoBehaviour {
	public bool powered;
	public bool steerable;
	public float slideThreshold;
	public float particleRate;	// kept from wheels.txt; the game has no particle emitter for it
	public Transform wheelModel;
	public Transform skidTrailPrefab;
	public CarController car;
	public WheelCollider wheelCollider;
	public float suspensionSpringPos;
	public float slip;
	public float forwardStiffness;
	public float sidewaysStiffness;

	private float spin;
	private Transform skidTrail;

	public void StartPublic () {
		wheelCollider = GetComponent<WheelCollider>();
		forwardStiffness = wheelCollider.forwardFriction.stiffness;
		sidewaysStiffness = wheelCollider.sidewaysFriction.stiffness;
	}

	void Update () {
		WheelHit hit;
		slip = 0;
		// Off the ground the spring is fully out; on it, the wheel rests on the hit point.
		suspensionSpringPos = -wheelCollider.suspensionDistance;
		if (wheelCollider.GetGroundHit(out hit)) {
			slip = Mathf.Max(Mathf.Abs(hit.forwardSlip), Mathf.Abs(hit.sidewaysSlip));
			suspensionSpringPos = Mathf.Clamp(transform.InverseTransformPoint(hit.point).y + wheelCollider.radius,
				-wheelCollider.suspensionDistance, 0);
		}

		// rpm turns into degrees: 360 a turn, 60 seconds a minute.
		spin = (spin + wheelCollider.rpm * 6 * Time.deltaTime) % 360;
		wheelModel.position = transform.position + transform.up * suspensionSpringPos;
		wheelModel.rotation = transform.rotation * Quaternion.Euler(spin, wheelCollider.steerAngle, 0);

		if (slip > slideThreshold) {
			if (!skidTrail && skidTrailPrefab) {
				skidTrail = (Transform)Instantiate(skidTrailPrefab);
				skidTrail.parent = transform;
				skidTrail.localPosition = -Vector3.up * wheelCollider.radius;
			}
		} else if (skidTrail) {
			// Let go, the mark stays where it is and SkidTrail fades it.
			skidTrail.parent = null;
			skidTrail = null;
		}
	}
}
