/*
 * A fire lamp variant that, once lit, swings a door hinge open and spins a lid. The base lamp's on
 * state gates Update. The hinge eases to -120 degrees over half a second along a curve and shakes
 * the screen when it arrives, while the lid accelerates up to a capped speed. Turning on also
 * disables the door's collider and plays a sound unless silent.
 */
using UnityEngine;

public class FireFurnace : FireLamp
{
    public Transform hinge;
    Collider hingeCollider;
    public AnimationCurve hingeCurve;
    float hingeTween;
    float hingeAngle = -120f;

    public Transform lid;
    float lidAngle;
    public float maxLidSpeed;
    public float lidAccel;
    float lidSpeed;

    /// <summary>
    /// The empty override means the base lamp's particle handling is never run for a furnace.
    /// </summary>
    protected override void adjustParticles(bool value)
    {
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if (on)
        {
            if (hingeTween < 1)
            {
                // Adding deltaTime times 2 brings the tween from 0 to 1 in half a second, and the
                // shake fires on the frame it crosses 1.
                hingeTween += Time.deltaTime * 2;
                hingeAngle = -120 * hingeCurve.Evaluate(hingeTween);
                hinge.transform.localRotation = Quaternion.Euler(0, hingeAngle, 0);
                if (hingeTween >= 1)
                {
                    ScreenShake.Shake(12,12, 0, gameObject);
                }
            }

            if (lid)
            {
                lidSpeed += lidAccel * Time.deltaTime;
                if (lidSpeed > maxLidSpeed)
                {
                    lidSpeed = maxLidSpeed;
                }
                // lidSpeed is in degrees per frame at 60 fps. Scaling by deltaTime*60 keeps the
                // spin rate the same at other frame rates.
                lidAngle += lidSpeed * Time.deltaTime * 60;
                lid.localRotation = Quaternion.Euler(0, 0, lidAngle);
            }
        }
    }

    protected override void didTurnOn(bool silent = false)
    {
        base.didTurnOn(silent);
        if (!silent)
        {
            SoundEngine.Event("FurnaceActivate", gameObject);
        }
        if (hinge != null)
        {
            Debug.Log("Furnace activated, disable door collider");
            hingeCollider = hinge.gameObject.GetComponentInChildren<Collider>();
            if (hingeCollider)
            {
                hingeCollider.enabled = false;
            }
        }
    }
}
