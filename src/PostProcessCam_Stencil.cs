/*
 * Sends frames straight through the base material blit and sets no parameters of its own.
 */
using UnityEngine;

public class PostProcessCam_Stencil : PostProcessCam
{

    protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
		base.OnRenderImage(source, destination);
    }

}
