using UnityEngine;


// This script causes any vehicle with this script on it, to right itself if it gets flipped upside down
public class CarSelfRighting : MonoBehaviour
{
	float lastOkTime;

	[SerializeField] float waitTime = 3f; // the amount of time that the car will wait before rightening itself
	[SerializeField] float velocityThreshold = 1f; // the amount of sideways velocity, above which the car will consider itself crashed. 
													// this means that the car can recover when driving up vertical walls.

	void Update()
	{
		// if we are oriented the correct way up, or our speed is above the treshold...
		if (transform.up.y > 0 || rigidbody.velocity.magnitude > velocityThreshold) {
			lastOkTime = Time.time; // last time we were ok is now
		}
		// The car is righted only after it has stayed upside down and slow for longer than
		// waitTime. Any upright or fast moment restarts the wait.
		if (Time.time > lastOkTime + waitTime) // if sufficient time has passed
		{
			RightCar (); // rightthe car!
		}
	}

	void RightCar()
	{
		transform.position += Vector3.up;
		// The heading is kept and the car's up is set to world up.
		transform.rotation = Quaternion.LookRotation(transform.forward);
	}
}
