/*
 * Loads game content from plain-text files under dataPath and turns it into Unity objects,
 * alongside shared static settings for the current session. GetDataPath has to run before any
 * loader, because every file path is built by joining a suffix onto dataPath. LoadVehicle builds a
 * car from one vehicle folder. It reads parameters.txt, wheels.txt and collision.txt, and feeds
 * their comma-separated lines through the small parsers here to set up wheel colliders, positions
 * and box colliders, activating the car only at the end. LoadTrack builds track surfaces, boundary
 * mesh colliders and powerup triggers from one level folder, updating trackProgress between
 * stages. Most parsers split lines and index fields directly, so a line with too few fields throws
 * instead of being skipped.
 */
using UnityEngine;
using System.IO;
using System;
using System.Threading;
using System.Collections.Generic;

//add track, vehicle and other Statics and Utility functions here.
public class Globals : MonoBehaviour
{
	/// <summary>
	/// These statics keep their values across scene loads because they belong to the class, not to
	/// any instance.
	/// </summary>
	public static bool gravshift = false;
	public static string track = string.Empty;
	public static string race = "circuit0";
	public static string vehicle = string.Empty;
	/// <summary>
	/// GetTrackLight compares its tod argument exactly, and case-sensitively, against the keys in
	/// light.txt, so this default only works if a "day=" line exists.
	/// </summary>
	public static string tod = "day";
	/// <summary>
	/// Stays empty until GetDataPath runs; with it empty, a path such as "/levels/" + name becomes
	/// rooted at the filesystem root.
	/// </summary>
	public static string dataPath = string.Empty;
	/// <summary>
	/// LoadTrack sets this to 0, 40, 80 and finally 100 as it finishes each stage.
	/// </summary>
	public static int trackProgress = 0;
	public static bool MULTIPLAYER = false;
	public struct RaceInfo{
		public string raceName;
		public string internalName;
		public string raceType; //circuit, pavpoint, hpvpoint
		public int reward;
		public string raceDesc;
		public string additionalInfo;
		public int nLaps;
	}
	public struct TrackInfo{
		public string name;
		public string description;
		public string internalName;
		public Texture2D preview;
		public int pointsCost;
		public RaceInfo[] races;
		public string[] raceTypeCache;
	}
	public struct VehicleInfo{
		public string name;
		public string description;
		public string internalName;
		public Texture2D preview;
		public int pointsCost;
	}

	/// <summary>
	/// Reads the first three comma-separated fields as x, y, z and ignores any further fields, so
	/// "1.5,2,3,90" gives (1.5, 2, 3). Convert.ToSingle parses with the current culture's decimal
	/// separator, and fewer than three fields throws.
	/// </summary>
	public static Vector3 Vector3FromStringReal (string settings) {
		string[] arr = settings.Split (',');
		float x = Convert.ToSingle(arr[0]);
		float y = Convert.ToSingle(arr[1]);
		float z = Convert.ToSingle(arr[2]);
		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Same parsing as Vector3FromStringReal, but adds 1 to y, so "2,0,5" becomes (2, 1, 5). Wheel
	/// hubs, collision box centres and the vehicle model go through this, so their files store y
	/// one unit below where the object ends up.
	/// </summary>
	public static Vector3 Vector3FromString (string settings) {
		string[] arr = settings.Split (',');
		float x = Convert.ToSingle(arr[0]);
		float y = Convert.ToSingle(arr[1]);
		float z = Convert.ToSingle(arr[2]);
		return new Vector3 (x, y + 1, z);
	}
	
	/// <summary>
	/// Returns a new material on each call. With Multiply combine, contact friction is the product
	/// of both surfaces, so two of these materials give 0.1 × 0.1 = 0.01. A bounciness of 0
	/// multiplies any other bounciness down to 0.
	/// </summary>
	public static PhysicMaterial getTrackMat(){
		PhysicMaterial trackMat = new PhysicMaterial ();
		trackMat.dynamicFriction = 0.1f;
		trackMat.staticFriction = 0.1f;
		trackMat.bounciness = 0;
		trackMat.frictionCombine = PhysicMaterialCombine.Multiply;
		trackMat.bounceCombine = PhysicMaterialCombine.Multiply;
		// A zero secondary direction with zero secondary friction leaves friction the same in
		// every direction.
		trackMat.frictionDirection2 = new Vector3 (0, 0, 0);
		trackMat.dynamicFriction2 = 0;
		trackMat.staticFriction2 = 0;
		return trackMat;
	}
	
	/// <summary>
	/// Drops one default-size cube at each point, named PathDebug1, PathDebug2 and so on, counting
	/// from 1. Nothing here removes them.
	/// </summary>
	public static void DebugVec3Path(Vector3[] path){
		int i = 1;
		foreach(Vector3 item in path){
			GameObject newObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
			newObj.name = "PathDebug"+i;
			newObj.transform.position = item;
			i++;
		}
	}
	
	/// <summary>
	/// Scans light.txt for lines of the form key=x,y,z and returns the vector of the first line
	/// whose key equals tod, without the +1 y offset. Returns Vector3.zero if no key matches.
	/// </summary>
	public static Vector3 GetTrackLight(string trackname, string tod){
		string[] lines = File.ReadAllLines(dataPath+"/levels/"+trackname+"/light.txt");
		foreach (string line in lines){
			// Every line is split before its key is checked, so a blank line or a line without '='
			// anywhere in the file throws IndexOutOfRangeException on the [1] index.
			string key = line.Split("="[0])[0];
			string value = line.Split("="[0])[1];
			if(key == tod){
				return Vector3FromStringReal(value);
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Each line of startpositions.txt gives one start slot as x,y,z,rotation. Only the first three
	/// fields are used here, with no y offset.
	/// </summary>
	public static Vector3[] GetTrackStartPositions(string trackname){
		List<Vector3> finalArray= new List<Vector3>{};
		string[] lines = File.ReadAllLines(dataPath+"/levels/"+trackname+"/startpositions.txt");
		foreach (string line in lines){
			finalArray.Add(Vector3FromStringReal(line));
		}
		return finalArray.ToArray(); 
	}
	
	/// <summary>
	/// Reads the same file as GetTrackStartPositions, taking field 3 from each line. Index i of
	/// both arrays therefore describes the same start slot, and every line needs at least four
	/// fields.
	/// </summary>
	public static float[] GetTrackStartRotations(string trackname){
		List<float> finalArray= new List<float>{};
		string[] lines = File.ReadAllLines(dataPath+"/levels/"+trackname+"/startpositions.txt");
		foreach (string line in lines){
			finalArray.Add(Convert.ToSingle(line.Split(","[0])[3]));
		}
		return finalArray.ToArray(); 
	}

	/// <summary>
	/// Must be called before any loader. On Android it uses a fixed external-storage folder;
	/// elsewhere it uses the process's current working directory.
	/// </summary>
	public static void GetDataPath(){
		if(Application.platform == RuntimePlatform.Android){
			dataPath = "/sdcard/MicroCarRacing/";
		} else {
			dataPath = Environment.CurrentDirectory;
		}
	}

	public static AudioClip LoadAudioFile(string audname, bool soundIs3d = true) {
		FileInfo info = new FileInfo(audname);
		string fullpath = info.FullName;
		WWW www = new WWW("file://"+fullpath);
		Debug.Log("Loading from " + fullpath);
		// Polls in 1 ms sleeps until the download reports done, so the frame that calls this
		// stalls for the whole load.
		while (!www.isDone)
			Thread.Sleep(1);
		return www.audioClip;
	}

	/// <summary>
	/// One Vector3 per line, with no y offset. A blank line throws a FormatException, because
	/// Convert.ToSingle cannot parse the empty first field.
	/// </summary>
	public static Vector3[] pathFromFile(string file){
		List<Vector3> finalArray = new List<Vector3>(){};
		string[] lines = File.ReadAllLines(file);
		foreach (string line in lines) {
			finalArray.Add(Vector3FromStringReal(line));
		}
		return finalArray.ToArray();
	}

	/// <summary>
	/// Expects at least 19 comma fields: 0 mass, 1 radius, 2 suspensionDistance, 3–5 centre, 6–8
	/// spring, damper and targetPosition, 9–13 forward friction, and 14–18 sideways friction, each
	/// friction group in the order extremumSlip, extremumValue, asymptoteSlip, asymptoteValue,
	/// stiffness.
	/// </summary>
	public static void WheelColliderFromString(string settings, ref WheelCollider wc){
		string[] arr = settings.Split (',');
		wc.mass = Convert.ToSingle (arr [0]);
		wc.radius = Convert.ToSingle (arr [1]);
		wc.suspensionDistance = Convert.ToSingle (arr [2]);
		float x = Convert.ToSingle(arr[3]);
		float y = Convert.ToSingle(arr[4]);
		float z = Convert.ToSingle(arr[5]);
		wc.center = new Vector3(x, y, z);
		// JointSpring and WheelFrictionCurve are structs, and WheelCollider hands them out as
		// copies. Building each one whole and assigning it back is what actually changes the
		// collider.
		JointSpring js = new JointSpring ();
		js.spring = Convert.ToSingle(arr[6]);
		js.damper = Convert.ToSingle(arr[7]);
		js.targetPosition = Convert.ToSingle(arr[8]); 
		wc.suspensionSpring = js;
		WheelFrictionCurve wff = new WheelFrictionCurve ();
		WheelFrictionCurve wfs = new WheelFrictionCurve();
		wff.extremumSlip = Convert.ToSingle(arr[9]);
		wff.extremumValue = Convert.ToSingle(arr[10]);
		wff.asymptoteSlip = Convert.ToSingle(arr[11]);
		wff.asymptoteValue = Convert.ToSingle(arr[12]);
		wff.stiffness = Convert.ToSingle(arr[13]);
		wfs.extremumSlip = Convert.ToSingle(arr[14]);
		wfs.extremumValue = Convert.ToSingle(arr[15]);
		wfs.asymptoteSlip = Convert.ToSingle(arr[16]);
		wfs.asymptoteValue = Convert.ToSingle(arr[17]);
		wfs.stiffness = Convert.ToSingle(arr[18]);
		wc.sidewaysFriction = wfs;
		wc.forwardFriction = wff;
	}

	/// <summary>
	/// Field 0 is skipped; callers keep a model name there. Fields 1–3 set the world position, 4–6
	/// the Euler rotation in degrees, and 7–9 the local scale, so a line needs at least 10 fields.
	/// </summary>
	public static void SetupTransformFromString (string transformString, ref Transform t) {
		string[] arr = transformString.Split("," [0]);
		float x = Convert.ToSingle(arr[1]);
		float y = Convert.ToSingle(arr[2]);
		float z = Convert.ToSingle(arr[3]);
		float rotX = Convert.ToSingle(arr[4]);
		float rotY = Convert.ToSingle(arr[5]);
		float rotZ = Convert.ToSingle(arr[6]);
		float scaleX = Convert.ToSingle(arr[7]);
		float scaleY = Convert.ToSingle(arr[8]);
		float scaleZ = Convert.ToSingle(arr[9]);
		t.position = new Vector3(x, y, z);
		t.rotation = Quaternion.Euler(rotX, rotY, rotZ);
		t.localScale = new Vector3(scaleX, scaleY, scaleZ);
	}

	/// <summary>
	/// Builds a car under a new root object named after the vehicle. The vehicle folder must
	/// contain &lt;name&gt;.tml, wheel.tml, parameters.txt, wheels.txt, collision.txt and
	/// engine.wav, and the shared audio/skid.wav must exist. Returns the root active, with its
	/// Rigidbody, CarController, wheels, audio and collision boxes set up.
	/// </summary>
	public static GameObject LoadVehicle(string vehicleName, bool ai = false){
		string path = dataPath + "/vehicles/" + vehicleName;
		GameObject _parent = new GameObject (vehicleName);
		GameObject _model = tmdl_load.LoadTML (path + "/"+vehicleName+".tml", false, true);
		GameObject _wheelModel = tmdl_load.LoadTML (path + "/wheel.tml", false, true);
		// While the root is inactive, components added to it do not get Awake or OnEnable. That
		// lets their fields be filled from the files first, until SetActive(true) near the end.
		_parent.SetActive (false);
		_parent.AddComponent<Rigidbody> ();
		Rigidbody _prb = _parent.GetComponent<Rigidbody>();
		_model.transform.parent = _parent.transform;
		_wheelModel.transform.parent = _parent.transform;
		// Stays at zero unless parameters.txt has a com_adjust line; it is applied to the
		// Rigidbody only after activation.
		Vector3 comAdjust = Vector3.zero;
		_model.transform.position = Vector3FromString ("0,0,0");
		GameObject wheelHitFL = new GameObject ("WheelHubFL");
		GameObject wheelHitFR = new GameObject ("WheelHubFR");
		GameObject wheelHitBL = new GameObject ("WheelHubBL");
		GameObject wheelHitBR = new GameObject ("WheelHubBR");
		wheelHitFL.transform.parent = _parent.transform;
		wheelHitFR.transform.parent = _parent.transform;
		wheelHitBL.transform.parent = _parent.transform;
		wheelHitBR.transform.parent = _parent.transform;
		wheelHitFL.AddComponent<WheelCollider> ();
		wheelHitFR.AddComponent<WheelCollider> ();
		wheelHitBL.AddComponent<WheelCollider> ();
		wheelHitBR.AddComponent<WheelCollider> ();
		// The loaded wheel model itself becomes the front-left visual, so only three clones are
		// made here for the other hubs.
		GameObject flWheel = (GameObject)GameObject.Instantiate (_wheelModel);
		GameObject blWheel = (GameObject)GameObject.Instantiate (_wheelModel);
		GameObject brWheel = (GameObject)GameObject.Instantiate (_wheelModel);
		// Negating x and z turns the copy half a turn about its vertical axis; this is applied to
		// the visuals placed on the right-hand hubs (flWheel goes on the FR hub).
		flWheel.transform.localScale = new Vector3 (-1, 1, -1);
		brWheel.transform.localScale = new Vector3 (-1, 1, -1); 
		flWheel.transform.parent = _parent.transform;
		blWheel.transform.parent = _parent.transform;
		brWheel.transform.parent = _parent.transform;
		// Filled in the order the *_parameters lines appear in wheels.txt. A hub with no
		// parameters line keeps its WheelCollider but gets no Wheel and is left out of this list.
		List<Wheel> wheelArr = new List<Wheel> ();
		_parent.AddComponent<CarController> ();
		CarController _carController = _parent.GetComponent<CarController> ();

		_carController.advanced = new CarController.Advanced ();
		string[] paramLines = File.ReadAllLines (path + "/parameters.txt");
		// Each line is key=value. Unknown keys are ignored, a repeated key keeps its last value,
		// and a line without '=' throws.
		foreach (string line in paramLines) {
			string _val = line.Split("="[0])[1];
			string _key = line.Split("="[0])[0];
			if(_key == "mass"){
				_prb.mass = Convert.ToSingle(_val);
			}
			if(_key == "drag"){
				_prb.drag = Convert.ToSingle(_val);
			}
			if(_key == "angular_drag"){
				_prb.angularDrag = Convert.ToSingle(_val);
			}
			if(_key == "steer_response_speed"){
				_carController.steeringResponseSpeed = Convert.ToSingle(_val);
			}
			if(_key == "max_steer_angle"){
				_carController.maxSteerAngle = Convert.ToSingle(_val);
			}
			if(_key == "max_speed_steer_angle"){
				_carController.maxSpeedSteerAngle = Convert.ToSingle(_val);
			}
			if(_key == "max_speed_steer_response"){
				_carController.maxSpeedSteerResponse = Convert.ToSingle(_val);
			}
			if(_key == "max_speed"){
				_carController.maxSpeed = Convert.ToSingle(_val);
			}
			if(_key == "max_torque"){
				_carController.maxTorque = Convert.ToSingle(_val);
			}
			if(_key == "min_torque"){
				_carController.minTorque = Convert.ToSingle(_val);
			}
			if(_key == "brake_power"){
				_carController.brakePower = Convert.ToSingle(_val);
			}
			if(_key == "com_adjust"){
				// Only the vertical component can be shifted; for example, com_adjust=-0.3 gives a
				// centre of mass at (0, -0.3, 0).
				comAdjust = new Vector3(0, Convert.ToSingle(_val), 0);
			}
			////////ADVANCED SETTINGS//////////
			if(_key == "burnout_slip_effect"){
				_carController.advanced.burnoutSlipEffect = Convert.ToSingle(_val);
			}
			if(_key == "burnout_tendency"){
				_carController.advanced.burnoutTendency = Convert.ToSingle(_val);
			}
			if(_key == "spinout_slip_effect"){
				_carController.advanced.spinoutSlipEffect = Convert.ToSingle(_val);
			}
			if(_key == "side_slide_effect"){
				_carController.advanced.sideSlideEffect = Convert.ToSingle(_val);
			}
			if(_key == "downforce"){
				_carController.advanced.downForce = Convert.ToSingle(_val);
			}
			if(_key == "num_gears"){
				_carController.advanced.numGears = Convert.ToInt32(_val);
			}
			if(_key == "gear_distribution_bias"){
				_carController.advanced.gearDistributionBias = Convert.ToSingle(_val);
			}
			if(_key == "steering_correction"){
				_carController.advanced.steeringCorrection = Convert.ToSingle(_val);
			}
			if(_key == "opposite_lock_steering_correction"){
				_carController.advanced.oppositeLockSteeringCorrection = Convert.ToSingle(_val);
			}
			if(_key == "reversing_speed_factor"){
				_carController.advanced.reversingSpeedFactor = Convert.ToSingle(_val);
			}
			if(_key == "skid_gear_lock_factor"){
				_carController.advanced.skidGearLockFactor = Convert.ToSingle(_val);
			}
			if(_key == "accel_change_smoothing"){
				_carController.advanced.accelChangeSmoothing = Convert.ToSingle(_val);
			}
			if(_key == "gear_factor_smoothing"){
				_carController.advanced.gearFactorSmoothing = Convert.ToSingle(_val);
			}
			if(_key == "rev_range_boundary"){
				_carController.advanced.revRangeBoundary = Convert.ToSingle(_val);
			}
		}
		_carController.preserveDirectionWhileInAir = true;
		// The second rear pair is always created, then destroyed after the loop unless some bl2 or
		// br2 line was seen.
		bool wheel2exists = false;
		GameObject wheelHitBL2 = new GameObject ("WheelHubBL2");
		GameObject wheelHitBR2 = new GameObject ("WheelHubBR2");
		GameObject blWheel2 = (GameObject)GameObject.Instantiate(_wheelModel);
		GameObject brWheel2 = (GameObject)GameObject.Instantiate(_wheelModel);
		string[] wLines = File.ReadAllLines (path + "/wheels.txt");
		foreach (string wLine in wLines) {
			// Text between the first and second '=' (or to the end of the line). For *_parameters
			// lines this is the whole comma list that WheelColliderFromString reads.
			string value = wLine.Split("="[0])[1];
			// For the second rear pair, the hub line is what adds the WheelCollider. It must come
			// before that wheel's parameters line, which reads the collider with GetComponent.
			if(wLine.StartsWith("bl2_wheelhub=")){
				wheelHitBL2.transform.parent = _parent.transform;
				wheel2exists = true;
				wheelHitBL2.AddComponent<WheelCollider>();
				wheelHitBL2.transform.position = Vector3FromString(value);
				blWheel2.transform.parent = _parent.transform;
				blWheel2.transform.position = wheelHitBL2.transform.position;
			}
			if(wLine.StartsWith("br2_wheelhub=")){
				wheelHitBR2.transform.parent = _parent.transform;
				wheelHitBR2.AddComponent<WheelCollider>();
				wheel2exists = true;
				brWheel2.transform.parent = _parent.transform;
				brWheel2.transform.localScale = new Vector3(-1, 1, -1);
				wheelHitBR2.transform.position = Vector3FromString(value);
				brWheel2.transform.position = wheelHitBR2.transform.position;
			}
			if(wLine.StartsWith("fl_wheelhub=")){
				wheelHitFL.transform.position = Vector3FromString(value);
				// The front-left hub positions the original loaded wheel model rather than a
				// clone.
				_wheelModel.transform.position = wheelHitFL.transform.position;
			}
			if(wLine.StartsWith("fr_wheelhub=")){
				wheelHitFR.transform.position = Vector3FromString(value);
				// The clone named flWheel follows the front-right hub and is the visual given to
				// the FR Wheel below.
				flWheel.transform.position = wheelHitFR.transform.position;
			}
			if(wLine.StartsWith("fr_wheelhub=")){
				wheelHitFR.transform.position = Vector3FromString(value);
				flWheel.transform.position = wheelHitFR.transform.position;
			}
			if(wLine.StartsWith("bl_wheelhub=")){
				wheelHitBL.transform.position = Vector3FromString(value);
				blWheel.transform.position = wheelHitBL.transform.position;
			}
			if(wLine.StartsWith("br_wheelhub=")){
				wheelHitBR.transform.position = Vector3FromString(value);
				brWheel.transform.position = wheelHitBR.transform.position;
			}
			// Each parameters branch configures the hub's collider, adds a Wheel, fills it, and
			// calls StartPublic before adding it to wheelArr. A hub listed twice would get a
			// second Wheel component.
			if(wLine.StartsWith("fl_parameters")){
				WheelCollider wc = wheelHitFL.GetComponent<WheelCollider>();
				WheelColliderFromString(value, ref wc);
				wheelHitFL.AddComponent<Wheel>();
				// Splitting the whole line keeps indices aligned with value, since only field 0
				// carries the "key=" prefix. Field 19 is steerable, 20 powered, 21 particleRate
				// and 22 slideThreshold, so each parameters line needs 23 fields.
				wheelHitFL.GetComponent<Wheel>().powered = Convert.ToBoolean(wLine.Split(","[0])[20]);
				wheelHitFL.GetComponent<Wheel>().steerable = Convert.ToBoolean(wLine.Split(","[0])[19]);
				wheelHitFL.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(wLine.Split(","[0])[22]);
				wheelHitFL.GetComponent<Wheel>().particleRate = Convert.ToSingle(wLine.Split(","[0])[21]);
				wheelHitFL.GetComponent<Wheel>().wheelModel = _wheelModel.transform;
				wheelHitFL.GetComponent<Wheel>().StartPublic();
				wheelArr.Add(wheelHitFL.GetComponent<Wheel>());
			}
			// Only works if a br2_wheelhub line came earlier, since that line adds the
			// WheelCollider fetched here.
			if(wLine.StartsWith("br2_parameters")){
				wheel2exists = true;
				WheelCollider wc = wheelHitBR2.GetComponent<WheelCollider>();
				WheelColliderFromString(value, ref wc);
				wheelHitBR2.AddComponent<Wheel>();
				wheelHitBR2.GetComponent<Wheel>().powered = Convert.ToBoolean(wLine.Split(","[0])[20]);
				wheelHitBR2.GetComponent<Wheel>().steerable = Convert.ToBoolean(wLine.Split(","[0])[19]);
				wheelHitBR2.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(wLine.Split(","[0])[22]);
				wheelHitBR2.GetComponent<Wheel>().particleRate = Convert.ToSingle(wLine.Split(","[0])[21]);
				wheelHitBR2.GetComponent<Wheel>().wheelModel = brWheel2.transform;
				wheelHitBR2.GetComponent<Wheel>().StartPublic();
				wheelArr.Add(wheelHitBR2.GetComponent<Wheel>());
			}
			if(wLine.StartsWith("bl2_parameters")){
				wheel2exists = true;
				WheelCollider wc = wheelHitBL2.GetComponent<WheelCollider>();
				WheelColliderFromString(value, ref wc);
				wheelHitBL2.AddComponent<Wheel>();
				wheelHitBL2.GetComponent<Wheel>().powered = Convert.ToBoolean(wLine.Split(","[0])[20]);
				wheelHitBL2.GetComponent<Wheel>().steerable = Convert.ToBoolean(wLine.Split(","[0])[19]);
				wheelHitBL2.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(wLine.Split(","[0])[22]);
				wheelHitBL2.GetComponent<Wheel>().particleRate = Convert.ToSingle(wLine.Split(","[0])[21]);
				wheelHitBL2.GetComponent<Wheel>().wheelModel = blWheel2.transform;
				wheelHitBL2.GetComponent<Wheel>().StartPublic();
				wheelArr.Add(wheelHitBL2.GetComponent<Wheel>());
			}
			if(wLine.StartsWith("fr_parameters")){
				WheelCollider wc = wheelHitFR.GetComponent<WheelCollider>();
				WheelColliderFromString(value, ref wc);
				wheelHitFR.AddComponent<Wheel>();
				wheelHitFR.GetComponent<Wheel>().powered = Convert.ToBoolean(wLine.Split(","[0])[20]);
				wheelHitFR.GetComponent<Wheel>().steerable = Convert.ToBoolean(wLine.Split(","[0])[19]);
				wheelHitFR.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(wLine.Split(","[0])[22]);
				wheelHitFR.GetComponent<Wheel>().particleRate = Convert.ToSingle(wLine.Split(","[0])[21]);
				wheelHitFR.GetComponent<Wheel>().wheelModel = flWheel.transform;
				wheelHitFR.GetComponent<Wheel>().StartPublic();
				wheelArr.Add(wheelHitFR.GetComponent<Wheel>());
			}
			if(wLine.StartsWith("bl_parameters")){
				WheelCollider wc = wheelHitBL.GetComponent<WheelCollider>();
				WheelColliderFromString(value, ref wc);
				wheelHitBL.AddComponent<Wheel>();
				wheelHitBL.GetComponent<Wheel>().powered = Convert.ToBoolean(wLine.Split(","[0])[20]);
				wheelHitBL.GetComponent<Wheel>().steerable = Convert.ToBoolean(wLine.Split(","[0])[19]);
				wheelHitBL.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(wLine.Split(","[0])[22]);
				wheelHitBL.GetComponent<Wheel>().particleRate = Convert.ToSingle(wLine.Split(","[0])[21]);
				wheelHitBL.GetComponent<Wheel>().wheelModel = blWheel.transform;
				wheelHitBL.GetComponent<Wheel>().StartPublic();
				wheelArr.Add(wheelHitBL.GetComponent<Wheel>());
			}
			if(wLine.StartsWith("br_parameters")){
				WheelCollider wc = wheelHitBR.GetComponent<WheelCollider>();
				WheelColliderFromString(value, ref wc);
				wheelHitBR.AddComponent<Wheel>();
				wheelHitBR.GetComponent<Wheel>().powered = Convert.ToBoolean(wLine.Split(","[0])[20]);
				wheelHitBR.GetComponent<Wheel>().steerable = Convert.ToBoolean(wLine.Split(","[0])[19]);
				wheelHitBR.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(wLine.Split(","[0])[22]);
				wheelHitBR.GetComponent<Wheel>().particleRate = Convert.ToSingle(wLine.Split(","[0])[21]);
				wheelHitBR.GetComponent<Wheel>().wheelModel = brWheel.transform;
				wheelHitBR.GetComponent<Wheel>().StartPublic();
				wheelArr.Add(wheelHitBR.GetComponent<Wheel>());
			}
		}
		if(!wheel2exists){
			// Destroy is reachable without qualification because Globals derives from
			// MonoBehaviour. Unity carries it out at the end of the frame.
			Destroy(wheelHitBL2);
			Destroy(wheelHitBR2);
			Destroy(blWheel2);
			Destroy(brWheel2);
		}
		// CarController receives the wheels in file order, before AwakePublic runs below.
		_carController.wheels = wheelArr.ToArray ();
		_parent.AddComponent<CarUserControl> ();
		if (ai) {
		}
		// Called by hand while the root is still inactive, after wheels and parameters are in
		// place.
		_carController.AwakePublic ();
		_prb.interpolation = RigidbodyInterpolation.Interpolate;
		_prb.collisionDetectionMode = CollisionDetectionMode.Continuous;
		_parent.AddComponent<AudioSource> ();
		// Blocks until engine.wav has loaded; see LoadAudioFile.
		_parent.GetComponent<AudioSource> ().clip = LoadAudioFile (path + "/engine.wav");
		_parent.GetComponent<AudioSource> ().Play ();
		_parent.GetComponent<AudioSource> ().loop = true;
		_parent.GetComponent<AudioSource> ().maxDistance = 50;
		_parent.GetComponent<AudioSource> ().minDistance = 25;
		_parent.AddComponent<MicroCarAudio> ();
		_parent.GetComponent<MicroCarAudio> ().source = _parent.GetComponent<AudioSource> ();
		_parent.GetComponent<MicroCarAudio> ().controller = _carController;
		// A separate child carries the skid loop so it can play alongside the engine source; both
		// are passed to MicroCarAudio.
		GameObject skid = new GameObject ("Skid Source", typeof(AudioSource));
		skid.transform.parent = _parent.transform;
		skid.GetComponent<AudioSource> ().clip = LoadAudioFile (dataPath + "/audio/skid.wav");
		skid.GetComponent<AudioSource> ().Play ();
		skid.GetComponent<AudioSource> ().loop = true;
		skid.GetComponent<AudioSource> ().maxDistance = 60;
		skid.GetComponent<AudioSource> ().minDistance = 35;
		_parent.GetComponent<MicroCarAudio> ().skidSource = skid.GetComponent<AudioSource> ();
		// Activation happens here, after every component is configured, so their Awake and
		// OnEnable run with the file values already set.
		_parent.SetActive (true);
		_prb.centerOfMass = comAdjust;
		// The inertia is captured before the collision boxes are added and written back after the
		// loop, so adding those colliders leaves the body's inertia as it was.
		Vector3 inertiaTensor = _prb.inertiaTensor;
		Quaternion inertiaTensorRotation = _prb.inertiaTensorRotation;
		string[] coLines = File.ReadAllLines (path + "/collision.txt");
		foreach (string line in coLines) {
			GameObject _col = new GameObject("Collider From File");
			_col.transform.parent = _parent.transform;
			_col.AddComponent<BoxCollider>();
			BoxCollider _col_bcol = _col.GetComponent<BoxCollider>();
			// Each collision.txt line is centre x,y,z then size x,y,z. For example,
			// "0,0.2,0,1,0.5,2" gives centre (0, 1.2, 0) through the +1 y offset, and size (1,
			// 0.5, 2).
			_col_bcol.center = Vector3FromString(line);
			float x = Convert.ToSingle(line.Split(","[0])[3]);
			float y = Convert.ToSingle(line.Split(","[0])[4]);
			float z = Convert.ToSingle(line.Split(","[0])[5]);
			_col_bcol.size = new Vector3(x, y, z);
			PhysicMaterial _col_bcol_physicsMat = getTrackMat();
			_col_bcol.material = _col_bcol_physicsMat;
			_col_bcol.sharedMaterial = _col_bcol_physicsMat;
		}
		_prb.inertiaTensor = inertiaTensor;
		_prb.inertiaTensorRotation = inertiaTensorRotation;
		return _parent;
	}

	/// <summary>
	/// Runs in three stages — surfaces from track.txt, boundary colliders from boundaries.txt, and
	/// powerups from powerups.txt — each under its own root object, advancing trackProgress after
	/// each. Lines of one character or less are skipped in every file.
	/// </summary>
	public static void LoadTrack (string trackName) {
		trackProgress = 0;
		string folderPath = dataPath + "/levels/" + trackName;
		//LoadModel
		GameObject bounds = new GameObject("Track Boundaries");
		GameObject surfaces = new GameObject("Track");
		GameObject powerups = new GameObject("Powerups");
		string[] _tmdl_array = File.ReadAllLines (folderPath + "/track.txt");
		foreach (string line in _tmdl_array) {
			if(line.Length > 1){
				string modelName = line.Split (","[0])[0];
				GameObject g = tmdl_load.LoadTML(folderPath + "/" + modelName + ".tml", true, true);
				g.transform.parent = surfaces.transform;
				g.name = modelName;
				Transform tr = g.transform;
				// The line's field 0 names the model, and the rest is placed by
				// SetupTransformFromString, so each line needs at least 10 fields.
				SetupTransformFromString(line, ref tr);
			}
		}
		trackProgress = 40;
		string[] boundariesArray = File.ReadAllLines (folderPath + "/boundaries.txt");
		foreach (string line in boundariesArray) {
			if(line.Length > 1){
				// Boundaries are invisible: the model is loaded only to borrow its mesh for a
				// MeshCollider, then destroyed.
				GameObject meshObject = new GameObject("Bound", typeof(MeshCollider));
				meshObject.transform.parent = bounds.transform;
				string[] fields = line.Split(","[0]);
				string modName = fields[0];
				GameObject model = tmdl_load.LoadTML(folderPath+"/"+modName+".tml", false, false);
				meshObject.GetComponent<MeshCollider>().sharedMesh = model.GetComponent<MeshFilter>().sharedMesh;
				Destroy(model);
				meshObject.GetComponent<MeshCollider>().material = getTrackMat();
				meshObject.GetComponent<MeshCollider>().sharedMaterial = getTrackMat();
				Transform tr = meshObject.transform;
				SetupTransformFromString(line, ref tr);
			}
		}
		trackProgress = 80;
		// Powerup models come from the shared models folder rather than the level folder, and each
		// needs a matching <name>.txt settings file.
		string[] puArray = File.ReadAllLines (folderPath + "/powerups.txt");
		foreach (string line in puArray) {
			if(line.Length > 1){
				string modelName = line.Split (","[0])[0];
				GameObject g = tmdl_load.LoadTML(dataPath + "/models/" + modelName + ".tml", false, true);
				g.transform.parent = powerups.transform;
				g.name = modelName;
				Transform tr = g.transform;
				SetupTransformFromString(line, ref tr);
				g.AddComponent<BoxCollider>();
				g.GetComponent<BoxCollider>().isTrigger = true;
				// Settings are key=value lines. "boundary" sizes the trigger box with no y offset,
				// and "rotate=true" adds RotateObject; other keys are ignored.
				string[] settingLines = File.ReadAllLines(dataPath + "/models/" + modelName + ".txt");
				foreach(string item in settingLines){
					string k = item.Split("="[0])[0];
					string val = item.Split("="[0])[1];
					if(k=="boundary"){
						g.GetComponent<BoxCollider>().size = Vector3FromStringReal(val);
					}
					if(k=="rotate"){
						bool rot = Convert.ToBoolean(val); 
						if(rot){
							g.AddComponent<RotateObject>();
						}
					}
				}
				// Field 10 of the powerup line becomes the object's tag, so these lines need 11
				// fields, and Unity throws if the tag is not defined in the project.
				g.tag = line.Split(","[0])[10]; 
			}
		}
		trackProgress = 100;
	}
}
