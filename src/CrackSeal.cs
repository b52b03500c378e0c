/*
 * Every LateUpdate maps the single alpha value onto the scene's lighting. At alpha 1 the scene
 * keeps its starting ambient colour, the main light is at full intensity and the blackout is
 * transparent. At alpha 0 the ambient becomes ambientColor, the light goes dark and the blackout
 * is opaque. Until CollapseSingularity is called, the singularity pulses with a curve of 1 - alpha
 * plus random jitter. After that call the cracks shrink to nothing over half a second and the
 * singularity eases toward half scale. FixedUpdate keeps shaking the screen while shakeAmount is
 * positive.
 */
using UnityEngine;

public class CrackSeal : MonoBehaviour
{
    public float alpha = 1f;
    public Color ambientColor = Color.white;
    private Color startAmbientColor;
    public float shakeAmount;
    public float baseLightIntensity = 3.5f;
    public Transform singularity;
    public AnimationCurve singulartyCurve;
    public Light mainLight;
    public MeshRenderer blackout;
    private Color blackoutColor = Color.black;
    public DeathDoorCracked[] cracks;
    private float collapseValue = 1f;

    void Awake()
    {
        // Captured once, so every later lerp starts from the scene's original ambient light.
        startAmbientColor = RenderSettings.ambientLight;
    }

    void FixedUpdate()
    {
        if (shakeAmount > 0)
        {
            ScreenShake.Shake(shakeAmount, 30, 0, null);
        }
    }
    void LateUpdate()
    {
        // Example: alpha 0.25 moves the ambient 75% of the way to ambientColor, sets the light to
        // 0.25 * 3.5 = 0.875 and the blackout alpha to 0.75.
        RenderSettings.ambientLight = Color.Lerp(startAmbientColor, ambientColor, 1f-alpha);
        blackoutColor.a = 1f - alpha;
        mainLight.intensity = alpha * baseLightIntensity;
        blackout.material.SetColor("_Color", blackoutColor);

        if (collapse)
        {
            if (collapseValue > 0)
            {
                // Dividing by 0.5 takes collapseValue from 1 to 0 in half a second. Mathf.Lerp
                // clamps its factor, so an undershoot below zero still gives a height and range of
                // 0.
                collapseValue -= Time.deltaTime / 0.5f;
            }

            for (int i = 0; i < cracks.Length; i++)
            {
                cracks[i].height = Mathf.Lerp(0, 6, collapseValue);
                cracks[i].rangeMax = Mathf.Lerp(0, 0.8f, collapseValue);
            }

            singularity.localScale = Vector3.one * Mathf.Lerp(singularity.localScale.x, 0.5f, Time.deltaTime * 2f);
        }
        else
        {
            // The random factor between 0.5 and 1 is drawn again every frame, which makes the
            // scale flicker on top of the curve value.
            singularity.localScale = Vector3.one * singulartyCurve.Evaluate(1f - alpha) * Random.Range(0.5f, 1f);
        }
    }

    public void ClearSingularity()
    {
        singularity.gameObject.SetActive(false);
    }

    private bool collapse;
    public void CollapseSingularity()
    {
        collapse = true;
        ScreenShake.StopShake();
    }
}
