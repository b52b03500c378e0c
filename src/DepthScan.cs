/*
 * Renders the child camera once into the assigned texture when Scan is called, then returns the
 * camera to its normal target.
 */
using UnityEngine;

public class DepthScan : MonoBehaviour
{
    public RenderTexture texture;

    public void Scan()
    {
        Camera cam = GetComponentInChildren<Camera>();
        cam.targetTexture = texture;
        cam.Render();
        // Clears the texture so the camera's later frames do not keep drawing into it.
        cam.targetTexture = null;
    }
}
