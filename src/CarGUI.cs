using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class CarGUI : MonoBehaviour {
/// <summary>
/// Multiply m/s by 2.237 to get mph. For example, 10 m/s shows as 22 mph.
/// </summary>
private const float MpsToMph = 2.237f; // miles/hr per meter/sec
public CarController car;
string display = "{0:0} mph \nGear: {1:0}/{2:0}\nRevs {3:0%}\nThrottle: {4:0%}\n";
void Update () {
		// display the speed in the gui text element
object[] contents = new object[5]{
	car.CurrentSpeed * MpsToMph,
	car.GearNum + 1,
	car.NumGears,
	car.RevsFactor,
	car.AccelInput
};
guiText.text = string.Format(display, contents);
}

}
