using UnityEngine;

/// <summary>
/// Engine pitch follows the revs and its volume the throttle; the skid source's volume follows the
/// wheels' slip.
/// </summary>
public class MicroCarAudio : MonoBehaviour {
	public AudioSource source;
	public AudioSource skidSource;
	public CarController controller;

	void Update () {
		source.pitch = Mathf.Lerp(0.5f, 2.0f, controller.RevsFactor);
		source.volume = Mathf.Lerp(0.3f, 1.0f, Mathf.Abs(controller.AccelInput));
		skidSource.volume = Mathf.Clamp01(controller.SkidFactor);
	}
}
