/*
 * Extends the rail to also turn the camera. While active, it overrides rotation with endDegrees ×
 * rotationCurve(distance × fade), and can override height as 45 − heightRotation × heightCurve of
 * the same value. When useTween falls to zero, it keeps applying for a 2 s grace period. While the
 * player is outside, the distance can only decrease. Zoom is smoothed by a lerp.
 */
using UnityEngine;

public class CameraRailRotation : CameraRail {

    public AnimationCurve rotationCurve;

    public float startDegrees;
    public float endDegrees;

    public float heightRotation = -1;
    public AnimationCurve heightCurve;

    private bool doTween;

    protected override void Start()
    {
        base.Start();
    }

    float oldDist;
    float gracePeriod;

    protected override void Update()
    {
        base.Update();

        if(useTween > 0)
        {
            gracePeriod = 2;
            doTween = true;
        }

        if(doTween)
        {
            float eTween = tweenCurve.Evaluate(useTween);
            float dist = getDistanceAlongRail();

            if (!playerInside)
            {
                // Outside the area the distance can only fall, so leaving does not rotate the
                // camera further along.
                if (dist > oldDist)
                {
                    dist = oldDist;
                }
            }

            Debug.Log("Rail- dist: " + dist + " eTween: " + eTween + " zoom: " + lerpZoom);

            CameraRotationControl.OverrideRotation(endDegrees * rotationCurve.Evaluate(dist * eTween), 1);

            // The default of −1 turns the height override off; any value above −0.1 turns it on.
            if (heightRotation > -0.1f)
            {
                CameraRotationControl.OverrideHeight(45 - heightRotation * heightCurve.Evaluate(dist * eTween), 1);
            }

            oldDist = dist;
        }

        if(useTween <= 0)
        {
            gracePeriod -= Time.deltaTime;
            if(gracePeriod <= 0)
            {
                doTween = false;
            }
        }
    }

    float lerpZoom;

    protected override void updateZoom()
    {
        if (canUpdateZoom || doTween)
        {
            float perc = getDistanceAlongRail();
            float zoom = zoomMultiplier * tweenCurve.Evaluate(useTween * perc);
            // At a rate of 1 per second, about 1.7% of the gap closes each frame at 60 fps.
            lerpZoom = Mathf.Lerp(lerpZoom, zoom, Time.deltaTime);
            FovZoom.instance.Zoom(lerpZoom, 1);
        }
    }
}
