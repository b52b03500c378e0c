/*
 * Stops the camera focus from going past the back of a plane through this transform. Each frame it
 * projects the camera focus onto the plane. When the focus lies against transform.forward, it
 * sends CameraMovementControl a Limit point placed within falloff behind the plane. The limit's
 * strength comes from the focus's distance to a trigger box (width size, height 20) added at
 * Start, and tweenPower smooths it over time.
 */
using UnityEngine;

public class CameraPlane : MonoBehaviour {

    private Plane plane;

    public float falloff = 10;
    public float size;

    public float tweenPower = 1;

    public AnimationCurve curve;
    public float hardCut;


    CameraMovementControl.CamFocusPoint limit = new CameraMovementControl.CamFocusPoint();

    // Use this for initialization
    void Start ()
    {
        // Update rebuilds the plane from the transform every frame, so the plane follows the
        // object when it moves or rotates.
        plane = new Plane(transform.forward, size);
        box = gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
    }

    private BoxCollider box;

    Vector3 pointOnPlane;

    float useInfluence;
    float finalInfluence;

    // Update is called once per frame
    void Update ()
    {
        plane.SetNormalAndPosition(transform.forward, transform.position);
        box.size = new Vector3(size, 20, 0);

        Vector3 camPos = CameraMovementControl.instance.GetFocusPos();

        pointOnPlane = plane.ClosestPointOnPlane(camPos);
        Vector3 diff = camPos - pointOnPlane;
        // A negative dot means the focus is behind the plane; a focus exactly on the plane gives a
        // zero vector, dot 0, and no limit.
        float dot = Vector3.Dot(transform.forward, diff.normalized);

        boundsCheck(camPos);

        // With tweenPower 1 at 60 fps, about 1.7% of the gap closes each frame.
        useInfluence = Mathf.Lerp(useInfluence, finalInfluence, Time.deltaTime * tweenPower);

        if (dot < 0 && useInfluence > 0)
        {
            // Example: falloff 10 and a focus 5 behind give tween 0.5; with a linear curve the
            // limit sits 5 behind the plane.
            float tween = diff.magnitude / falloff;
            if (tween > 1)
                tween = 1;
            limit.pos = pointOnPlane + diff.normalized * falloff* curve.Evaluate(tween);
            limit.str = useInfluence;
            CameraMovementControl.instance.Limit(limit);
        }

        
    }

    float finalEndValue;
    float hardInfluence;

    void boundsCheck(Vector3 camPos)
    {
        float dist = (box.ClosestPoint(camPos) - camPos).magnitude;
        float tempValue = dist - falloff;
        finalEndValue = tempValue;
        // Example with falloff 10: distance 10 gives 1, 15 gives 0.5 and 20 gives 0, while 5 gives
        // 1.5 because there is no upper clamp here.
        finalInfluence = 1 - finalEndValue / falloff;

        if(hardCut > 0)
        {
            // Example with falloff 10 and hardCut 5: influence stays 1 up to distance 15, then
            // falls to 0.5 at 20 and 0 at 25.
            hardInfluence = 1 - (dist - (falloff + hardCut)) / falloff;

            if(hardInfluence > 1)
            {
                hardInfluence = 1;
            }

            finalInfluence = hardInfluence;
        }


        if (finalInfluence < 0)
            finalInfluence = 0;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(pointOnPlane, 0.5f);

        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(size, 20, 0));
        Gizmos.color = Color.cyan;
        // The cyan and red boxes mark the falloff and falloff+hardCut depths behind the plane.
        Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.forward * -falloff, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(size, 20, 0));

        if (hardCut > 0)
        {
            Gizmos.color = Color.red;
            Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.forward * -(falloff + hardCut), transform.rotation, Vector3.one);
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(size, 20, 0));
        }
    }

}
