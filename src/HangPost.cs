/*
 * Swings a chain of bones on a shared sine wave, with each bone's delay acting as a phase offset
 * and swingDistance as its amplitude in degrees. Wind bursts at randomized intervals reset the
 * amplitude multiplier to 1, and it then decays to a floor of 0.1.
 */
using UnityEngine;

public class HangPost : MonoBehaviour {
    public Transform[] bones;
    public float[] delay;

    public float timePerSwing;
    public float[] swingDistance;

    float swingValue;

    public float timeBetweenWindBursts;
    public float randomRangeOnWindBurstTimer;

    float swingMultiplier = 1;
    public float swingDecay;

    float windTimer;

    float useSwingMultiplier = 0;

    void Update () {
        if (windTimer > 0)
        {
            windTimer -= Time.deltaTime;
        }
        else
        {
            // With 4 s between bursts and a random range of 2, the next burst lands 4 to 6 s
            // later.
            windTimer = timeBetweenWindBursts + Random.Range(0, randomRangeOnWindBurstTimer);
            swingMultiplier = 1;

            SoundEngine.Event("CageSwing", gameObject);
        }

        if (swingMultiplier > 0.1f)
        {
            swingMultiplier -= swingDecay * Time.deltaTime;
        }
        else
        {
            swingMultiplier = 0.1f;
        }

        
        // The multiplier in use trails the target, so a burst swells in gradually instead of
        // jumping.
        useSwingMultiplier = Mathf.Lerp(useSwingMultiplier, swingMultiplier, Time.deltaTime * 0.5f);
        
        // One full sine cycle takes timePerSwing seconds.
        swingValue += Mathf.PI * 2 * (Time.deltaTime / timePerSwing);

        for (int i = 0; i < bones.Length; i++)
        {
            // Bones past the end of swingDistance swing a fixed 1 degree, not scaled by the
            // multiplier.
            float d = 1;
            if (i < swingDistance.Length)
            {
                d = swingDistance[i] * useSwingMultiplier;
            }

            float h = 0;
            if (i < delay.Length)
            {
                h = Mathf.Sin(swingValue + delay[i]);
            }
            else
            {
                h = Mathf.Sin(swingValue);
            }

            bones[i].localRotation = Quaternion.Euler(d * h, 0,0);
        }
	}
}
