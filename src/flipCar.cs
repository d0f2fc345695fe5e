/*
 * Pressing F zeroes the object's roll while keeping its pitch and heading, righting a tipped car.
 */
using UnityEngine;

public class flipCar : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0.0f);
        }
    }
}
