using UnityEngine;
using System.Collections;

public class SkidTrail : MonoBehaviour {
    
	[SerializeField] private float persistTime;		// how long the trail will last before fading
	[SerializeField] private float fadeDuration;	// how long it takes for the skid mark to fade away

	private float startAlpha;

	private IEnumerator Start ()
    {
	    // Polls once a second. Fading starts only after the trail is detached from its parent. It
	    // then waits persistTime and fades out over fadeDuration before destroying itself.
	    while (true) {
    		yield return new WaitForSeconds(1f);
    		if (transform.parent == null) {
    			Color startCol = renderer.material.color;
    			yield return new WaitForSeconds(persistTime);
    
    			float t = Time.time;
    			while (Time.time < t+fadeDuration) 
                {
    				// f runs from 0 to 1 across the fade. Halfway through, alpha is half of its
    				// starting value.
    				float f = Mathf.InverseLerp(t, t+fadeDuration, Time.time);
    				renderer.material.color = startCol*new Color(1, 1, 1, 1-f);
    				yield return null;
    			}
    			Destroy(gameObject);
    		}
	    }			
	}
}
