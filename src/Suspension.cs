/*
 * Moves the object along its up axis by the wheel's current spring position.
 */
using UnityEngine;

public class Suspension : MonoBehaviour 
{
	public Wheel wheel;
	private Vector3 originalPosition;

	private void Start()
	{
		originalPosition = transform.localPosition;
	}

	private void Update()
	{
		transform.localPosition = originalPosition + wheel.suspensionSpringPos*transform.up;
	}
}
