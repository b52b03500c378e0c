/*
 * Makes a mesh trail its physics body by easing toward the body's position every frame, and offers
 * a way to snap it into place instantly.
 */
using UnityEngine;

public class InterpolateMovement : MonoBehaviour
{
    public float interpolationSpeed = 16f;

    public Transform mesh;
    private Rigidbody body;

    private Vector3 trackedPosition;

    // Start is called before the first frame update
    void Start()
    {
        body = GetComponent<Rigidbody>();
        trackedPosition = body.position;
    }

    void Update()
    {
        // The easing depends on frame rate: at 60 fps with speed 16, each frame closes about 27%
        // of the remaining gap.
        trackedPosition = Vector3.Lerp(trackedPosition, body.position, Time.deltaTime * interpolationSpeed);
        mesh.position = trackedPosition;
    }

    public void ForceUpdate() {
        if(body != null && mesh != null) {
            trackedPosition = body.position;
            mesh.position = trackedPosition;
        }
    }
}
