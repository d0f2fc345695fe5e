/*
 * Shows a vehicle's box colliders for debugging. Start loads the vehicle named in Globals.vehicle,
 * immobilizes it at (0,2,0) and parents a visible cube over each box collider. Update orbits the
 * main camera around the car with the arrow keys, and Escape loads scene 0.
 */
using UnityEngine;

public class VehicleDebugInit : MonoBehaviour {
    private GameObject car;

    // Use this for initialization
    private void Start() {
        Debug.Log("Loading vehicle " + Globals.vehicle);
        car = Globals.LoadVehicle(Globals.vehicle, false);

        car.GetComponent<CarController>().Immobilize(false, true);

        car.transform.position = new Vector3(0, 2, 0);

        foreach (var box in car.GetComponentsInChildren<BoxCollider>()) {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cube's own collider is removed so that only the car's colliders take part in
            // physics.
            Destroy(cube.GetComponent<BoxCollider>());
            cube.transform.parent = car.transform;
            // TransformPoint turns the collider's local center into a world position; the cube's
            // scale is then set to twice the collider size.
            cube.transform.position = box.transform.TransformPoint(box.center);
            cube.transform.localScale = new Vector3(box.size.x * 2, box.size.y * 2, box.size.z * 2);
        }
    }

    private void GUITitledBox(Rect boxrect, string content) {
        GUI.Box(boxrect, "");
        GUI.Label(new Rect(boxrect.x, boxrect.y, boxrect.width, 32), content);
    }

    private void OnGUI() {
        GUITitledBox(new Rect(0, 0, 256, 256), "Collision Debug");
    }

    private void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Application.LoadLevel(0);
        }

        if (Input.GetKey(KeyCode.LeftArrow)) {
            // Turns a quarter degree per frame while the key is held, so the orbit speed depends
            // on frame rate.
            Camera.main.gameObject.transform.RotateAround(car.transform.position, Vector3.up, -0.25f);
        }

        if (Input.GetKey(KeyCode.RightArrow)) {
            Camera.main.gameObject.transform.RotateAround(car.transform.position, Vector3.up, 0.25f);
        }
    }
}
