/*
 * Animates a light cookie. After rendering, it blits baseTexture through cookieGenMaterial into
 * targetTexture, which Start assigns as the attached Light's cookie, passing a sine of accumulated
 * time, an optional cutoff and the horizontal scroll amount.
 */
using UnityEngine;

public class CookieGenerator : MonoBehaviour
{
    public float sinSpeed = 1;
    /// <summary>
    /// At -1 or below, the material's _Cutoff is left untouched; the default of -99 never sets it.
    /// </summary>
    public float cutoff = -99;
    public float xScroll = 0.25f;

    public Material cookieGenMaterial;

    public Texture baseTexture;

    public RenderTexture targetTexture;


    private Light theLight;

    private float sinTime;



    void Start ()
    {
        theLight = GetComponent<Light>();
        if (theLight)
        {
            theLight.cookie = targetTexture;
        }


        cookieGenMaterial.SetFloat("_XScroll", xScroll);
    }

    void OnDestroy()
    {
        if (targetTexture)
        {
            targetTexture.Release();
        }
    }

    void Update()
    {
        sinTime += Time.deltaTime * sinSpeed;
    }

    void OnRenderObject()
    {
        // sinSpeed scales both the rate and the amplitude; for example, with sinSpeed 2 the value
        // swings between -2 and 2 with a period of about 3.14 s. OnRenderObject runs after each
        // camera renders, so the blit can happen several times per frame.
        cookieGenMaterial.SetFloat("_SineValue", Mathf.Sin(sinTime) * sinSpeed);
        if (cutoff > -1)
        {
            cookieGenMaterial.SetFloat("_Cutoff", cutoff);
        }
        cookieGenMaterial.SetFloat("_XScroll", xScroll);
        Graphics.Blit(baseTexture, targetTexture, cookieGenMaterial);
    }
}
