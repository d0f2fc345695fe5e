using UnityEngine;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Randomises world gravity every frame around the value present at Start, and puts that value
/// back when it goes with its scene.
/// </summary>
public class GravShift : MonoBehaviour {

	private bool ready = false;
	private Vector3 initialGravity = Vector3.zero;

	// Use this for initialization
	void Start () {
		// Shifts are centred on the gravity captured here, so they never drift from the starting
		// value.
		this.initialGravity = Physics.gravity;
		this.ready = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.ready) {
			// X and z vary by ±45 and y by ±2. With default gravity (0,-9.81,0), y falls in
			// [-11.81,-7.81].
			float x = Random.Range (this.initialGravity.x - 45, this.initialGravity.x + 45);
			float y = Random.Range (this.initialGravity.y - 2, this.initialGravity.y + 2);
			float z = Random.Range (this.initialGravity.z - 45, this.initialGravity.z + 45);
			Physics.gravity = new Vector3 (x, y, z);
		}
	}

	void OnDestroy () {
		if (this.ready) {
			Physics.gravity = this.initialGravity;
		}
	}
}
