/*
 * Runs RaceSceneInit and RaceManager through whole races on level1 without real physics. The tests
 * place cars on checkpoints, set wheel-collider flags, send OnTriggerEnter and OnCollisionEnter
 * themselves, and then advance frames. Level1 gives three cars with the player at index 0. A lap
 * is four checkpoints and a race is three laps, so twelve checkpoints finish it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// RaceSceneInit on level1 and circuit0; the test moves the cars and delivers what the physics would.
public class RaceTests
{
	GameObject player;

	public RaceTests() { Scene.Reset(); }

	void StartRace()
	{
		// After 160 frames the countdown is over: at 120 it still shows "1", and by 160 the cars
		// are released.
		player = Scene.Race();
		Scene.Frames(160);
	}

	// Takes car i through its next checkpoints, a frame each.
	void Drive(int car, int checkpoints)
	{
		for (int i = 0; i < checkpoints; i++) {
			// Index 0 is the car's next checkpoint. Placing the car there and running a frame
			// counts one pass and moves the target on to the following checkpoint.
			RaceManager.vehicleTransforms[car].position = RaceManager.GetCheckpointLocation(car, 0);
			Scene.Frames(1);
		}
	}

	bool Drawn(string text) { return Host.gui.Any(c => c.text == text); }

	[Fact]
	public void RaceSpawnsCarsAtSlotsHoldsThemThroughTheCountdownThenReleases()
	{
		player = Scene.Race();
		Vector3[] slots = Globals.GetTrackStartPositions("level1");
		Transform[] cars = RaceManager.vehicleTransforms;
		Assert.Equal(3, cars.Length);
		Assert.Equal(500, RaceManager.reward);
		for (int i = 0; i < 3; i++) {
			Scene.Near(slots[i], cars[i].position);
			CarManager manager = cars[i].GetComponent<CarManager>();
			// Each CarManager's FrontLeft is the car's wheel collider 0.
			Assert.Same(Scene.Collider(cars[i].gameObject, 0), manager.FrontLeft);
		}
		// The third car is an AI driver following path2.
		Assert.Equal(Globals.pathFromFile(Scene.Data + "/levels/level1/races/path2.txt"), cars[2].GetComponent<CarUserControl>().aiCarPath);
		Host.axes["Vertical"] = 1;
		Scene.Frames(120);
		Assert.True(Drawn("1"));
		// During the countdown the player gets no motor torque despite full throttle, and AI car 1
		// has its brake on.
		Assert.Equal(0, Scene.Collider(player, 2).motorTorque);
		Assert.True(Scene.Collider(cars[1].gameObject, 2).brakeTorque > 0);
		Scene.Frames(40);
		Assert.True(Scene.Collider(player, 2).motorTorque > 0);
		Assert.True(Scene.Collider(cars[1].gameObject, 2).motorTorque > 0);
		// After release, both cars drive and the lap readout shows 1/3.
		Assert.True(Drawn("1/3"));
	}

	[Fact]
	public void FreeRoamReleasesAtOnceAndGravityShiftMovesGravityEachFrame()
	{
		Globals.race = string.Empty;
		Globals.gravshift = true;
		Host.axes["Vertical"] = 1;
		player = Scene.Race();
		Vector3 start = new Vector3(0, -9.81f, 0);
		Vector3 last = Physics.gravity;
		for (int i = 0; i < 5; i++) {
			Scene.Frames(1);
			Assert.NotEqual(last, Physics.gravity);
			last = Physics.gravity;
			// With gravshift on, gravity changes every frame. It stays within 45 on x and z and
			// within 2 of the normal -9.81 on y.
			Assert.True(Mathf.Abs(last.x) <= 45 && Mathf.Abs(last.y - start.y) <= 2 && Mathf.Abs(last.z) <= 45);
		}
		// With Globals.race empty, the car is driven from the first frames and RaceManager never
		// becomes ready.
		Assert.True(Scene.Collider(player, 2).motorTorque > 0);
		Assert.False(RaceManager.isReady);
		// Once the main camera's object is destroyed, gravity is back to (0, -9.81, 0) a frame
		// later.
		Object.Destroy(Camera.main.gameObject);
		Scene.Frames(1);
		Assert.Equal(start, Physics.gravity);
	}

	[Fact]
	public void LapsFinalLapAndFinish()
	{
		StartRace();
		// Four checkpoints make one lap, so the readout shows 2/3. Four more start the final lap.
		Drive(0, 4);
		Assert.Equal("2/3", RaceManager.getLapsString(0));
		Assert.False(RaceManager.finalLap(0));
		Drive(0, 4);
		Assert.True(RaceManager.finalLap(0));
		Assert.True(Drawn("3/3"));
		// Car 1 covers all twelve checkpoints first, so the player finishes second. The finish
		// list names the AI as Car 1 and the player as You.
		Drive(1, 12);
		Drive(0, 4);
		Assert.True(RaceManager.raceComplete(0));
		Assert.Equal(2, RaceManager.playerFinishPos);
		Assert.Equal(2, RaceManager.GetPosition(0));
		Assert.Equal("1. Car 1\n2. You\n", RaceManager.racersFinishedAsString);
	}

	[Fact]
	public void PositionsFollowLapsCheckpointsAndDistance()
	{
		StartRace();
		// Laps count first, then checkpoints, then distance. Car 1's lap puts it ahead of car 2's
		// single checkpoint.
		Drive(2, 1);
		Assert.Equal(1, RaceManager.GetPosition(2));
		Drive(1, 4);
		Assert.Equal(1, RaceManager.GetPosition(1));
		Assert.Equal(2, RaceManager.GetPosition(2));
		Assert.Equal(3, RaceManager.GetPosition(0));
		Drive(0, 1);
		// The player and car 2 now both have one checkpoint, so distance to the next checkpoint
		// decides. Moving car 2 to (5,1,5) puts the player ahead, and moving the player to
		// (-10,1,5) drops it back.
		RaceManager.vehicleTransforms[2].position = new Vector3(5, 1, 5);
		Assert.Equal(2, RaceManager.GetPosition(0));
		player.transform.position = new Vector3(-10, 1, 5);
		Assert.Equal(3, RaceManager.GetPosition(0));
	}

	[Theory]
	[InlineData(3, 600)]
	[InlineData(4, 100)]
	public void FinishButtonPaysPickupsAndRewardForTheFirstThreeAndReturns(int place, int money)
	{
		StartRace();
		player.SendMessage("OnTriggerEnter", Host.Find("points100").GetComponent<Collider>());
		Drive(1, 12);
		Drive(2, 12);
		Drive(0, 12);
		// Third place pays the 100 pickup plus the 500 reward, 600 in all. Fourth place pays only
		// the 100. A click at (400,400) hits the button that pays out and requests level "0".
		RaceManager.playerFinishPos = place;
		Assert.Null(Host.requestedLevel);
		Host.click = new Vector2(400, 400);
		Scene.Frames(1);
		Assert.Equal(money, PlayerPrefs.GetInt("money"));
		Assert.Equal("0", Host.requestedLevel);
	}

	[Fact]
	public void FallenCarComesBackAtItsLastCheckpointFacingTheNext()
	{
		StartRace();
		Drive(0, 2);
		// A fall to y -30 should bring the car back at CheckpointLocations[1], the last one it
		// passed, facing -z toward the next.
		player.transform.position = new Vector3(5, -30, 5);
		Scene.Frames(1);
		Scene.Near(RaceManager.CheckpointLocations[1], player.transform.position);
		Scene.Near(new Vector3(0, 0, -1), player.transform.forward);
	}

	[Fact]
	public void DroppedTriggerReturnsTheCarToItsLastGroundASecondLater()
	{
		StartRace();
		// The grounded frame at (0,1,14) is remembered as the last ground, and the later airborne
		// position is not.
		Scene.Collider(player, 0).isGrounded = true;
		player.transform.position = new Vector3(0, 1, 14);
		Scene.Frames(1);
		Scene.Collider(player, 0).isGrounded = false;
		player.transform.position = new Vector3(0, -5, 40);
		GameObject drop = new GameObject("Drop", typeof(BoxCollider));
		drop.tag = "Dropped";
		player.SendMessage("OnTriggerEnter", drop.GetComponent<Collider>());
		// At 45 frames the car is still where it dropped. By 55 it is back at the last ground.
		Scene.Frames(45);
		Scene.Near(new Vector3(0, -5, 40), player.transform.position);
		Scene.Frames(10);
		Scene.Near(new Vector3(0, 1, 14), player.transform.position);
	}

	[Fact]
	public void PickupsCountAfterTheCountdownOnly()
	{
		player = Scene.Race();
		CarManager manager = player.GetComponent<CarManager>();
		GameObject dollar = Host.Find("points100");
		GameObject repair = Host.Find("repair");
		manager.healthPoints = 50;
		player.SendMessage("OnTriggerEnter", dollar.GetComponent<Collider>());
		player.SendMessage("OnTriggerEnter", repair.GetComponent<Collider>());
		// Pickups touched during the countdown are ignored. The same touches after it add 100
		// money, restore health from 50 to 100, destroy both objects and play the money sound.
		Scene.Frames(160);
		Assert.Equal(0, manager.moneyGained);
		Assert.Equal(50, manager.healthPoints);
		player.SendMessage("OnTriggerEnter", dollar.GetComponent<Collider>());
		player.SendMessage("OnTriggerEnter", repair.GetComponent<Collider>());
		Scene.Frames(1);
		Assert.Equal(100, manager.moneyGained);
		Assert.Equal(100, manager.healthPoints);
		Assert.False(dollar);
		Assert.False(repair);
		Assert.Contains("Manager Sound Source: money", Host.sounds);
	}

	[Fact]
	public void HitsOnBoundsCostHealthTurnCriticalAndStopTheCarUntilRepaired()
	{
		StartRace();
		CarManager manager = player.GetComponent<CarManager>();
		GameObject bound = Host.Find("Bound");
		// A hit at speed 6 costs nothing. A hit at 7 takes between 6 and 9 points, so damage
		// starts between those two speeds.
		player.SendMessage("OnCollisionEnter", new Collision { gameObject = bound, relativeVelocity = new Vector3(0, 0, 6) });
		Assert.Equal(100, manager.healthPoints);
		player.SendMessage("OnCollisionEnter", new Collision { gameObject = bound, relativeVelocity = new Vector3(0, 0, 7) });
		Assert.InRange(manager.healthPoints, 91, 94);
		manager.healthPoints = 30;
		player.SendMessage("OnCollisionEnter", new Collision { gameObject = bound, relativeVelocity = new Vector3(0, 0, 20) });
		// At 30 health, a hard hit should draw a GUI element covering the whole screen.
		Scene.Frames(1);
		Assert.Contains(Host.gui, c => c.rect.width == Screen.width && c.rect.height == Screen.height);
		manager.healthPoints = 5;
		Host.axes["Vertical"] = 1;
		player.SendMessage("OnCollisionEnter", new Collision { gameObject = bound, relativeVelocity = new Vector3(0, 0, 20) });
		// At 5 health, a hard hit stops the car for at least 200 frames even with throttle held.
		// By 260 frames, health has been repaired to 100 and torque returns.
		Scene.Frames(200);
		Assert.Equal(0, Scene.Collider(player, 2).motorTorque);
		Scene.Frames(60);
		Assert.Equal(100, manager.healthPoints);
		Assert.True(Scene.Collider(player, 2).motorTorque > 0);
	}
}
