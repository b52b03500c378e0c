/*
 * Runs the camera's rendered image through postProcessMaterial in one full-screen blit; subclasses
 * decide when it runs and feed it parameters.
 */
using UnityEngine;

public class PostProcessCam : MonoBehaviour
{
    public Material postProcessMaterial;

    protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, postProcessMaterial);
    }
}
