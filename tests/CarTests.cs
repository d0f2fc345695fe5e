/*
 * Checks the loaded truck's steering, drive, braking, gears, audio, AI, wheel building and
 * flipping. Tests either call Move below, which feeds CarController.Move at a set velocity without
 * running frames, or set Host's axes and keys and run Scene.Frames so the car's own scripts read
 * the input. xUnit builds a new instance per test, so each test starts from a reset scene and a
 * freshly loaded car.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The car that Globals.LoadVehicle builds from data/: wheels 0 and 1 steer, 2 and 3 drive.
public class CarTests
{
	GameObject car;
	CarController cc;

	public CarTests()
	{
		Scene.Reset();
		car = Globals.LoadVehicle("truck");
		cc = car.GetComponent<CarController>();
	}

	/// <summary>
	/// Sets the velocity once, then calls Move repeatedly without running a frame, so every call
	/// sees the same speed and the controller's values get that many calls to settle.
	/// </summary>
	void Move(float steer, float accel, float speed, int times = 20)
	{
		car.rigidbody.velocity = car.transform.forward * speed;
		for (int i = 0; i < times; i++)
			cc.Move(steer, accel);
	}

	[Fact]
	public void MoveTurnsSteerableAndDrivesPoweredWheelsFromInput()
	{
		Host.axes["Horizontal"] = 1;
		Host.axes["Vertical"] = 1;
		Scene.Frames(20);
		Assert.True(Scene.Collider(car, 0).steerAngle > 0 && Scene.Collider(car, 1).steerAngle > 0);
		Assert.Equal(0, Scene.Collider(car, 2).steerAngle);
		Assert.True(Scene.Collider(car, 2).motorTorque > 0 && Scene.Collider(car, 3).motorTorque > 0);
		Assert.Equal(0, Scene.Collider(car, 0).motorTorque);
	}

	[Fact]
	public void ReverseBrakesGoingForwardAndReversesOnceStopped()
	{
		// At 10 forward, full reverse input brakes and gives no drive. At rest it drives backward.
		// Past the reverse limit (maxSpeed times reversingSpeedFactor) by 1, drive is cut to 0.
		Move(0, -1, 10);
		Assert.Equal(cc.brakePower, Scene.Collider(car, 0).brakeTorque);
		Assert.Equal(0, Scene.Collider(car, 2).motorTorque);
		Move(0, -1, 0);
		Assert.Equal(0, Scene.Collider(car, 0).brakeTorque);
		Assert.True(Scene.Collider(car, 2).motorTorque < 0);
		Move(0, -1, -cc.maxSpeed * cc.advanced.reversingSpeedFactor - 1);
		Assert.Equal(0, Scene.Collider(car, 2).motorTorque);
	}

	[Fact]
	public void SteerLimitAndTorqueFallWithSpeed()
	{
		// At rest the limits are maxSteerAngle and maxTorque. At 0.999 of maxSpeed they have
		// fallen to maxSpeedSteerAngle and minTorque, and the looser precision allows for the 0.1
		// percent left.
		Move(1, 1, 0, 50);
		Assert.Equal(cc.maxSteerAngle, cc.CurrentSteerAngle, 2);
		Assert.Equal(cc.maxTorque, Scene.Collider(car, 2).motorTorque, 2);
		Move(1, 1, cc.maxSpeed * 0.999f, 50);
		Assert.Equal(cc.maxSpeedSteerAngle, cc.CurrentSteerAngle, 1);
		Assert.Equal(cc.minTorque, Scene.Collider(car, 2).motorTorque, 0);
	}

	[Fact]
	public void ImmobilizeHoldsFreezesAndReleases()
	{
		// Both arguments false hold the car with brakes and no drive. A true second argument makes
		// the body kinematic, and a true first argument releases both.
		cc.Immobilize(false, false);
		Move(0, 1, 0);
		Assert.Equal(0, Scene.Collider(car, 2).motorTorque);
		Assert.Equal(cc.brakePower, Scene.Collider(car, 2).brakeTorque);
		cc.Immobilize(false, true);
		Assert.True(car.rigidbody.isKinematic);
		cc.Immobilize(true, false);
		Move(0, 1, 0);
		Assert.False(car.rigidbody.isKinematic);
		Assert.True(Scene.Collider(car, 2).motorTorque > 0);
	}

	[Fact]
	public void GearAndRevsRiseWithSpeed()
	{
		// Speed 1 is still first gear, numbered 0. The loop then raises the speed by 3 from 3 to
		// 27, and the gear must never drop and must end at NumGears - 1.
		Move(0, 1, 1, 100);
		Assert.Equal(0, cc.GearNum);
		float revs = cc.RevsFactor;
		Move(0, 1, 2, 100);
		Assert.True(cc.RevsFactor > revs);
		int gear = 0;
		for (int speed = 3; speed < 30; speed += 3) {
			Move(0, 1, speed, 100);
			Assert.True(cc.GearNum >= gear);
			gear = cc.GearNum;
		}
		Assert.Equal(cc.NumGears - 1, gear);
	}

	[Fact]
	public void EngineSoundFollowsRevsAndThrottleAndSkidSoundFollowsSlip()
	{
		AudioSource engine = car.GetComponent<AudioSource>();
		MicroCarAudio sound = car.GetComponent<MicroCarAudio>();
		Scene.Frames(1);
		Assert.Equal(0.5f, engine.pitch, 3);
		Assert.Equal(0, sound.skidSource.volume);
		car.rigidbody.velocity = new Vector3(0, 0, 2);
		Host.axes["Vertical"] = 1;
		Scene.Collider(car, 2).isGrounded = true;
		// A grounded driven wheel slipping 0.6 forward should set the skid volume to 0.6, while
		// full throttle brings the engine volume to 1.
		Scene.Collider(car, 2).groundHit.forwardSlip = 0.6f;
		Scene.Frames(20);
		Assert.True(engine.pitch > 0.5f);
		Assert.Equal(1, engine.volume, 3);
		Assert.Equal(0.6f, sound.skidSource.volume, 3);
	}

	[Fact]
	public void AiSteersToItsPathPointsInTurnLoopsAndBacksOffWhatItsRaysHit()
	{
		CarUserControl ai = car.GetComponent<CarUserControl>();
		ai.isAICar = true;
		// The first point lies ahead and to the right, so the angle is positive. Beside it, the
		// second point lies to the left. Beside the second, the car turns right again, back toward
		// the first.
		ai.aiCarPath = new[] { new Vector3(20, 1, 20), new Vector3(-20, 1, 40) };
		Scene.Frames(10);
		Assert.True(cc.CurrentSteerAngle > 0);
		car.transform.position = new Vector3(18, 0, 18);
		Scene.Frames(10);
		Assert.True(cc.CurrentSteerAngle < 0);
		car.transform.position = new Vector3(-18, 0, 38);
		Scene.Frames(20);
		Assert.True(cc.CurrentSteerAngle > 0);
		Assert.True(Scene.Collider(car, 2).motorTorque > 0);
		// A cube ahead and to the left makes the AI steer fully right at three quarters of
		// maxTorque. One straight ahead at speed 5 makes it brake.
		GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = car.transform.position + new Vector3(-1.2f, 1, 1.2f);
		Scene.Frames(20);
		Assert.Equal(cc.maxSteerAngle, cc.CurrentSteerAngle, 2);
		Assert.Equal(0.75f * cc.maxTorque, Scene.Collider(car, 2).motorTorque, 2);
		GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = car.transform.position + new Vector3(0, 1, 2);
		car.rigidbody.velocity = new Vector3(0, 0, 5);
		Scene.Frames(20);
		Assert.True(Scene.Collider(car, 2).brakeTorque > 0);
	}

	[Fact]
	public void SixWheeledCarGivesEachBackWheelItsOwnModel()
	{
		// Adds a second back pair to a copy of the truck's wheel data, reusing entries 6 and 7
		// with bl_ and br_ renamed.
		string data = Scene.CopyData();
		string wheels = data + "/vehicles/truck/wheels.txt";
		string[] lines = File.ReadAllLines(wheels);
		File.AppendAllLines(wheels, new[] {
			"bl2_wheelhub=-0.8,-0.5,-2.4", "br2_wheelhub=0.8,-0.5,-2.4",
			lines[6].Replace("bl_", "bl2_"), lines[7].Replace("br_", "br2_") });
		CarController six = Globals.LoadVehicle("truck").GetComponent<CarController>();
		Scene.Frames(1);
		Assert.Equal(6, six.wheels.Length);
		foreach (Wheel w in six.wheels) {
			// Each model must sit at its hub lowered by the suspension distance, and no two wheels
			// may share a model.
			Scene.Near(w.transform.position - w.transform.up * w.GetComponent<WheelCollider>().suspensionDistance, w.wheelModel.position);
			Assert.Single(six.wheels, o => o.wheelModel == w.wheelModel);
		}
	}

	[Fact]
	public void FlipKeepsTheHeadingAndRightsTheCar()
	{
		car.AddComponent<flipCar>();
		// Rolling 180 and then yawing 90 leaves the car upside down facing +x. One frame with F
		// held must keep +x while righting it.
		car.transform.rotation = Quaternion.Euler(0, 90, 180);
		Host.keys.Add(KeyCode.F);
		Scene.Frames(1);
		Scene.Near(Vector3.right, car.transform.forward);
		Scene.Near(Vector3.up, car.transform.up);
	}
}
