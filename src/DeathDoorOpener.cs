/*
 * When the scene starts, sets the ambient light to black, turns off the listed lights, turns on
 * its own child light, shakes the screen and sets chromatic aberration to full.
 */
using UnityEngine;

public class DeathDoorOpener : MonoBehaviour
{
    Color baseAmbient;

    public Light[] lights;
    Light thisLight;

    void Start()
    {
        baseAmbient = RenderSettings.ambientLight;
        thisLight = GetComponentInChildren<Light>();
        // The child light starts off and is turned on only by Trigger.
        if (thisLight)
            thisLight.enabled = false;

        Trigger();
    }

    public void Trigger()
    {
        RenderSettings.ambientLight = Color.black;
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].enabled = false;
        }

        if (thisLight)
            thisLight.enabled = true;

        ScreenShake.ShakeXY(4f, 20f, 20);
        PostprocessingControl.instance.SetChromatic(true);
        PostprocessingControl.instance.SetChromaticValue(1f);
    }
}
