/*
 * Fades a glitch effect in and holds it while active, through one static instance. StartGlitch
 * resets tween and enables rendering. Each frame tween rises by unscaled delta / 0.5, clamped to
 * 1, and _Power is tween × 0.5, so the effect reaches 0.5 after half a second. StopGlitch disables
 * the component and resets tween.
 */
using UnityEngine;

public class PostProcessCam_Glitch : PostProcessCam
{

    public static PostProcessCam_Glitch instance;

    public bool isActive;
    private float tween = 0;

    private void Awake() {
        instance = this;
        enabled = false;
    }

    void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
    }

    protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (isActive)
        {
            if (tween < 1f)
            {
                tween += Time.unscaledDeltaTime / 0.5f;
            }
            if (tween > 1f)
            {
                tween = 1f;
            }

            postProcessMaterial.SetFloat("_Power", tween * 0.5f);
            base.OnRenderImage(source, destination);
        }
    }

    public void StartGlitch()
    {
        isActive = true;
        tween = 0;
        enabled = true;
    }

     public void StopGlitch()
    {
        isActive = false;
        enabled = false;
        tween = 0;
    }

}
