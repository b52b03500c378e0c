/*
 * Runs the rail only while the player is inside. It submits no focus point, because track is
 * empty, and instead turns the camera to face from the player toward the rail position, plus 45
 * degrees.
 */
using UnityEngine;

public class CameraRailSpiral : CameraRail {

    protected override void Update()
    {
        if(playerInside)
        {
            base.Update();
            Vector3 flatDiff = trackPosition - PlayerGlobal.instance.transform.position;
            flatDiff.y = 0;
            flatDiff.Normalize();
            // Atan2(x, z) gives the heading from +z toward +x in degrees.
            float rot = Mathf.Atan2(flatDiff.x, flatDiff.z) * Mathf.Rad2Deg;
            CameraRotationControl.OverrideRotation(rot + 45,1);
        }
    }

    protected override void track(Vector3 point, float str)
    {
    }

}
