/*
 * Plays a one-shot scale animation and then destroys the object. timer runs from 0 to 1 over
 * maxTime seconds, and the uniform scale is read from curve at that point. The emission shows
 * flashColor0 only on the earliest frames and then goes black.
 */
using UnityEngine;

public class ScaleOut : MonoBehaviour
{
    public AnimationCurve curve;
    public float maxTime;
    float timer;
    Vector3 scale;
    MeshRenderer meshRenderer;

    // Start is called before the first frame update
    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // Example: a maxTime of 0.5 becomes a value between 0.45 and 0.55, so copies spawned
        // together finish at different times.
        maxTime *= Random.Range(0.9f, 1.1f);
    }

    // Update is called once per frame
    void Update()
    {
        if (timer < 1)
        {
            // This window is 0.02 of normalized time, for example 0.01 s when maxTime is 0.5, so
            // usually only the first frame flashes.
            if(timer < 0.02f)
            {
                // Reading renderer.material gives this renderer its own material instance, so the
                // color change affects only this object.
                meshRenderer.material.SetColor("_EmissionColor", Globals.instance.flashColor0);
            }
            else
            {
                meshRenderer.material.SetColor("_EmissionColor", Color.black);

            }
            timer += Time.deltaTime / maxTime;
            scale.x = scale.y = scale.z = curve.Evaluate(timer);

            transform.localScale = scale;
            // The object is destroyed on the same frame the final scale is applied.
            if (timer >= 1)
            {
                Destroy(gameObject);
            }

        }
    }
}
