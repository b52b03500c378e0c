/*
 * Rotates the camera to rotationTarget at speed when an object tagged Player enters this trigger,
 * unless this point made the last successful rotation. The static lastUsed holds that point and is
 * cleared when the point is destroyed. After a successful rotation it plays a SoundEngine event
 * once per instance, if a trigger name is set and the target is not near zero.
 */
using UnityEngine;

public class CameraRotationPointSimple : MonoBehaviour {

    private static CameraRotationPointSimple lastUsed;

    public float rotationTarget;

    private BoxCollider box;

    public string wwiseSoundTrigger;

    private void OnDestroy()
    {
        if (lastUsed == this)
            lastUsed = null;
    }

    private void Start()
    {
        box = GetComponent<BoxCollider>();
    }

    bool inside;
    bool playedJingle;

    public float speed = 1;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Re-entering the same point does nothing until another point rotates the camera.
            if (lastUsed != this)
               rotateCamera(rotationTarget);
        }
    }

    void rotateCamera(float a)
    {
        // lastUsed changes only when Rotate returns true, so a refused rotation is retried on the
        // next entry.
        if (CameraRotationControl.instance.Rotate(a, speed))
        {
            lastUsed = this;

            if (wwiseSoundTrigger != "")
            {
                // Targets within ±0.1 degrees play no sound.
                if (a > 0.1f || a < -0.1f)
                {
                    if (playedJingle == false)
                    {
                        playedJingle = true;
                        SoundEngine.Event(wwiseSoundTrigger);
                    }
                }
            }
        }
    }
}
