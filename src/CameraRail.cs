/*
 * A CameraFocusArea that pulls the camera toward the line from point1 to point2. Each frame it
 * takes the camera's tracked position and projects it onto the line, or uses it as is when
 * lockToRail is off. It can softly clamp that position past either end, adds cameraOffset scaled
 * by progress along the rail, and submits it through track. The area's tween, copied once per
 * frame into useTween and shaped by tweenCurve, fades both the pull and the zoom in and out. If
 * the tracked target starts inside the BoxCollider, tween starts at 1.
 */
using UnityEngine;

public class CameraRail : CameraFocusArea
{
    public bool lockToRail = true;

    public Transform point1;
    public Transform point2;

    public bool lockEnd1;
    public bool lockEnd2;

    public float maxFalloff = 3;

    public AnimationCurve falloffTween;

    public Vector3 cameraOffset;

    protected Vector3 trackPosition;

    void OnEnable()
    {
        // The tween is reset on enable and disable, so a re-enabled rail fades in from zero.
        tween = 0;
    }

    void OnDisable()
    {
        tween = 0;
    }

    protected virtual void Start()
    {
        calculateDirection();
        // direction and railLength are computed only here, so moving point1 or point2 later does
        // not change them.
        railLength = (point1.position - point2.position).magnitude;
    }

    Vector3 direction;


    protected float useTween;

    private float distanceLength;

    void calculateDirection()
    {
        direction = point1.position - point2.position;
        distanceLength = direction.magnitude;
        direction.Normalize();
    }

    private float railLength;


    bool checkedSpawn;
    void checkSpawn()
    {
        if(CameraMovementControl.instance)
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box)
            {
                Vector3 center = CameraMovementControl.instance.trackTransform.position;
                if(box.bounds.Contains(center))
                {
                    tween = 1;
                    Debug.Log("START INSIDE");
                }
            }
        }
        checkedSpawn = true;
    }

    protected virtual float modifyTween(float inTween)
    {
        return useTween;
    }

    protected override void Update()
    {
        if(!checkedSpawn)
        {
            checkSpawn();
        }

        updateTween();

        // A single snapshot taken after updateTween is shared by the zoom, the pull and the
        // subclasses that read useTween after base.Update.
        useTween = tween;

        updateZoom();

        if (PlayerGlobal.GetCamera())
        {

            Vector3 pos = PlayerGlobal.GetCamera().transform.position;

            if (CameraMovementControl.instance)
            {
                pos = CameraMovementControl.instance.trackTransform.position;
                if (lockToRail)
                {
                    // This projects onto the unbounded line; the ends are held only by lockEnd.
                    trackPosition = getPointOnLine(pos);
                }
                else
                {
                    trackPosition = pos; 
                }



                float strengthTween = tweenCurve.Evaluate(useTween);
                if (lockEnd1)
                {
                    lockEnd(point1.position, direction);
                }
                if (lockEnd2)
                {
                    lockEnd(point2.position, -direction);
                }
                if (useTween > 0)
                    track(trackPosition + cameraOffset * strengthTween * getDistanceAlongRail(), strength * strengthTween);
            }
        }
    }

    protected virtual float getDistanceAlongRail()
    {
        Vector3 nearestPoint = FindNearestPointOnLine(point1.position, point2.position, trackPosition);
        float dist = (nearestPoint - point1.position).magnitude;
        // 0 at point1 and 1 at point2, clamped in between.
        return Mathf.Clamp(dist / railLength, 0, 1);
    }

    void lockEnd(Vector3 endPoint, Vector3 dir)
    {
        // direction points from point2 toward point1, so a positive dot means trackPosition has
        // passed beyond this end.
        if (Vector3.Dot(trackPosition - endPoint, dir) > 0)
        {
            Vector3 diff = endPoint - trackPosition;
            // Example: maxFalloff 3 with the target 6 past the end gives tween 1, so the position
            // is held falloffTween(1) × 3 beyond the end.
            float tween = diff.magnitude / maxFalloff;
            if (tween > 1)
                tween = 1;
            float dist = falloffTween.Evaluate(tween) * maxFalloff;
            trackPosition = endPoint - diff.normalized * dist;
        }
    }


    private void OnDrawGizmos()
    {
        if (point1 && point2)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(point1.position, point2.position);
        }
        Gizmos.DrawSphere(trackPosition, 0.5f);
    }

    Vector3 getPointOnLine(Vector3 sourcePoint)
    {
        Vector3 diff = point1.position - sourcePoint;

        // Subtracting the part of (point1 − source) that lies along direction gives the foot of
        // the perpendicular from the source.
        Vector3 pointOnLine = point1.position - Vector3.Dot(diff, direction) * direction;
        return pointOnLine;
    }

    public float GetTweenValue()
    {
        return tween;
    }

    protected override void updateZoom()
    {

        if (canUpdateZoom)
        {
            float perc = getDistanceAlongRail();
            // The zoom scales with both the fade and progress along the rail, so it is curve(0) at
            // point1.
            float zoom = zoomMultiplier * tweenCurve.Evaluate(useTween * perc);
            
            FovZoom.instance.Zoom(zoom, 1);
        }
    }


    public Vector3 FindNearestPointOnLine(
      Vector3 origin, Vector3 end, Vector3 point)
    {
        //Get heading
        Vector3 heading = (end - origin);
        float magnitudeMax = heading.magnitude;
        heading.Normalize();

        //Do projection from the point but clamp it
        Vector3 lhs = point - origin;
        // The projection uses all three axes, and the clamp keeps the
        // result between origin and end.
        float dotP = Vector3.Dot(lhs, heading);
        dotP = Mathf.Clamp(dotP, 0f, magnitudeMax);
        return origin + heading * dotP;
    }
}
