/*
 * Animates a wind-blown plant by giving an Animator the wind direction relative to this object and
 * a strength scaled by the global WindControl and a turbulence factor. Every windTurbulanceFreq
 * seconds a new random turbulence target is picked, and the applied factor eases toward it. When a
 * DynamicBone is present, its damping eases from 1 down to its authored value over
 * dynamicBoneTweenInTime.
 */
using UnityEngine;

public class CardinalWindObject : WindObject
{
    public float minAnimSpeed = 0.9f;
    public float maxAnimSpeed = 1.5f;

    public float windTurbulanceRange;
    public float windTurbulanceFreq;
    float windTurbTimer;
    private float windTurbulanceModifier = 1f;
    public float useWindTurbulanceModifier = 1f;

    Animator anim;

    public float dynamicBoneTweenInTime;
    DynamicBone dBone;
    float dBoneDampTarget;
    float dBoneTween;

    Vector3 windVector;

    private void Start()
    {
        anim = GetComponent<Animator>();
        // A random playback speed for each instance keeps neighbouring plants out of step.
        anim.SetFloat("speed", Random.Range(minAnimSpeed, maxAnimSpeed));
        anim.keepAnimatorControllerStateOnDisable = true;
        dBone = GetComponent<DynamicBone>();
        if (dBone)
        {
            dBoneDampTarget = dBone.m_Damping;
        }
    }

    protected override void Update()
    {
        if (WindControl.instance)
        {
            if (rotateToWind)
            {
                // Wind angle relative to this object's yaw plus offsetAngle; rotating forward by
                // it gives a unit vector whose z and x drive the blend parameters.
                float signedAngle = 180 - WindControl.instance.transform.rotation.eulerAngles.y + transform.eulerAngles.y + offsetAngle;
                windVector = Quaternion.Euler(0f, signedAngle, 0f) * Vector3.forward;
                anim.SetFloat("north_south", windVector.normalized.z);
                anim.SetFloat("east_west", windVector.normalized.x);
            }

            useWindStrength = windStrength * WindControl.instance.windStrength * useWindTurbulanceModifier;
            anim.SetFloat("wind", useWindStrength);
        }
        if (windTurbulanceRange > 0)
        {
            windTurbTimer += Time.deltaTime;
            if (windTurbTimer >= windTurbulanceFreq)
            {
                windTurbTimer = 0f;
                // With min 1 and max 1 − range, the value lands between 1 − range and 1; for
                // example, range 0.3 gives 0.7 to 1.
                windTurbulanceModifier = Random.Range(1f, 1f - windTurbulanceRange);
            }
        }
        // Eases toward the target at a rate of 2 per second, so most of each change lands within
        // about a second.
        useWindTurbulanceModifier = Mathf.Lerp(useWindTurbulanceModifier, windTurbulanceModifier, Time.deltaTime * 2f);

        if(dBone && dynamicBoneTweenInTime > 0f)
        {
            dBoneTween += Time.deltaTime / dynamicBoneTweenInTime;
            // dBoneTween is not clamped, but Mathf.Lerp clamps t, so the damping stays at its
            // target after the tween passes 1.
            dBone.UpdateDampening(Mathf.Lerp(1f, dBoneDampTarget, dBoneTween));
        }
    }
}
