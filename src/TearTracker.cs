/*
 * Plays a tear sound whenever the particle systems under this object hold more live particles than
 * the stored count from the previous physics step.
 */
using UnityEngine;

public class TearTracker : MonoBehaviour
{
    ParticleSystem[] particles;
    int currentParticleCount = 0;

    private void Start()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    void FixedUpdate()
    {
        int totalParticles = 0;
        for (int i = 0; i < particles.Length; i++)
        {
            totalParticles += particles[i].particleCount;
        }

        if (totalParticles > currentParticleCount)
        {
            SoundEngine.Event("Gravedigger_FightIntro_Tear", gameObject);
        }
        currentParticleCount = totalParticles;
    }

    void OnParticleCollision(GameObject other)
    {
        // A collision lowers the stored count, so with 3 particles and one collision the next step
        // sees 3 > 2 and plays the sound again.
        currentParticleCount--;
    }
}
