/*
 * Submits a focus point on the line from the player to this object. Within maxRange it is the
 * object's own position. Beyond that it is capped at maxRange plus up to falloffRange, shaped by
 * falloffCurve.
 */
using UnityEngine;

public class CameraFocusObjectLimited : CameraFocusObject
{

    public float maxRange;
    public float falloffRange;
    public AnimationCurve falloffCurve;
    float tween;

    protected override void Update()
    {
        if (PlayerGlobal.instance == null)
            return;

        Vector3 diff = transform.position - PlayerGlobal.instance.transform.position;
        if (diff.magnitude > maxRange)
        {
            float d = diff.magnitude - maxRange;
            // Example: maxRange 5, falloffRange 4 and an object 7 away give tween 0.5, so the
            // point sits 5 + 4 × curve(0.5) from the player.
            tween = d / falloffRange;
            if (tween > 1)
                tween = 1;
            Vector3 extraPos = diff.normalized * falloffRange * falloffCurve.Evaluate(tween);
            diff = diff.normalized * maxRange + extraPos;
        }
        track(PlayerGlobal.instance.transform.position + diff, strength);
        updateKill();
    }
}
