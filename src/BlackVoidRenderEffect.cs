/*
 * Copies the camera image through unchanged, then renders it with mat into a half-resolution
 * texture and draws that texture back over the output using blurMaterial.
 */
using UnityEngine;

public class BlackVoidRenderEffect : MonoBehaviour
{
    private RenderTexture rTex;

    private Camera cam;

    public Material mat;
    public Material blurMaterial;

    // Use this for initialization
    void Start ()
    {
        cam = GetComponent<Camera>();

        // Sized from the screen at Start, so 1920x1080 gives 960x540; it does not follow later
        // resolution changes.
        rTex = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
    }

    void OnDestroy()
    {
        rTex.Release();
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest);
        Graphics.Blit(src, rTex, mat);
        Graphics.Blit(rTex, dest, blurMaterial);
    }
}
