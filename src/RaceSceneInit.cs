/*
 * Builds the race scene once the track is loaded. In multiplayer it spawns one car per Photon
 * player on consecutive start slots, gives each a PhotonView and a network sync component, and
 * hands the camera to the local car. In single player it spawns the player's car, wires sounds,
 * the camera and skid marks, and then either reads the selected race file to set laps, reward and
 * checkpoints and to spawn AI cars, or falls back to roaming. The RaceManager statics are filled
 * before the RaceManager component is added to the camera.
 */
using UnityEngine;

public class RaceSceneInit : MonoBehaviour {

	public Transform skidPrefab;
	public GameObject multiPlayerObject;
	
	/// <summary>
	/// Gives every wheel of the car the same skid trail prefab. This is run for the player and for
	/// each AI car.
	/// </summary>
	void SetupWheels(ref CarController cc){
	   foreach(Wheel w in cc.wheels) {
        w.skidTrailPrefab = skidPrefab;
    	}
	}
	/// <summary>
	/// Zeroes each element in place; an empty array is left unchanged.
	/// </summary>
	public static void FillArray(ref int[] atf){
	  for(int i=0; i < atf.Length ; i++){
	    atf[i] = 0;
	  }
	}

	/// <summary>
	/// Adds a soft-shadowed directional light aimed by Globals.GetTrackLight for the current track
	/// and Globals.tod.
	/// </summary>
	void InitializeLight(){
	    GameObject lightGameObject = new GameObject("Directional Light", typeof(Light));
	    Light lightComp = lightGameObject.GetComponent<Light>();
	    lightComp.type = LightType.Directional;
	    lightComp.shadows = LightShadows.Soft;
	    lightComp.shadowStrength = 0.65f;
	    lightComp.shadowBias = .1f; 
	    lightGameObject.transform.rotation = Quaternion.Euler(Globals.GetTrackLight(Globals.track, Globals.tod));
	}
	void Start () {
		Globals.LoadTrack(Globals.track);
		if(Globals.MULTIPLAYER){
		    if(PhotonNetwork.connected){
		        Vector3[] startPos = Globals.GetTrackStartPositions(Globals.track);
		        float[] startRot = Globals.GetTrackStartRotations(Globals.track);
		        InitializeLight();
		        // x picks the start slot and x+1 becomes the PhotonView ID (0 is no ID), so the
		        // player list order sets the grid. The track needs at least as many start positions
		        // as there are players.
		        int x=0;
		        foreach(PhotonPlayer p in PhotonNetwork.playerList){
		            GameObject current = Globals.LoadVehicle(
		                    System.Convert.ToString(p.customProperties["vehicle"]),
		                    false
		                );
		            current.transform.position = startPos[x];
		            current.transform.rotation = Quaternion.Euler(0,startRot[x],0);
		            // Remote players' cars lose their input component, so only the local car reads
		            // this machine's input.
		            if(!(p.isLocal)){
		                Destroy(current.GetComponent<CarUserControl>());
		            }
		            else{
		                Camera camera = Camera.main;
		                camera.gameObject.AddComponent<camPos>();
		                camera.gameObject.GetComponent<camPos>().follow = current.transform;
		            }
		            current.AddComponent<PhotonView>();
	            	current.AddComponent<MCR_NETWORKCAR>();
		            // With three players, the views get IDs 1, 2 and 3 in playerList order.
		            current.GetComponent<PhotonView>().viewID = x + 1;
		            current.GetComponent<PhotonView>().observed = 
		                current.GetComponent<MCR_NETWORKCAR>();
		            x++;
		        }
		    }
		    else{
		        // Without a connection, it drops back to single-player mode and returns to the
		        // menu scene.
		        Debug.Log("Cannot continue! Lost connection.");
		        Globals.MULTIPLAYER = false;
		        Application.LoadLevel("menu");
		    }
		}
		else{
		    Debug.Log("Loading "+Globals.vehicle);
		    GameObject playerCar = Globals.LoadVehicle(Globals.vehicle, false);
		    Vector3[] startPos = Globals.GetTrackStartPositions(Globals.track);
		    float[] startRot = Globals.GetTrackStartRotations(Globals.track);    
		    playerCar.transform.position = startPos[0];
		    playerCar.transform.rotation = Quaternion.Euler(0,startRot[0],0);
		    InitializeLight();
		    Camera camera1 = Camera.main;
	        camera1.gameObject.AddComponent<camPos>();
	        camera1.gameObject.GetComponent<camPos>().follow = playerCar.transform;
		    playerCar.AddComponent<CarManager>();      
		    // Cash and health sounds share this source, and collisions use the second one, so
		    // collision sounds don't cut the others off.
		    GameObject gob = new GameObject("Manager Sound Source", typeof(AudioSource));
		    gob.GetComponent<AudioSource>().maxDistance = 50.0f;
		    gob.GetComponent<AudioSource>().minDistance = 50.0f;
		    gob.transform.parent = Camera.main.transform;
		    GameObject gob2 = new GameObject("Manager Sound Source 2", typeof(AudioSource));
		    gob2.GetComponent<AudioSource>().maxDistance = 50.0f;
		    gob2.GetComponent<AudioSource>().minDistance = 50.0f;
		    gob2.transform.parent = Camera.main.transform;
		    playerCar.GetComponent<CarManager>().collisionSource = gob2.GetComponent<AudioSource>();
		    playerCar.GetComponent<CarManager>().cashSource = gob.GetComponent<AudioSource>();
		    playerCar.GetComponent<CarManager>().healthSource = gob.GetComponent<AudioSource>();
		    // Wheel 0 is taken as the front-left wheel, and its WheelCollider is handed to the
		    // CarManager.
		    playerCar.GetComponent<CarManager>().FrontLeft = playerCar.GetComponent<CarController>()
		      .wheels[0].gameObject.GetComponent<WheelCollider>();
		    CarController playerCarController = playerCar.GetComponent<CarController>();
		    SetupWheels(ref playerCarController);
		    playerCarController.Immobilize(false, false);
		    // This stays false until the race data below is complete, and it stays false in roam
		    // mode.
		    RaceManager.isReady = false;
		    // An empty race name selects roam mode.
		    if(Globals.race.Length > 0) {
		      string level = Globals.track;
		      Vector3[] check;
		      System.Collections.Generic.List<Transform> starting = 
		                new System.Collections.Generic.List<Transform>();
		      starting.Add(playerCar.transform);
		        //game is set to play races...LOAD THE AI CARS
		      string[]  raceLines = System.IO.File.ReadAllLines
		                    (Globals.dataPath+"/levels/"+level+"/races/"+Globals.race+".txt");

		      // Each line must have the form name=value, and only the text between the first and
		      // second '=' is used. Names other than laps, reward, checkpoints and ai are ignored.
		      foreach (string line in raceLines) {
		        string varName = line.Split('=')[0];
		        string varVal = line.Split('=')[1];
		        if (varName=="laps") {
		          RaceManager.numLaps = System.Convert.ToInt32(varVal);
		        }
		        if (varName == "reward") {
		          RaceManager.reward = System.Convert.ToInt32(varVal);
		        }
		        if (varName == "checkpoints") {
		          check = Globals.pathFromFile(Globals.dataPath+"/levels/"+level+"/races/"+varVal+".txt");
		          RaceManager.CheckpointLocations = check;
		          RaceManager.numberOfCheckpoints = check.Length;
		        }
		        if (varName == "ai") {
		          // The value has the form body,path,slot. For example "sedan,route1,2" loads the
		          // sedan body at start slot 2 and makes it follow the points read from
		          // route1.txt. The slot must fit in a byte and be a valid start position.
		          string[] fields = varVal.Split(',');
		          string body = fields[0];
		          string path = fields[1];
		          int startingspot = System.Convert.ToByte(fields[2]);
		          GameObject ai = Globals.LoadVehicle(body, true);
		          ai.transform.position = startPos[startingspot];
		          ai.transform.rotation = Quaternion.Euler(new Vector3(0,startRot[startingspot],0));
		          Vector3[] destinations = Globals.pathFromFile(Globals.dataPath+"/levels/"+level+"/races/"+path+".txt");
	          	  ai.GetComponent<CarUserControl>().aiCarPath = destinations;
	          	  ai.GetComponent<CarUserControl>().isAICar = true;
		          CarController aCar = ai.GetComponent<CarController>();
		          SetupWheels(ref aCar);
		          ai.AddComponent<CarManager>();
		          ai.GetComponent<CarManager>().aiPlayer = true;
		          ai.GetComponent<CarManager>().FrontLeft = ai.GetComponent<CarController>()
		            .wheels[0].gameObject.GetComponent<WheelCollider>();
		          ai.GetComponent<CarManager>().PublicAwake();
		          GameObject gob3 = new GameObject("AiAdditionalSound");
		          gob3.AddComponent<AudioSource>();
		          AudioSource aiSound = gob3.GetComponent<AudioSource>();
		          aiSound.maxDistance = 30.0f;
		          aiSound.minDistance = 25.0f;
		          gob3.transform.parent = ai.transform;
		          ai.GetComponent<CarManager>().collisionSource = aiSound;
		          ai.GetComponent<CarManager>().cashSource = aiSound;
		          ai.GetComponent<CarManager>().healthSource = aiSound;
		          ai.GetComponent<CarController>().Immobilize(false, false);
		          starting.Add(ai.transform);
		        }
		      }
		      // The list holds the player first and then the AI cars in file order; its count is
		      // set before Init runs.
		      RaceManager.NumberOfCars = starting.Count;
		      RaceManager.Init();
		      RaceManager.vehicleTransforms = starting.ToArray();
		      FillArray(ref RaceManager.CompletedLaps);
		      FillArray(ref RaceManager.CheckpointStates);
		      RaceManager.isReady = true;
		      Screen.showCursor = false;
		      Camera.main.gameObject.AddComponent<RaceManager>();
		    }
		    else {
		    // Roam Mode
		        Debug.Log("Else case wtf & "+Globals.race.Length);
		        playerCarController.Immobilize(true, false);
		        Camera.main.gameObject.AddComponent<RaceManager>();
		    }
		    // This is reached in both race and roam mode, but never in multiplayer.
		    if (Globals.gravshift){
		        Camera.main.gameObject.AddComponent<GravShift>();
		    }
	   	 }
	}
}
