/*
 * Flickers a light. At random intervals it picks new range and intensity targets, then eases the
 * light toward them each frame at lerpSpeed.
 */
using UnityEngine;

public class LightFlicker : LightDistanceControl
{
    public float range =0;
    public float rangeVariation = 0;
    public float intensity = 0;
    public float intensityVariation = 0;
    public float frequency = 0;
    float timer = 0;
    float newRange;
    float newIntensity;
    public float lerpSpeed = 4;
    public bool forceLightFreqOverride = false;

    protected override void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            flicker();
        }

        lightSource.range = Mathf.Lerp(lightSource.range, newRange, Time.deltaTime * lerpSpeed);

        checkDistance();
        applyIntensity(Mathf.Lerp(lightSource.intensity, newIntensity, Time.deltaTime * lerpSpeed));
    }

    void flicker()
    {
        // Intervals are floored at 0.3 seconds unless forceLightFreqOverride is set.
        if (!forceLightFreqOverride && frequency < 0.3f)
        {
            frequency = 0.3f;
        }
        // The next flicker comes between frequency and twice frequency seconds later.
        timer = frequency + UnityEngine.Random.Range(0.0f, frequency);
        // One shared r makes range and intensity rise and fall together; range 5, variation 2 and
        // r 0.25 give 5.5.
        float r = UnityEngine.Random.Range(-0.5f, 0.5f);

        newRange = (range + rangeVariation * r);
        newIntensity = (intensity + intensityVariation * r);
    }
}
