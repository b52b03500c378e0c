/*
 * Plays a timed full-screen flash through one static instance. Explode(t) sets both timer and
 * maxTime to t and enables the component. Each rendered frame then counts down in unscaled time
 * and sets _Power from the falloff curve at timer / maxTime, which runs from 1 toward 0. The
 * component disables itself when the timer runs out.
 */
using UnityEngine;

public class PostProcessCam_Explode : PostProcessCam
{

    public static PostProcessCam_Explode instance;

    bool isActive;
    private float timer;
    private float maxTime;
    public AnimationCurve falloff;

    void Awake()
    {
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
        if (timer > 0)
        {
            Debug.Log("DO ANIME EXPLODE: " + timer);
            timer -= Time.unscaledDeltaTime;
            postProcessMaterial.SetFloat("_Power", falloff.Evaluate(timer /maxTime));
            base.OnRenderImage(source, destination);
            if(timer <= 0)
            {
                enabled = false;
            }
        }

    }

    public static void Explode(float t)
    {
        Debug.Log("START ANIME EXPLODE: " + t);
        instance.timer = instance.maxTime =  t;
        instance.enabled = true;

    }

    public static bool IsActive()
    {
        return instance.timer > 0;
    }


}
