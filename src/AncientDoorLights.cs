/*
 * Fades in a door's glow once its key opens. For the first four physics steps, FixedUpdate checks
 * the key with IsUnlocked(true); if it reports open, or there is no key, both glow values jump to
 * full. Otherwise Update raises baseGlow over about two seconds, waits delay seconds, then raises
 * glow over one second through the tween curve. setGlow clamps baseGlow and writes both material
 * values.
 */
using UnityEngine;

public class AncientDoorLights : MonoBehaviour
{
    /// <summary>
    /// Counts down the FixedUpdate steps in which the startup check runs.
    /// </summary>
    int initTimeWindow = 4;
    public Transform masterDoor;
    public float delay = 0;
    public float maxGlow = 0;
    public BaseKey key;
    MeshRenderer mesh;
    float glow = 0;
    public AnimationCurve tween;
    float dTimer = 0;
    public string soundId;
    float baseGlow;
    // Start is called before the first frame update
    void Start()
    {
        if (key == null)
        {
            key = GetComponent<BaseKey>();
        }
        mesh = GetComponent<MeshRenderer>();
        setGlow(0);
    }

    private void FixedUpdate()
    {
        if(initTimeWindow > 0)
        {
            initTimeWindow--;
            if(key == null || key.IsUnlocked(true))
            {
                initTimeWindow = 0;
                Debug.Log("ANCIENT key open");
                glow = 1;
                baseGlow = 1;
                setGlow(tween.Evaluate(glow));
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (key == null || (key.IsUnlocked()))
        {
            if (baseGlow < 1.0f)
            {
                // Unscaled time keeps the fade running when the time scale is zero; at half a unit
                // per second it takes two seconds from 0 to 1.
                baseGlow += Time.unscaledDeltaTime / 2;
            }

            if (dTimer < delay)
            {
                dTimer += Time.unscaledDeltaTime;
                
            }
            else if(glow < 1)
            {
                glow += Time.unscaledDeltaTime;
                // Fires only on the frame glow crosses 1, because the next frame fails glow < 1; a
                // glow set to 1 by FixedUpdate never plays it.
                if(glow >= 1.0f && soundId!="")
                {
                    SoundEngine.Event(soundId, gameObject);
                }
            }
            setGlow(tween.Evaluate(glow));
        }
    }

    void setGlow(float value)
    {
        if (mesh)
        {
            // The Update increment can push baseGlow past 1, so it is clamped here.
            if (baseGlow > 1.0f)
                baseGlow = 1.0f;
            if (baseGlow < 0)
                baseGlow = 0;
            mesh.material.SetFloat("_Alpha", baseGlow);
            // Strength spans 0 to 0.9 × maxGlow; for example baseGlow 1, value 1 and maxGlow 2
            // give (0.1 + 0.8) × 2 = 1.8.
            mesh.material.SetFloat("_GlowStrength", ((baseGlow*0.1f) + (value)*0.8f) * maxGlow);
        }
    }

    public bool InRange()
    {
        return true;
    }
}
