/*
 * Yaws the camera by tweening an angle at a fixed 45° pitch, and separately tweens to arbitrary
 * Euler rotations. Rotate, RotateLeft and RotateRight restart the yaw tween from the current
 * angle. RotateTo and Reset start the Euler tween, which Update runs after the yaw step, so it
 * wins while both are active. Static overrides set yaw and pitch directly for as long as they are
 * called each frame.
 */
using UnityEngine;

public class CameraRotationControl : MonoBehaviour
{
    public static CameraRotationControl instance;

    public AnimationCurve tweenCurve;

    public float rotationTime = 1f;

    /// <summary>
    /// Both tweens start finished, so the authored local rotation is kept until a rotation is
    /// requested.
    /// </summary>
    private float tween = 1f;
    private float eulerTween = 1f;

    private float rotationSpeedMultiplier = 1f;
    private float angle;

    private float trackOffset;

    private Quaternion baseLocalRotation;
    private Quaternion storedRotation;

    private float startAngle;
    private float endAngle;

    private bool buttonDown;

    private Quaternion eulerTarget;
    private Quaternion eulerStart;
    private float eulerTime;
    private bool tweenEuler;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Start()
    {
        baseLocalRotation = transform.localRotation;
        storedRotation = baseLocalRotation;
    }

    public void RotateLeft()
    {
        Debug.Log("CamLeft");
        startAngle = angle;
        endAngle = 90f;
        tween = 0f;
    }

    public void RotateRight()
    {
        Debug.Log("CamRight");
        startAngle = angle;
        endAngle = 0f;
        tween = 0f;
    }

    public bool Rotate(float a, float speed = 1f)
    {
        // A difference of 0.1° or less starts nothing and returns false.
        bool rotates = Mathf.Abs(angle - a) > 0.1f;
        if (rotates)
        {
            // The multiplier persists, so later RotateLeft and RotateRight calls run at whatever
            // speed the last Rotate set.
            rotationSpeedMultiplier = speed;
            startAngle = angle;
            endAngle = a;
            tween = 0f;
        }
        return rotates;
    }

    static float angleOverride;
    static float heightOverride = 45f;
    static bool lockRotationControl;

    private void Update()
    {
        if (!lockRotationControl)
        {
            if (tween < 1)
            {
                // rotationTime 1 with multiplier 2 completes in 0.5 s; tweenCurve reshapes the 0
                // to 1 progress.
                tween += Time.deltaTime / rotationTime * rotationSpeedMultiplier;
                if (tween >= 1f)
                {
                    tween = 1.0f;
                    // The rotation held when the yaw tween ends is what Reset returns to.
                    storedRotation = Quaternion.Euler(45, startAngle + (endAngle - startAngle) * tweenCurve.Evaluate(1f), 0);
                }

                angle = startAngle + (endAngle - startAngle) * tweenCurve.Evaluate(tween);
                transform.localRotation = Quaternion.Euler(45, angle, 0);
            }
        }
        else
        {
            transform.localRotation = Quaternion.Euler(heightOverride, angleOverride, 0);
        }

        if (eulerTween < 1)
        {
            // An eulerTime of 0 makes the step infinite, which is clamped to 1, so the rotation
            // jumps at once.
            eulerTween += Time.deltaTime / eulerTime;
            if (eulerTween > 1)
            {
                eulerTween = 1;
            }
            transform.localRotation = Quaternion.Lerp(eulerStart, eulerTarget, tweenCurve.Evaluate(eulerTween));
        }

        // The lock lasts one Update, so OverrideRotation must be called every frame. Once calls
        // stop, pitch returns to 45 and yaw tweens from angleOverride to 0 over rotationTime.
        if (lockRotationControl)
        {

            lockRotationControl = false;
            startAngle = angleOverride;
            endAngle = 0;
            tween = 0f;
        }
    }

    public void RotateTo(Vector3 euler, float t)
    {
        eulerStart = transform.localRotation;
        eulerTime = t;
        eulerTarget = Quaternion.Euler(euler);
        tweenEuler = false;
        eulerTween = 0;
    }

    public void Reset(float t)
    {
        RotateTo(storedRotation.eulerAngles, t);
    }


    private void updateOffset()
    {
        if (PlayerGlobal.instance)
        {
            float dist = -1f;
            Vector3 p1 = transform.position - PlayerGlobal.instance.transform.position;
            trackOffset += (p1.x * dist - trackOffset) * Time.deltaTime * 4f;
        }
    }

    /// <summary>
    /// LerpAngle eases the stored yaw toward r the shorter way round, closing Time.deltaTime *
    /// lerpSpeed of the gap per call.
    /// </summary>
    public static void OverrideRotation(float r, float lerpSpeed = 1f)
    {
        lockRotationControl = true;
        angleOverride = Mathf.LerpAngle(angleOverride, r, Time.deltaTime * lerpSpeed);
    }

    /// <summary>
    /// Applied only while OverrideRotation keeps the lock set.
    /// </summary>
    public static void OverrideHeight(float r, float lerpSpeed = 1f)
    {
        heightOverride = Mathf.Lerp(heightOverride, r, Time.deltaTime * lerpSpeed);
    }

    public void StopOverride()
    {
    }

    /// <summary>
    /// True while either the yaw tween or the Euler tween is still running.
    /// </summary>
    public bool IsRotating()
    {
        return tween < 1f || eulerTween < 1f;
    }
}
