using UnityEngine;

/// <summary>
/// Observed by the car's PhotonView: the sender writes its car's position, rotation and velocity,
/// and the others put what they read on their copy of the car.
/// </summary>
public class MCR_NETWORKCAR : MonoBehaviour {

	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(rigidbody.velocity);
		} else {
			transform.position = (Vector3)stream.ReceiveNext();
			transform.rotation = (Quaternion)stream.ReceiveNext();
			rigidbody.velocity = (Vector3)stream.ReceiveNext();
		}
	}
}
