/*
 * Swings the light's intensity sinusoidally by intensityVariation around intensity, at speed
 * radians per second; offsetTime sets the starting fraction of a cycle, and timer wraps to stay
 * within 0 to 2π.
 */
using UnityEngine;

public class ForestLight : MonoBehaviour
{
    public float intensity;
    public float intensityVariation;
    public float speed;
    public float offsetTime;

    float timer;

    Light lightSource;

    void Start()
    {
        lightSource = GetComponent<Light>();

        timer = offsetTime * Mathf.PI * 2f;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime * speed;
        if(timer < 0f)
        {
            timer += Mathf.PI * 2f;
        }

        lightSource.intensity = intensity + Mathf.Sin(timer) * intensityVariation;
    }
}
