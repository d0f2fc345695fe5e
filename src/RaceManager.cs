using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the race: the countdown, each car's checkpoints and laps, positions and the finishing
/// order. RaceSceneInit fills the static state; car 0 is the player. In free roam isReady stays
/// false and nothing happens.
/// </summary>
public class RaceManager : MonoBehaviour {
	public static bool isReady;
	public static bool countDown;
	public static int numLaps;
	public static Vector3[] CheckpointLocations;
	public static int numberOfCheckpoints;
	public static int NumberOfCars;
	public static Transform[] vehicleTransforms;
	public static int[] CompletedLaps;
	public static int[] CheckpointStates;
	public static int reward;
	public static string racersFinishedAsString = string.Empty;
	public static int playerFinishPos;

	// A car within this distance of its next checkpoint has passed it.
	private const float checkpointReach = 10;
	private const float countDownTime = 3;

	private static List<int> finishOrder = new List<int>();
	private static float countDownLeft;

	public static void Init () {
		CompletedLaps = new int[NumberOfCars];
		CheckpointStates = new int[NumberOfCars];
		finishOrder.Clear();
		racersFinishedAsString = string.Empty;
		playerFinishPos = 0;
		countDown = true;
		countDownLeft = countDownTime;
	}

	void Update () {
		if (!isReady) {
			return;
		}
		if (countDown) {
			countDownLeft -= Time.deltaTime;
			if (countDownLeft <= 0) {
				// The cars were held at the start; now they go.
				countDown = false;
				foreach (Transform car in vehicleTransforms) {
					car.GetComponent<CarController>().Immobilize(true, false);
				}
			}
			return;
		}
		for (int i = 0; i < NumberOfCars; i++) {
			if (raceComplete(i)) {
				continue;
			}
			if (Vector3.Distance(vehicleTransforms[i].position, GetCheckpointLocation(i, 0)) < checkpointReach) {
				CheckpointStates[i]++;
				if (CheckpointStates[i] == numberOfCheckpoints) {
					CheckpointStates[i] = 0;
					CompletedLaps[i]++;
					if (CompletedLaps[i] == numLaps) {
						finishOrder.Add(i);
						racersFinishedAsString += finishOrder.Count + ". " + (i == 0 ? "You" : "Car " + i) + "\n";
						if (i == 0) {
							playerFinishPos = finishOrder.Count;
						}
					}
				}
			}
		}
	}

	void OnGUI () {
		if (isReady && countDown) {
			GUI.Label(new Rect(Screen.width / 2 - 32, Screen.height / 2 - 32, 64, 64), string.Empty + Mathf.CeilToInt(countDownLeft));
		}
	}

	public static bool raceComplete (int car) {
		return finishOrder.Contains(car);
	}

	public static bool finalLap (int car) {
		return CompletedLaps[car] == numLaps - 1;
	}

	public static string getLapsString (int car) {
		return Mathf.Min(CompletedLaps[car] + 1, numLaps) + "/" + numLaps;
	}

	/// <summary>
	/// Offset 0 is the car's next checkpoint, -1 the last one it passed; the index wraps round.
	/// </summary>
	public static Vector3 GetCheckpointLocation (int car, int offset) {
		int n = numberOfCheckpoints;
		return CheckpointLocations[((CheckpointStates[car] + offset) % n + n) % n];
	}

	/// <summary>
	/// Finished cars by finishing order, then the others by laps, checkpoints and distance to
	/// their next checkpoint.
	/// </summary>
	public static int GetPosition (int car) {
		if (raceComplete(car)) {
			return finishOrder.IndexOf(car) + 1;
		}
		int position = finishOrder.Count + 1;
		for (int other = 0; other < NumberOfCars; other++) {
			if (other != car && !raceComplete(other) && Ahead(other, car)) {
				position++;
			}
		}
		return position;
	}

	private static bool Ahead (int a, int b) {
		if (CompletedLaps[a] != CompletedLaps[b]) {
			return CompletedLaps[a] > CompletedLaps[b];
		}
		if (CheckpointStates[a] != CheckpointStates[b]) {
			return CheckpointStates[a] > CheckpointStates[b];
		}
		return Vector3.Distance(vehicleTransforms[a].position, GetCheckpointLocation(a, 0))
			< Vector3.Distance(vehicleTransforms[b].position, GetCheckpointLocation(b, 0));
	}
}
