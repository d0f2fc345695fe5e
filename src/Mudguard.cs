using UnityEngine;

public class Mudguard : MonoBehaviour {

	public Wheel wheel;
	private Quaternion originalRotation;
	private Vector3 offset;

	private void Start()
	{
		originalRotation = transform.localRotation;
		// The offset is taken in the car's space once and is turned with the car every frame.
		offset = Quaternion.Inverse(wheel.car.transform.rotation) * (transform.position - wheel.wheelModel.transform.position);
	}

	private void Update ()
	{
		// the mudguard is always at the same rotation as the car, plus any rotation applied due to steer angle
		transform.localRotation = originalRotation*Quaternion.Euler (0f, wheel.car.CurrentSteerAngle, 0f);
		// The mudguard is always attached to the position of the front wheel, 
		// Except for its y position, which is determined by the suspension
		transform.position = wheel.wheelModel.transform.position + wheel.car.transform.rotation * offset;
	}
}
