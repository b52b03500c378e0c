/*
 * Plays a one-shot expanding ring. Its scale eases toward maxSize while its alpha follows a curve
 * over maxTime seconds. An optional light on the object matches that alpha, and the object
 * deactivates itself when the timer ends.
 */
using UnityEngine;

public class SparkRing : MonoBehaviour
{
    public float maxSize;
    public float maxTime;
    public float speed;

    public AnimationCurve alphaCurve;

    float scale;
    float timer;
    MeshRenderer renderer;
    Material mat;
    Light lightSource;
    // Start is called before the first frame update
    void Start()
    {
        scale = 0.1f;
        timer = maxTime;
        renderer = GetComponent<MeshRenderer>();
        mat = renderer.material;
        lightSource = GetComponent<Light>();
    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            // Closes a share of the remaining gap each frame, so growth slows as the ring nears
            // maxSize.
            scale += (maxSize - scale) * Time.deltaTime * speed;
            transform.localScale = new Vector3(scale, scale, scale);
            // The curve is sampled at elapsed time over maxTime, from 0 to 1, and its value is
            // scaled to at most 0.7 alpha.
            mat.color = new Color(1, 1, 1, alphaCurve.Evaluate(1 - (timer / maxTime)) * 0.7f);
            if (lightSource)
            {
                // The light follows alpha. For example, alpha 0.7 gives intensity 1.12 and range
                // 11.2.
                lightSource.intensity = mat.color.a * 1.6f;
                lightSource.range = lightSource.intensity * 10;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
