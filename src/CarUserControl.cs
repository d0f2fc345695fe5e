/*
 * Drives the CarController each physics step, from the Horizontal and Vertical input axes or, for
 * an AI car, by steering toward the current point of aiCarPath. For an AI car, raycasts from one
 * unit above the car override that steering: near diagonal hits steer hard away, farther ones
 * steer gently, and a hit close ahead makes it reverse.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

[RequireComponent(typeof(CarController))]
public class CarUserControl : MonoBehaviour {
    [SerializeField]
    public bool isAICar;
    [SerializeField]
    public Vector3[] aiCarPath;
    /// <summary>
    /// Index of the aiCarPath point being driven to; it starts at 0, so an AI car needs at least
    /// one path point.
    /// </summary>
    private int currentPath;
	  private CarController car; // the car controller we want to use

	private void Awake () {
		// get the car controller
		car = GetComponent<CarController>();
	}

	private void FixedUpdate () {
		// pass the input to the car!
		if(!isAICar){
		    float h = Input.GetAxis("Horizontal");
		    float v = Input.GetAxis("Vertical");
		    car.Move(h, v);
		}
		else{
		    Vector3 aiDirT = this.transform.InverseTransformPoint(aiCarPath[currentPath]);
		    // The target in the car's local space, where positive x lies to its right; x = 2 gives
		    // h = 0.5, and any x of 4 or more gives full lock.
		    float h = Mathf.Clamp(aiDirT.x / 4.0f, -1.0f, 1.0f);
		    float v = 1.0f;
		    Vector3 origin = new Vector3(this.transform.position.x, (this.transform.position.y + 1.00f), this.transform.position.z);
		    Debug.DrawRay (origin, this.transform.forward * 2, Color.blue);
		    Vector3 leftCastDir = this.transform.forward + (this.transform.right * -1);
		    Vector3 rightCastDir = this.transform.forward + (this.transform.right);
        // Wall to my left, going at it.
		    if (Physics.Raycast(origin, leftCastDir, 2.0f)) {
		      Debug.DrawRay (origin, leftCastDir * 2, Color.blue);
		      h = 1.0f;
		      v = 0.75f;
		    }
		    // This runs after the left ray, so when both near rays hit, the right-side values win.
		    if (Physics.Raycast(origin, rightCastDir, 2.0f)) {
		      Debug.DrawRay (origin, rightCastDir * 2, Color.blue);
		      h = -1.0f;
		      v = 0.75f;
		    }
		    // A wall further off turns gently, unless a near ray above already saw it.
		    if (v == 1.0f && Physics.Raycast(origin, leftCastDir, 3.0f)) {
		      Debug.DrawRay (origin, leftCastDir * 2, Color.blue);
		      h = 0.5f;
		      v = 1.0f;
		    }
		    if (v == 1.0f && Physics.Raycast(origin, rightCastDir, 3.0f)) {
		      Debug.DrawRay (origin, rightCastDir * 2, Color.blue);
		      h = -0.5f;
		      v = 1.0f;
		    }
		    // This runs last, so it overrides everything above: throttle becomes -3.5 and the
		    // chosen steer is inverted.
		    if (Physics.Raycast(origin, this.transform.forward, 2.25f)) {
		      Debug.DrawRay (origin, this.transform.forward * 2.25f, Color.blue);
		      v = -3.5f;
		      h *= -1.0f;
		    }
		    car.Move(h, v);
		    Debug.DrawRay (this.transform.position, new Vector3(h,0,0), Color.green);
		    Debug.DrawLine (this.transform.position, aiCarPath[currentPath], Color.red);

		    // A 3-point path is driven as 0, 1, 2, then 0 again.
		    if (Vector3.Distance (aiCarPath[currentPath], this.transform.position) < 10.0f) {
		      currentPath++;
		      // Hit our destination. Enough of this.
		      if (currentPath == aiCarPath.Length) {
		        currentPath = 0;
		      }
		    }
		}
	}
}
