/*
 * Switches on a distance-based feather trail for a set time and turns it off again: Emit sets the
 * rate range and the duration, and Update calls Stop once maxTime counts down to zero.
 */
using UnityEngine;

public class FeatherParticleController : MonoBehaviour
{
    private ParticleSystem feathers;

    private float maxTime;

    private int emitCount;

    private void Start()
    {
        feathers = GetComponent<ParticleSystem>();

    }

    private void Update()
    {
        if (maxTime > 0)
        {
            maxTime -= Time.deltaTime;
            if (maxTime <= 0)
            {
                Stop();
            }
        }
    }

    public void Emit(float lowVal, float highVal, float t)
    {
        ParticleSystem.EmissionModule emission = feathers.emission;
        emission.rateOverDistance = new ParticleSystem.MinMaxCurve(lowVal, highVal);
        // A t of zero or less never expires on its own, because Update only counts down positive
        // times.
        maxTime = t;
    }

    public void Stop()
    {
        ParticleSystem.EmissionModule emission = feathers.emission;
        emission.rateOverDistance = new ParticleSystem.MinMaxCurve(0);
        maxTime = 0;
    }
}
