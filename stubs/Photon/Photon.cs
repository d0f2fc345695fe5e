// Stand-in for Photon Unity Networking and the Photon cloud, a game's networking service that is
// not rebuilt here. It holds what the game calls, set by the host, and sends nothing anywhere.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
	public static bool connected;
	public static PhotonPlayer[] playerList = new PhotonPlayer[0];
}

public class PhotonPlayer
{
	public Hashtable customProperties = new Hashtable();
	public bool isLocal;

	public PhotonPlayer(bool isLocal) { this.isLocal = isLocal; }
}

public class PhotonView : MonoBehaviour
{
	public int viewID;
	public Component observed;
}

// The values that a view's observed component writes, or reads back in the same order.
public class PhotonStream
{
	List<object> data;
	int next;
	public bool isWriting;

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		data = new List<object>(incomingData ?? new object[0]);
	}

	public void SendNext(object value) { data.Add(value); }
	public object ReceiveNext() { return data[next++]; }
	public object[] ToArray() { return data.ToArray(); }
}

public class PhotonMessageInfo { }
