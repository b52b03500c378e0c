/*
 * Turns collision hits from splatter emitters into persistent particles of this system. Each hit
 * is written into the next record of a ring of maxDecals records, and the whole ring is then
 * pushed to the particle system with SetParticles. Pools not marked nonBlood register as the
 * static target that SplatOnCollision sends hits to. Any pool claims that target in FixedUpdate
 * when it is empty.
 */
using UnityEngine;

/// <summary>
/// This component should be added to a particle system to make them persist their particles.
/// It takes particle collisions one at a time and places them as decals at the hit point.
/// It does this in a circular pool, so once the max potential decals are achieved, the older ones are replaced with the newer ones on a loop.
/// </summary>
public class ParticleDecalPool : MonoBehaviour
{
    public int maxDecals = 100;

    public bool nonBlood;

    /// <summary>
    /// The last blood pool to be enabled becomes the target; FixedUpdate lets any pool, nonBlood
    /// included, fill an empty target.
    /// </summary>
    public static ParticleDecalPool currentDecalPoolInstance;

    private ParticleSystem decalParticleSystem;
    /// <summary>
    /// Next record to write; it wraps to 0 on reaching maxDecals, so with 100 records the 101st hit
    /// overwrites the first.
    /// </summary>
    private int particleDecalDataIndex;
    private ParticleDecalData[] particleData;
    private ParticleSystem.Particle[] particles;

    void OnEnable()
    {
        if (!nonBlood)
        {
            currentDecalPoolInstance = this;
        }
        // On the first enable, particleData is still null because Start has not run, so nothing is
        // shown; later enables restore the stored decals.
        DisplayParticles();
    }

    private void OnDisable()
    {
        if (currentDecalPoolInstance == this)
        {
            currentDecalPoolInstance = null;
        }
    }

    /// <summary>
    /// In start, initialise arrays
    /// </summary>
    private void Start()
    {
        decalParticleSystem = GetComponent<ParticleSystem>();
        // Both arrays are sized once from maxDecals, and SetParticleData wraps on the same value.
        particles = new ParticleSystem.Particle[maxDecals];
        particleData = new ParticleDecalData[maxDecals];

        for (int i = 0; i < maxDecals; i++)
        {
            // Unused records stay zeroed, so they are submitted as zero-size particles at the
            // origin.
            particleData[i] = new ParticleDecalData();
        }
    }

    private void FixedUpdate()
    {
        if (currentDecalPoolInstance == null)
        {
            currentDecalPoolInstance = this;
        }
    }

    public void ParticleHit(ParticleCollisionEvent particleCollisionEvent, Color colorGradient, float particleSize)
    {
        SetParticleData(particleCollisionEvent, colorGradient, particleSize);
        DisplayParticles();
        if (!nonBlood)
        {
            SoundEngine.Event("BloodSplash", gameObject);
        }
    }

    private void SetParticleData(ParticleCollisionEvent particleCollisionEvent, Color color, float particleSize)
    {
        if (particleDecalDataIndex >= maxDecals)
        {
            particleDecalDataIndex = 0;
        }

        particleData[particleDecalDataIndex].position = particleCollisionEvent.intersection;
        // The decal faces back along the surface normal, with a random roll about that axis so
        // repeated splats do not line up.
        Vector3 particleRotationEuler = Quaternion.LookRotation(-particleCollisionEvent.normal).eulerAngles;
        particleRotationEuler.z = Random.Range(0, 360);
        particleData[particleDecalDataIndex].rotation = particleRotationEuler;
        particleData[particleDecalDataIndex].maxSize = particleSize;
        // DisplayParticles sets size back to maxSize, so each decal is shown at the full size
        // picked by the caller.
        particleData[particleDecalDataIndex].size = particleData[particleDecalDataIndex].maxSize * 0.2f;
        particleData[particleDecalDataIndex].color = color;


        particleDecalDataIndex++;
    }

    private void DisplayParticles()
    {
        if (particleData != null)
        {
            for (int i = 0; i < particleData.Length; i++)
            {
                // Rewrites every record on each call, then replaces the system's whole particle
                // list.
                particles[i].position = particleData[i].position;
                particles[i].rotation3D = particleData[i].rotation;
                particleData[i].size = particleData[i].maxSize;
                particles[i].startSize = particleData[i].size;
                particles[i].startColor = particleData[i].color;
            }
            // particles.Length equals maxDecals, so the system holds exactly one particle per
            // record.
            decalParticleSystem.SetParticles(particles, particles.Length);
        }
    }

    /// <summary>
    /// Structure to hold the data for each instance of a particle in the Decal Pool
    /// </summary>
    public class ParticleDecalData
    {
        public Vector3 position;
        public float size;
        public float maxSize;
        public Vector3 rotation;
        public Color color;
    }
}
