/*
 * Each frame it submits this object's position as a focus point with its strength to
 * CameraMovementControl, skipping the submission while strength is zero or less, and it clears the
 * point when disabled. Kill(time) lowers strength by 1/time per second and disables the component
 * at zero, so OnDisable then removes the point.
 */
using UnityEngine;

public class CameraFocusObject : MonoBehaviour
{
    public float strength;
    CameraMovementControl.CamFocusPoint fPoint = new CameraMovementControl.CamFocusPoint();
    float killTime;
	protected virtual void Update ()
    {
        track(transform.position, strength);
        updateKill();
    }

    protected virtual void track(Vector3 point, float str)
    {
        if (str > 0)
        {
            fPoint.pos = point;
            fPoint.str = str;
            if (CameraMovementControl.instance)
            {
                CameraMovementControl.instance.AddFocusPoint(fPoint);
            }
        }
        
    }

    protected virtual void OnDisable()
    {
        if (CameraMovementControl.instance)
        {
            CameraMovementControl.instance.ClearFocusPoint(fPoint);
        }
    }

    protected virtual void OnEnable()
    {
        if(strength > 0)
            track(transform.position, strength);
    }

    public void Kill(float time)
    {
        killTime = time;
    }

    protected void updateKill()
    {
        if(killTime > 0)
        {
            // Example: strength 1 with Kill(2) reaches zero after 2 seconds; strength 3 with
            // Kill(2) takes 6.
            strength -= Time.deltaTime / killTime;
            if(strength <= 0)
            {
                enabled = false;
            }
        }
    }
}
