/*
 * Moves the camera towards a focus transform and ramps the strength of the
 * CameraFocusObjectLimited on the same object. Strength rises while a focus is set and falls after
 * it is cleared. tween moves between 0 and 1 over maxTime seconds in either direction, and curve
 * maps it to the strength. SetFocus(null) starts the ramp down but leaves the camera where it is.
 */
using UnityEngine;

public class GrandmaCamera : MonoBehaviour
{
    public Transform roomCentre;
    Transform focus;
    public AnimationCurve curve;
    private CameraFocusObjectLimited cam;
    private float tween;
    public float maxTime = 2f;

    void Start()
    {
        cam = GetComponent<CameraFocusObjectLimited>();
    }

    // Update is called once per frame
    void Update()
    {
        if (focus!=null)
        {
            if(tween<1f)
            {
                tween+=Time.deltaTime/maxTime;
            }
            if(tween>1f)
            {
                tween=1f;
            }
            // Covers a fraction of 5 × deltaTime of the remaining distance each frame, e.g. 1/12
            // at 60 fps.
            transform.position = Vector3.Lerp(transform.position, focus.position, Time.deltaTime*5f);
        }
        else
        {
            if (tween > 0f)
            {
                tween -= Time.deltaTime / maxTime;
            }
            if (tween < 0f)
            {
                tween = 0f;
            }
        }
        cam.strength = curve.Evaluate(tween);
    }

    public void SetFocus(Transform f)
    {
        focus = f;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 1f);
    }
}
