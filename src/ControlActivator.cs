/*
 * Every physics step, turns on mouseObject while the device style is Unknown (keyboard and mouse)
 * and gamepadObject otherwise, hiding the other one.
 */
using UnityEngine;

public class ControlActivator : MonoBehaviour
{
    public GameObject gamepadObject;
    public GameObject mouseObject;

    void Start()
    {

    }

    void FixedUpdate()
    {
        if (Buttons.GetDeviceType() == InControl.InputDeviceStyle.Unknown)
        {
            mouseObject.SetActive(true);
            gamepadObject.SetActive(false);
        }
        else
        {
            gamepadObject.SetActive(true);
            mouseObject.SetActive(false);
        }
    }
}
