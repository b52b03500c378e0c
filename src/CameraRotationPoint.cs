/*
 * Turns the camera when the player leaves a box. FixedUpdate tracks whether the player is inside
 * the BoxCollider's bounds. On the step they go from inside to outside, it works out which side
 * they left by and calls RotateRight or RotateLeft if that side matches rightWall or leftWall.
 */
using UnityEngine;

public class CameraRotationPoint : MonoBehaviour {

    public enum ExitWall
    {
        North,
        East,
        South,
        West
    }

    public ExitWall rightWall;
    public ExitWall leftWall;

    private BoxCollider box;

    private void Start()
    {
        box = GetComponent<BoxCollider>();
    }

    bool inside;

    private void FixedUpdate()
    {
        bool tempInside = isInside(PlayerGlobal.instance.transform.position);

        if(tempInside)
        {
            inside = true;
        }
        if(inside && !tempInside)
        {
            inside = false;

            // Sides are tested in the order East, West, North, South, so leaving through a corner
            // counts as East or West.
            if(PlayerGlobal.instance.transform.position.x > box.bounds.max.x)
            {
                exit(ExitWall.East);
            }
            else if (PlayerGlobal.instance.transform.position.x < box.bounds.min.x)
            {
                exit(ExitWall.West);
            }
            else if (PlayerGlobal.instance.transform.position.z > box.bounds.max.z)
            {
                exit(ExitWall.North);
            }
            else if (PlayerGlobal.instance.transform.position.z < box.bounds.min.z)
            {
                exit(ExitWall.South);
            }
        }
    }

    bool isInside(Vector3 p)
    {
        return box.bounds.Contains(p);
    }

    void exit(ExitWall w)
    {
        Debug.Log("Exit: " + w.ToString());
        // If rightWall and leftWall are the same, only RotateRight runs; exits through other sides
        // do nothing.
        if(w == rightWall)
        {
            CameraRotationControl.instance.RotateRight();
        }
        else if (w == leftWall)
        {
             CameraRotationControl.instance.RotateLeft();
        }
    }
}
