/*
 * Records this object's position on key presses, with y raised by 1: V adds a bare coordinate
 * line, B and N add Dollar and Health pickup lines, and M writes everything to powerups.txt.
 */
using System.IO;
using UnityEngine;

public class DevMe : MonoBehaviour {
	
	/// <summary>
	/// Never cleared, so each M press rewrites every line recorded so far.
	/// </summary>
	private string devstring = string.Empty;
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.V)) {
			devstring += transform.position.x + "," + (transform.position.y + 1) + "," + transform.position.z + "\n";
		}
		
		if (Input.GetKeyUp (KeyCode.B)) {
			devstring += "points100," + transform.position.x + "," + (transform.position.y + 1) + "," + transform.position.z + ",0,0,0,1,1,1,Dollar\n";
		}
		
		if (Input.GetKeyUp (KeyCode.N)) {
			devstring += "repair," + transform.position.x + "," + (transform.position.y + 1) + "," + transform.position.z + ",0,0,0,0.01,0.01,0.01,Health\n";
		}
		
		if (Input.GetKeyUp (KeyCode.M)) {
			File.WriteAllText("powerups.txt", devstring);
		}
	}
	
	void OnGUI () {
		GUI.Label(new Rect(0,0,500,500),"B = points, N = repair, M = write file V = ai path");
	}
}
