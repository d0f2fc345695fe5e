/*
 * Spins the object about its own up axis at 65 degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
	void Update () {
		this.transform.Rotate(Vector3.up * 65 * Time.deltaTime);
	}
}
