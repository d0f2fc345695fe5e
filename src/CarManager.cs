/*
 * Runs a car's HUD, health, pickups and recovery. Awake calls PublicAwake to load textures and
 * sounds and record the start position. OnGUI draws the HUD only for non-AI cars, including a
 * finish panel whose button banks money and loads scene 0. Update rights a stuck car, respawns it
 * after a long fall and finishes a timed repair, while trigger and collision callbacks change
 * money and health.
 */
using UnityEngine;
using System.Collections;

public class CarManager : MonoBehaviour
{
	// Cash
	public float 			moneyGained 					= 0f;
	public AudioClip 		cashSound;
	public AudioSource 		cashSource;

	// Collision
	public AudioSource 	collisionSource;
	public AudioClip 	lightHit;
	public AudioClip 	hardHit;


	/// <summary>
	/// Health bar width is healthPoints / maxHealth * 75, so 50 points draws 37.5 pixels.
	/// </summary>
	private float 			maxHealth 						= 100;
	public float 			healthPoints 					= 100;

	public Texture2D 		topBarTexture;
	public Texture2D 		healthTexture;

	// Health
	public AudioClip 		healthSound;
	public AudioSource 		healthSource;
	/// <summary>
	/// Seconds a wrecked car waits, counted by repairCounter while doRepair is set, before health
	/// is restored.
	/// </summary>
	private float 			repairTime						= 5;
	private float 			repairCounter;

	// GUI Blink Stuff
	private float 			GUIBlinkCount 					= 0;
	private float 			GUIBlinkSpeed 					= 30;
	private float			GUIBlinkFlip 					= 30;
	private bool 			GUIBlink 						= true;
	private bool 			CriticalDamage					= false;
	private Texture2D 		warn;
	private Texture2D 		dead;
	public Texture2D		speedbg;
	public Texture2D 		finishTex;
	public	Texture2D 		healthTextureOff;
	public Texture2D 		guiCenter;
	public Texture2D 		guiBG;

	// Flags
	public Texture2D 		greenFlag;
	public Texture2D 		whiteFlag;
	public Texture2D 		checkFlag;
	public Texture2D 		drawFlag;

	// Info Wheel
	private Texture2D 		infotex;

	/// <summary>
	/// Captured in PublicAwake and used as the baseline for the fall check in Update.
	/// </summary>
	private Vector3 		startPos;

	public WheelCollider 	FrontLeft;
	private float 			downTime;
	private bool 			down;
	/// <summary>
	/// Last position where the front-left wheel was grounded; Fell moves the car back here.
	/// </summary>
	public Vector3 			curPos;
	private bool 			gotPos;
	/// <summary>
	/// When set, OnGUI draws nothing for this car.
	/// </summary>
	public bool 			aiPlayer;
	/// <summary>
	/// Set when health reaches zero; Update then counts repairTime before restoring the car.
	/// </summary>
	private bool 			doRepair;

	// START
	public void PublicAwake ()
	{
		healthTexture 		= TextureCache.Get (Globals.dataPath + "/hud/HealthBar.tga");
		healthTextureOff 	= TextureCache.Get (Globals.dataPath + "/hud/HealthBarOff.tga");

		warn 				= TextureCache.Get (Globals.dataPath + "/hud/Warning.tga");
		dead 				= TextureCache.Get (Globals.dataPath + "/hud/Penalty.tga");

		guiCenter 			= TextureCache.Get (Globals.dataPath + "/hud/Info_Center.tga");
		guiBG 				= TextureCache.Get (Globals.dataPath + "/hud/Info_Background.tga");

		greenFlag 			= TextureCache.Get (Globals.dataPath + "/hud/Flag_Green.tga");
		whiteFlag 			= TextureCache.Get (Globals.dataPath + "/hud/Flag_White.tga");
		checkFlag 			= TextureCache.Get (Globals.dataPath + "/hud/Flag_Checker.tga");
		drawFlag 			= greenFlag;

		topBarTexture 		= TextureCache.Get (Globals.dataPath + "/hud/TopBar.tga");
		finishTex 			= TextureCache.Get (Globals.dataPath + "/hud/Complete.tga");

		cashSound 			= Globals.LoadAudioFile (Globals.dataPath + "/audio/money.wav",true);
		healthSound 		= Globals.LoadAudioFile (Globals.dataPath + "/audio/repair.wav",true);
		lightHit 			= Globals.LoadAudioFile (Globals.dataPath + "/audio/crash_light.wav",true);
		hardHit 			= Globals.LoadAudioFile (Globals.dataPath + "/audio/crash_hard.wav",true);

		startPos 		    = transform.position;
	}

	void Awake ()
	{
		PublicAwake ();
	}

	// GUI
	void OnGUI()
	{
		if (!aiPlayer) 
		{
			// Racer index 0 is the one whose finish state, laps and position the HUD shows.
			if (RaceManager.isReady && RaceManager.raceComplete (0)) 
			{
				drawFlag = checkFlag;

				Screen.showCursor = true;
				GUI.skin.label.fontSize = 12;

				GUI.DrawTexture (new Rect (Screen.width/2 - 128, Screen.height/2 - 128, 256, 256),
				                 finishTex);

				GUI.Label (new Rect (Screen.width/2-128+9, Screen.height/2-128+38, 256-18, 256-76),
				           RaceManager.racersFinishedAsString + "\n\nExtra money:" + moneyGained);

				// An invisible button over the finish panel. It adds the rounded pickup money,
				// plus RaceManager.reward for positions under 4, to the stored "money" value. For
				// example, 300 gained at position 2 adds 300 + reward.
				if (GUI.Button (new Rect (Screen.width/2-128+42, Screen.height/2-128+222, 175, 29), string.Empty, GUIStyle.none)) 
				{
					int pos = RaceManager.playerFinishPos;
					int money = PlayerPrefs.GetInt ("money");
					money += System.Convert.ToInt32 (moneyGained);
					
					if (pos < 4) 
					{
						money += RaceManager.reward;
					}
					
					PlayerPrefs.SetInt ("money", money);
					Application.LoadLevel (0);
				}
			}

			GUI.DrawTexture (new Rect (0, 0, Screen.width, 15), topBarTexture, ScaleMode.StretchToFill, false);
			GUI.DrawTexture (new Rect (1, 1.5f, 75, 8), healthTextureOff, ScaleMode.StretchToFill, true);
			GUI.DrawTexture (new Rect (1, 1.5f, (healthPoints / maxHealth) * 75, 8), healthTexture, ScaleMode.StretchToFill, true);
			
			// Flags
			GUI.DrawTexture (new Rect (Screen.width - 9, 1.5f, 8, 8), drawFlag, ScaleMode.StretchToFill, true);

			// Info
			for (int i=0; i<Screen.width; i+=guiBG.width) 
			{
				GUI.DrawTexture (new Rect (i, Screen.height - guiBG.height, guiBG.width, guiBG.height), guiBG, ScaleMode.StretchToFill, true);
			}

			// The centre panel is bottom-aligned, and the speed, lap and position labels are
			// placed at fixed offsets from it.
			Rect center = new Rect (Screen.width/2 - guiCenter.width/2, Screen.height - guiCenter.height, 
			                        guiCenter.width, guiCenter.height);
			GUI.DrawTexture (center, guiCenter, ScaleMode.StretchToFill, true);

			// Speed
			GUI.skin.label.fontSize = 14;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;

			// The speed figure is the velocity magnitude doubled and rounded. For example, 12.3
			// becomes 24.6, shown as 25.
			float speed = rigidbody.velocity.magnitude;
			speed *= 2;
			speed = Mathf.RoundToInt (speed);
			GUI.Label (new Rect (center.x+154, center.y+79, 36, 26), string.Empty+speed);

			if (RaceManager.isReady) 
			{
				GUI.Label (new Rect (center.x+238, center.y+79, 36, 26), string.Empty+RaceManager.getLapsString(0));
				GUI.Label (new Rect (center.x+323, center.y+79, 36, 26), string.Empty+RaceManager.GetPosition(0));

				if (RaceManager.finalLap (0))
					drawFlag = whiteFlag;
			}

			// Critical
			if (CriticalDamage) 
			{
				if (GUIBlink) 
				{
					if (healthPoints > 0)
						GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), 
						                 warn, ScaleMode.ScaleToFit);
					else
						GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), 
						                 dead, ScaleMode.ScaleToFit);
				}
				
				// Blink timing only advances while damage is critical.
				GUIBlinkCount += GUIBlinkSpeed * Time.deltaTime;
				if (GUIBlinkCount >= GUIBlinkFlip) 
				{
					GUIBlinkCount = 0;
					GUIBlink = (GUIBlink==false);
				}
			}
		}
	}
	
	void Update ()
	{
		// Time accumulates only while down is set, so the car is righted after it stays airborne
		// and nearly still for over a second; touching the ground clears it.
		if (down)
			downTime += Time.deltaTime;
		// Righting is only considered while the front-left wheel is off the ground.
		if (!FrontLeft.isGrounded) 
		{
			if (rigidbody.velocity.magnitude < 0.75f)
			{
				down = true;
				
				if (downTime > 1.0f) 
				{
					// Undo rotation
					transform.rotation = Quaternion.Euler (0,
					                                      transform.rotation.eulerAngles.y,
					                                      0
					                                      );
					
					down = false;
					downTime = 0.0f;
				}
			}
		}
		
		// Falling more than 25 units below the start triggers a respawn. For example, a start y of
		// 10 respawns below -15.
		if (transform.position.y < startPos.y-25) 
		{
			if (RaceManager.isReady) 
			{
				transform.position = RaceManager.GetCheckpointLocation(0, -1);
				// The car looks from checkpoint 0 toward checkpoint -1 and is then turned 180
				// degrees, so it faces toward checkpoint 0.
				transform.rotation = Quaternion.LookRotation (RaceManager.GetCheckpointLocation (0, -1)
				                                              - RaceManager.GetCheckpointLocation (0, 0));
				transform.Rotate (new Vector3 (0, 180, 0));
				
			} 
			else 
			{
				// With no race ready, the car is sent to the world origin.
				transform.position = Vector3.zero;
			}			
		}
		
		if (doRepair) 
		{
			repairCounter += Time.deltaTime;
			// After 5 seconds the car gets full health and makes the same Immobilize(true, false)
			// call as a Health pickup.
			if (repairCounter >= repairTime) 
			{
				repairCounter = 0;
				doRepair = false;
				healthPoints = maxHealth;
				CriticalDamage = false;
				gameObject.GetComponent<CarController>().Immobilize (true,false);
			}
		}
		
		// Grounded frames refresh curPos and clear the righting timer.
		if (FrontLeft.isGrounded) 
		{
			curPos = transform.position;
			gotPos = true;
			down = false;
			downTime = 0.0f;
		}
	}
	
	/// <summary>
	/// Waits one second, then moves the car to curPos. Grounded frames during the wait can still
	/// change curPos.
	/// </summary>
	IEnumerator Fell()
	{
		yield return new WaitForSeconds(1);
		
		transform.position = curPos;
		gotPos = false;
	}

	// COLLECTION Money and Repair	
	void OnTriggerEnter (Collider other)
	{
		// This is equivalent to !(isReady && countDown): pickups work except during a ready race's
		// countdown.
		if ((!RaceManager.countDown && RaceManager.isReady)||(!RaceManager.isReady))
		{
			if (other.gameObject.CompareTag ("Dollar")) 
			{
				moneyGained += 100;
				cashSource.audio.PlayOneShot (cashSound);
				Destroy (other.gameObject);
			}
			
			if (other.gameObject.CompareTag ("Health"))
			{
				healthPoints = maxHealth;
				CriticalDamage = false;
				healthSource.audio.PlayOneShot (healthSound);
				
				Destroy(other.gameObject);
				
				gameObject.GetComponent<CarController>().Immobilize (true,false);
			}
		}
		
		// Dropped triggers are handled even during the countdown.
		if (other.gameObject.CompareTag ("Dropped"))
		{
			StartCoroutine (Fell ());
		}
	}
	
	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.name == "Bound") 
		{
			// Only hits on objects named "Bound" faster than 6 do damage. The integer Random.Range
			// takes 6 to 9 points, so 30 health hit for 8 leaves 22, which is critical.
			if (collision.relativeVelocity.magnitude > 6) 
			{
				healthPoints -= Random.Range (6, 10);
				
				if (healthPoints <= 25) 
					CriticalDamage = true;
				
				// At zero health the car is immobilized and the repair timer starts; further hits
				// keep doRepair set.
				if (healthPoints <= 0) 
				{
					gameObject.GetComponent<CarController>().Immobilize (false,false);
					doRepair = true;
				}
				
				// Impacts faster than 16 play the hard crash sound.
				if (collision.relativeVelocity.magnitude > 16) 
				{
					collisionSource.PlayOneShot (hardHit);
				} 
				else 
				{
					collisionSource.PlayOneShot (lightHit);
				}
			}
		}
	}
}
