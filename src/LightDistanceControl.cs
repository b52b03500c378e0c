/*
 * Switches its Light off while the camera is farther than maxDistance away and back on when it
 * comes near, so distant lights cost nothing. Subclasses that drive the intensity themselves call
 * checkDistance and then applyIntensity each frame.
 */
using UnityEngine;

public class LightDistanceControl : MonoBehaviour
{
    public float maxDistance = 40f;

    protected Light lightSource;
    float baseIntensity;
    bool inRange = true;

    void Awake()
    {
        lightSource = GetComponent<Light>();
        if (lightSource)
        {
            baseIntensity = lightSource.intensity;
        }
    }

    protected virtual void Update()
    {
        checkDistance();
        applyIntensity(baseIntensity);
    }

    protected void checkDistance()
    {
        // Without a camera controller there is nothing to measure from, so the light stays on.
        if (CameraMovementControl.instance != null)
        {
            Vector3 diff = transform.position - CameraMovementControl.instance.transform.position;
            inRange = diff.sqrMagnitude < maxDistance * maxDistance;
        }
        else
        {
            inRange = true;
        }
    }

    protected void applyIntensity(float intensity)
    {
        if (lightSource)
        {
            lightSource.intensity = intensity;
            lightSource.enabled = inRange && intensity > 0f;
        }
    }
}
