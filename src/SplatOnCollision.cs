/*
 * Forwards each particle collision from this emitter to the current decal pool, passing this
 * emitter's colour and a random size between minParticleSize and maxParticleSize for each hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This component should be added to a game object with a particle system to transform it into a splatter emitter.
/// This means each particle will decal onto the collision point it hits.
/// </summary>
public class SplatOnCollision : MonoBehaviour
{
    public ParticleSystem particleLauncher;
    public Color particleColor;

    public float minParticleSize, maxParticleSize;

    /// <summary>
    /// Reused on every collision; GetCollisionEvents fills it with all hits on the collided object,
    /// so a single callback can place several decals.
    /// </summary>
    private List<ParticleCollisionEvent> collisionEvents;

    void Start()
    {
        collisionEvents = new List<ParticleCollisionEvent>();
    }

    private void OnParticleCollision(GameObject other)
    {
        // Hits are dropped while no pool is registered.
        if (ParticleDecalPool.currentDecalPoolInstance != null)
        {
            particleLauncher.GetCollisionEvents(other, collisionEvents);

            for (int i = 0; i < collisionEvents.Count; i++)
            {
                ParticleDecalPool.currentDecalPoolInstance.ParticleHit(collisionEvents[i], particleColor, Random.Range(minParticleSize, maxParticleSize));
            }
        }
    }
}
