/*
 * Smash pushes the water material's wobble strength and speed above their base values by power
 * times highStrength and highSpeed, and Update eases them back along curve over revertTime
 * seconds.
 */
using UnityEngine;

public class WaterSmasher : MonoBehaviour
{
    public MeshRenderer mesh;
    public AnimationCurve curve;

    Material matInstance;

    public float highStrength;
    public float highSpeed;
    public float revertTime;

    float baseStrength = 6;
    float baseSpeed = 4;

    float timer;

    float power;

    // Use this for initialization
    void Start()
    {
        // Reading .material gives this renderer its own material instance, so edits don't reach
        // other users of the shared material.
        matInstance = mesh.material;
    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            // timer runs from 1 down to 0, so curve is read backwards: curve(1) gives the peak and
            // curve(0) the rest state.
            timer -= Time.deltaTime / revertTime;

            float c = curve.Evaluate(timer);

            float newStrength = Mathf.Lerp(baseStrength, baseStrength + highStrength * power, c);
            float newSpeed = Mathf.Lerp(baseSpeed, baseSpeed + highSpeed * power, c);

            matInstance.SetFloat("_WobbleStrength", newStrength);
            matInstance.SetFloat("_WobbleSpeed", newSpeed);
        }
    }

    public void Smash(float p = 1)
    {
        power = p;
        timer = 1;
    }
}
