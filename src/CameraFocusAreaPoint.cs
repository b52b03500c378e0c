/*
 * Each frame, multiplies strength by tweenCurve at the area's tween and passes trackTransform's
 * position to track while that weight is positive.
 */
using UnityEngine;

public class CameraFocusAreaPoint : CameraFocusArea
{
    public Transform trackTransform;

    protected override void Update()
    {
        base.Update();

        float t = strength  * tweenCurve.Evaluate(tween);

        if (t > 0)
        {
            track(trackTransform.position, t);
        }
    }
}
