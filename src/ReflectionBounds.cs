/*
 * Turns the linked planar reflection component on only while the camera position is inside this
 * object's box collider, and checks again on every physics step. ManualChange sets the same
 * enabled flag directly.
 */
using UnityEngine;

public class ReflectionBounds : MonoBehaviour
{
    public PlanarRealtimeReflection reflectionScript;		// A reference to the PlanarRealtimeReflection script.

    BoxCollider box;
    // Call backs
    // ----------------

    void Start()
    {
        // Get the box collider.
        box = GetComponent<BoxCollider>();
    }
    void FixedUpdate()
    {
        // If the reflectionScript is set, then set the scripts enabled value to true if the camera is in the box.
        if (reflectionScript)
        {
            if (CameraMovementControl.instance != null)
            {
                // Bounds is the world-space axis-aligned box, so for a rotated collider this tests
                // the larger box that encloses it.
                if (box.bounds.Contains(CameraMovementControl.instance.transform.position))
                {
                    reflectionScript.enabled = true;
                    return;
                }
            }

            // This is also reached when there is no camera instance, so having no camera turns the
            // reflection off.
            reflectionScript.enabled = false;
        }
    }

    /// <summary>
    /// The next FixedUpdate replaces this value with the camera test result.
    /// </summary>
    public void ManualChange(bool state)
    {
        if (reflectionScript)
        {
            reflectionScript.enabled = state;
        }
    }
}
