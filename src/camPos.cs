using UnityEngine;

public class camPos : MonoBehaviour {
    public Transform follow;

    // Update is called once per frame
    private void Update() {
        // Without a target the camera stays put; otherwise it keeps a fixed (22, 15, 20) offset.
        if (follow) {
            transform.position = new Vector3(follow.position.x + 22, follow.position.y + 15, follow.position.z + 20);
        }
    }
}
