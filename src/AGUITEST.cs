using UnityEngine;

/// <summary>
/// Test screen that loads one track on start and shows the load progress value.
/// </summary>
public class AGUITEST : MonoBehaviour {
	string progressString = string.Empty;
	// Use this for initialization
	void Start () {
		Globals.GetDataPath();
		Globals.LoadTrack("level1");
	}

	void OnGUI () {

		GUI.Label(new Rect(0,0,128,128),string.Empty+Globals.trackProgress);
	}

	// Update is called once per frame
	void Update () 
	{

	}
}
