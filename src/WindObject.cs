/*
 * Base for things the scene's wind moves. Each frame it works out useWindStrength, its own
 * windStrength scaled by the WindControl's, and can turn itself along the wind, offset by
 * offsetAngle.
 */
using UnityEngine;

public class WindObject : MonoBehaviour
{
    public float windStrength = 1f;
    public bool rotateToWind;
    public float offsetAngle;

    protected float useWindStrength;

    protected virtual void Update()
    {
        if (WindControl.instance)
        {
            useWindStrength = windStrength * WindControl.instance.windStrength;

            if (rotateToWind)
            {
                transform.rotation = Quaternion.Euler(0f, WindControl.instance.transform.eulerAngles.y + offsetAngle, 0f);
            }
        }
        else
        {
            useWindStrength = windStrength;
        }
    }
}
