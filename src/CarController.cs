using UnityEngine;

/// <summary>
/// Drives the car's wheel colliders from steering and pedal input. Globals.LoadVehicle fills the
/// settings from parameters.txt, sets wheels and then calls AwakePublic.
/// </summary>
public class CarController : MonoBehaviour {

	[System.Serializable]
	public class Advanced {
		public float burnoutSlipEffect = 0.4f;		// forward grip lost by the powered wheels in a full burnout
		public float burnoutTendency = 0.2f;		// how much of the pedal turns into wheelspin at low speed
		public float spinoutSlipEffect = 0.5f;		// sideways grip lost by the back wheels when braking hard at speed
		public float sideSlideEffect = 0.5f;		// sideways grip lost by every wheel while the car slides sideways
		public float downForce = 30;				// pushes the car onto the ground, per m/s of speed
		public int numGears = 5;
		public float gearDistributionBias = 0.2f;	// 0 gives gears of even width, 1 makes the low gears short
		public float steeringCorrection = 2;		// degrees of steer into a slide, per m/s of sideways speed
		public float oppositeLockSteeringCorrection = 4; // the same, while the driver already steers into the slide
		public float reversingSpeedFactor = 0.3f;	// top speed in reverse, as a part of maxSpeed
		public float skidGearLockFactor = 0.1f;		// above this wheel slip the gear doesn't change
		public float accelChangeSmoothing = 2;		// pedal change per second
		public float gearFactorSmoothing = 5;		// how quickly the revs follow the speed
		public float revRangeBoundary = 0.3f;		// where the revs start in the gears above the first
	}

	public float steeringResponseSpeed = 200;	// degrees per second at rest
	public float maxSteerAngle = 30;
	public float maxSpeedSteerAngle = 10;
	public float maxSpeedSteerResponse = 120;	// degrees per second at maxSpeed
	public float maxSpeed = 30;
	public float maxTorque = 400;
	public float minTorque = 150;
	public float brakePower = 800;
	public bool preserveDirectionWhileInAir;
	public Advanced advanced = new Advanced();
	public Wheel[] wheels = new Wheel[0];

	public float CurrentSpeed { get; private set; }
	public float CurrentSteerAngle { get; private set; }
	public float AccelInput { get; private set; }
	public int GearNum { get; private set; }
	public float RevsFactor { get; private set; }
	public int NumGears { get { return advanced.numGears; } }

	private bool immobilized;
	private float gearFactor;

	public void AwakePublic () {
		foreach (Wheel w in wheels) {
			w.car = this;
		}
	}

	/// <summary>
	/// The largest slip of the wheels on the ground.
	/// </summary>
	public float SkidFactor {
		get {
			float skid = 0;
			foreach (Wheel w in wheels) {
				skid = Mathf.Max(skid, w.slip);
			}
			return skid;
		}
	}

	/// <summary>
	/// (false,false) holds the car with its brakes, (true,false) releases it, and (false,true)
	/// also freezes its body where it is put.
	/// </summary>
	public void Immobilize (bool release, bool freeze) {
		immobilized = !release;
		rigidbody.isKinematic = freeze;
	}

	/// <summary>
	/// steer is -1..1. accel above 0 drives, below 0 brakes while going forward and reverses
	/// once stopped.
	/// </summary>
	public void Move (float steer, float accel) {
		Vector3 velocity = rigidbody.velocity;
		CurrentSpeed = velocity.magnitude;
		float forwardSpeed = Vector3.Dot(velocity, transform.forward);
		float sideSpeed = Vector3.Dot(velocity, transform.right);
		float speedFactor = Mathf.Clamp01(CurrentSpeed / maxSpeed);
		steer = Mathf.Clamp(steer, -1, 1);
		AccelInput = Mathf.MoveTowards(AccelInput, Mathf.Clamp(accel, -1, 1), advanced.accelChangeSmoothing * Time.deltaTime);

		// The steer limit and its speed fall from their values at rest to those at maxSpeed. A
		// sideways slide adds steer into it.
		float steerLimit = Mathf.Lerp(maxSteerAngle, maxSpeedSteerAngle, speedFactor);
		float correction = steer * sideSpeed > 0 ? advanced.oppositeLockSteeringCorrection : advanced.steeringCorrection;
		float targetAngle = Mathf.Clamp(steer * steerLimit + sideSpeed * correction, -steerLimit, steerLimit);
		float response = Mathf.Lerp(steeringResponseSpeed, maxSpeedSteerResponse, speedFactor);
		CurrentSteerAngle = Mathf.MoveTowards(CurrentSteerAngle, targetAngle, response * Time.deltaTime);

		float motor = 0;
		float brake = 0;
		if (immobilized) {
			brake = brakePower;
		} else if (AccelInput > 0) {
			if (CurrentSpeed < maxSpeed) {
				motor = AccelInput * Mathf.Lerp(maxTorque, minTorque, speedFactor);
			}
		} else if (forwardSpeed > 0.1f) {
			brake = -AccelInput * brakePower;
		} else if (CurrentSpeed < maxSpeed * advanced.reversingSpeedFactor) {
			motor = AccelInput * maxTorque;
		}

		float burnout = advanced.burnoutTendency * Mathf.Max(AccelInput, 0) * (1 - speedFactor);
		float spinout = forwardSpeed > 0.1f ? Mathf.Max(-AccelInput, 0) * speedFactor : 0;
		float slide = Mathf.Clamp01(Mathf.Abs(sideSpeed) / maxSpeed);
		bool grounded = false;
		foreach (Wheel w in wheels) {
			WheelCollider wc = w.wheelCollider;
			wc.steerAngle = w.steerable ? CurrentSteerAngle : 0;
			wc.motorTorque = w.powered ? motor : 0;
			wc.brakeTorque = brake;
			WheelFrictionCurve fwd = wc.forwardFriction;
			fwd.stiffness = w.forwardStiffness * (w.powered ? 1 - burnout * advanced.burnoutSlipEffect : 1);
			wc.forwardFriction = fwd;
			WheelFrictionCurve side = wc.sidewaysFriction;
			side.stiffness = w.sidewaysStiffness * (1 - slide * advanced.sideSlideEffect)
				* (w.steerable ? 1 : 1 - spinout * advanced.spinoutSlipEffect);
			wc.sidewaysFriction = side;
			grounded |= wc.isGrounded;
		}

		if (grounded) {
			rigidbody.AddForce(-transform.up * advanced.downForce * CurrentSpeed);
		} else if (preserveDirectionWhileInAir) {
			rigidbody.angularVelocity = Vector3.zero;
		}

		// Gears split the speed range; the bias makes the low gears shorter. The gear holds
		// while the wheels skid.
		float gearPosition = Mathf.Lerp(speedFactor, Mathf.Sqrt(speedFactor), advanced.gearDistributionBias) * NumGears;
		if (SkidFactor <= advanced.skidGearLockFactor) {
			GearNum = Mathf.Min((int)gearPosition, NumGears - 1);
		}
		gearFactor = Mathf.Lerp(gearFactor, Mathf.Clamp01(gearPosition - GearNum), advanced.gearFactorSmoothing * Time.deltaTime);
		RevsFactor = Mathf.Lerp(GearNum > 0 ? advanced.revRangeBoundary : 0, 1, gearFactor);
	}
}
