/*
 * Moves dust particles along a wind direction and ramps their emission before removing the object.
 * At start the particle velocity follows the object's own forward vector, and each frame it
 * follows the global WindControl's forward whenever one exists. Over maxTime seconds the emission
 * rate climbs from maxEmissionRate to twice that. Then the system stops emitting, and the object
 * destroys itself two seconds later.
 */
using UnityEngine;

public class DustRolling : MonoBehaviour
{
    Vector3 windVector;
    public float speed;

    Vector3 startPos;

    public float maxTime;
    float timer;
    public float maxEmissionRate;

    ParticleSystem particles;
    ParticleSystem.VelocityOverLifetimeModule pv;
    ParticleSystem.EmissionModule emission;

    // Start is called before the first frame update
    void Start()
    {
        windVector = transform.forward;
        particles = GetComponent<ParticleSystem>();
        pv = particles.velocityOverLifetime;
        emission = particles.emission;
        // This first velocity is not scaled by speed; Update applies speed from its first frame
        // on.
        pv.x = windVector.x;
        pv.y = 0.0f;
        pv.z = windVector.z;
        startPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if(WindControl.instance)
        {
            // Only the x and z parts are used below, so a tilted wind direction never lifts the
            // dust; y stays at the 0 set in Start.
            windVector = WindControl.instance.transform.forward;
        }
        if (timer < maxTime)
        {
            timer += Time.deltaTime;
            float p = timer / maxTime;
            pv = particles.velocityOverLifetime;
            pv.x = windVector.x * speed;
            pv.z = windVector.z * speed;

            // p runs from 0 to 1, so the rate goes from maxEmissionRate up to double it: with
            // maxEmissionRate 10, halfway through (p 0.5) gives 15 per second.
            emission.rateOverTime = maxEmissionRate + (maxEmissionRate * p);

            if (timer >= maxTime)
            {
                // Stop halts emission, but particles already emitted keep living out their
                // lifetime.
                particles.Stop();
            }
        }
        else
        {
            timer += Time.deltaTime;
            // The two extra seconds past maxTime let the emitted particles play out before the
            // object is destroyed.
            if (timer > maxTime + 2)
            {
                Destroy(gameObject);
            }
        }
    }
}
