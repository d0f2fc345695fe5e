/*
 * Runs the multiplayer setup through Scene.Race, with Globals.MULTIPLAYER on and PhotonNetwork set
 * up as a connected room of two players who both chose the truck. The tests expect the player
 * built with true to be the one driven locally.
 */
using UnityEngine;
using Xunit;

// RaceSceneInit's multiplayer path, with the Photon stand-in set as a connected room would be.
public class MultiplayerTests
{
	public MultiplayerTests()
	{
		Scene.Reset();
		Globals.MULTIPLAYER = true;
		PhotonNetwork.connected = true;
		PhotonNetwork.playerList = new[] { new PhotonPlayer(false), new PhotonPlayer(true) };
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			p.customProperties["vehicle"] = "truck";
	}

	GameObject[] Cars()
	{
		Scene.Race();
		// Cars are picked out from the other root objects by their PhotonView.
		return System.Array.FindAll(Host.Roots(), g => g.GetComponent<PhotonView>() != null);
	}

	[Fact]
	public void EachPlayerGetsACarAtItsSlotAndOnlyTheLocalOneIsDriven()
	{
		GameObject[] cars = Cars();
		Vector3[] slots = Globals.GetTrackStartPositions("level1");
		Assert.Equal(2, cars.Length);
		for (int i = 0; i < 2; i++) {
			Scene.Near(slots[i], cars[i].transform.position);
			PhotonView view = cars[i].GetComponent<PhotonView>();
			// View IDs are expected to count from 1 in player-list order, and each view observes
			// its car's MCR_NETWORKCAR.
			Assert.Equal(i + 1, view.viewID);
			Assert.Same(cars[i].GetComponent<MCR_NETWORKCAR>(), view.observed);
		}
		Assert.Null(cars[0].GetComponent<CarUserControl>());
		Assert.NotNull(cars[1].GetComponent<CarUserControl>());
		Assert.Same(cars[1].transform, Camera.main.GetComponent<camPos>().follow);
	}

	[Fact]
	public void NotConnectedGoesBackToTheMenu()
	{
		// Without a connection, no cars spawn, MULTIPLAYER is cleared and the menu level is
		// requested.
		PhotonNetwork.connected = false;
		Assert.Empty(Cars());
		Assert.False(Globals.MULTIPLAYER);
		Assert.Equal("menu", Host.requestedLevel);
	}

	[Fact]
	public void ReadingAnotherCarsStreamPutsItsStateOnThisCar()
	{
		GameObject[] cars = Cars();
		cars[0].transform.position = new Vector3(4, 2, 9);
		cars[0].transform.rotation = Quaternion.Euler(0, 45, 0);
		cars[0].rigidbody.velocity = new Vector3(1, 0, 3);
		// Car 0's state is written to a stream and the bytes are read into car 1, which must then
		// take on the position, heading and velocity.
		PhotonStream write = new PhotonStream(true, null);
		cars[0].GetComponent<MCR_NETWORKCAR>().OnPhotonSerializeView(write, new PhotonMessageInfo());
		cars[1].GetComponent<MCR_NETWORKCAR>().OnPhotonSerializeView(new PhotonStream(false, write.ToArray()), new PhotonMessageInfo());
		Scene.Near(new Vector3(4, 2, 9), cars[1].transform.position);
		Assert.Equal(45, cars[1].transform.eulerAngles.y, 3);
		Assert.Equal(new Vector3(1, 0, 3), cars[1].rigidbody.velocity);
	}
}
