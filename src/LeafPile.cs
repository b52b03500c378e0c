/*
 * Reacts to rigidbodies moving through a leaf pile trigger. Bodies are tracked from trigger enter
 * to exit. In each physics step, any tracked body faster than 3 units per second deforms the
 * shared leaf material. It may also emit a leaf particle with a rate-limited sound, with a chance
 * that rises with speed. While slashing, the player also always throws a faster leaf and forces a
 * sound; while dashing, the player plays a separately limited sound. After the player is handled
 * in a step, later non-player bodies no longer deform the material.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeafPile : MonoBehaviour
{
    ParticleSystem particles;
    public float angleDisperse = 20;
    Material leafMaterial;
    /// <summary>
    /// A body entering through two colliders is listed twice, and each exit removes one entry.
    /// </summary>
    List<Rigidbody> bodyList = new List<Rigidbody>();
    Vector3 pVel;
    Vector2 shake;
    Vector2 targetShake;
    public float shakePower = 1;
    public float shakeChance = 0.3f;
    /// <summary>
    /// Reused for every emit; position and velocity are overwritten before each call.
    /// </summary>
    ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
    public float minTimeBetweenLeafSounds = 0.1f;

    int pCount = 0;
    float leafTimer = 0;
    float rollCooldown = 0;

    // Start is called before the first frame update
    void Start()
    {
        particles = GetComponentInChildren<ParticleSystem>();
        MeshRenderer r = GetComponentInChildren<MeshRenderer>();
        leafMaterial = r.sharedMaterial;
    }

    private void FixedUpdate()
    {
        if (leafTimer > 0)
        {
            leafTimer -= Time.fixedDeltaTime;
        }
        if (rollCooldown > 0)
        {
            rollCooldown -= Time.fixedDeltaTime;
        }

        bool playerOn = false;

        for (int i = 0; i < bodyList.Count; i++)
        {
            // Destroyed bodies compare equal to null; one is removed and the step ends, so the
            // rest are handled next step.
            if (bodyList[i] == null)
            {
                bodyList.RemoveAt(i);
                return;
            }

            if (bodyList[i].velocity.magnitude > 3)
            {
                if (bodyList[i].gameObject.CompareTag("Player"))
                {
                    playerOn = true;
                    deform(bodyList[i]);

                    // IS SLASHING
                    if (PlayerGlobal.instance.IsSlashing())
                    {
                        particles.transform.position = bodyList[i].position;
                        pVel = (bodyList[i].velocity).normalized;
                        // The slash spread is 1.5 × angleDisperse, so 20 gives a random yaw within
                        // ±30 degrees.
                        pVel = Quaternion.Euler(0,UnityEngine.Random.Range(-angleDisperse * 1.5f, angleDisperse * 1.5f),0) * pVel;

                        // Adding a unit up vector makes the leaves launch upward as well as along
                        // the movement.
                        pVel = pVel.normalized + Vector3.up;
                        ep.position = bodyList[i].position + pVel;

                        
                            ep.velocity = pVel * UnityEngine.Random.Range(7f, 9f);
                            particles.Emit(ep, 1);

                            emitSound(true);
                        
                    }

                    // DASHING
                    if(PlayerGlobal.instance.IsDashing())
                    {
                        emitSoundRoll();
                    }
                }
                else if (!playerOn)
                {
                    deform(bodyList[i]);
                }

                particles.transform.position = bodyList[i].position;
                // Speed 8 gives r 0.5; r2 is uniform in [0, 1.5], so the emit chance is 1/3,
                // rising to at most 2/3 once speed reaches 13.
                float r = (bodyList[i].velocity.magnitude - 3) / 10.0f;
                float r2 = UnityEngine.Random.Range(0.0f, 1.5f); 

                pVel = (bodyList[i].velocity).normalized;
                pVel = Quaternion.Euler(0, UnityEngine.Random.Range(-angleDisperse, angleDisperse), 0) * pVel;

                pVel = pVel.normalized + Vector3.up;
                ep.position = bodyList[i].position + pVel;
                ep.velocity = pVel * UnityEngine.Random.Range(4f, 6f);

                if (r > 1)
                    r = 1;

                if (r > r2)
                {
                    particles.Emit(ep, 1);
                    emitSound();
                }
            }
        }
    }

    private void deform(Rigidbody body)
    {
        leafMaterial.SetVector("_SourcePoint",body.position);

        targetShake.x = UnityEngine.Random.Range(-shakePower, shakePower);
        targetShake.y = UnityEngine.Random.Range(-shakePower, shakePower);
        // Shake eases toward a new random target each call, but it reaches the material only with
        // probability shakeChance.
        shake = Vector3.Lerp(shake, targetShake, Time.fixedDeltaTime*4.0f);

        if(UnityEngine.Random.Range(0.0f,1.0f) < shakeChance)
            leafMaterial.SetVector("_Shake", shake);
    }

    

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody b = other.GetComponent<Rigidbody>();
        if (b)
        {
            bodyList.Add(b);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rigidbody b = other.GetComponent<Rigidbody>();
        if (b)
        {
            bodyList.Remove(b);
        }
    }

    void emitSound(bool force = false)
    {
        // A forced sound ignores the timer and leaves it unchanged.
        if ((leafTimer <= 0) || force)
        {
            if (!force)
            {
                leafTimer = minTimeBetweenLeafSounds;
            }
            SoundEngine.Event("LeafStep", gameObject);
        }
    }

    void emitSoundRoll()
    {
        if (rollCooldown <= 0)
        {
            // The dash sound has its own fixed 0.05-second limit, separate from the leaf timer.
            rollCooldown = 0.05f;
            SoundEngine.Event("LeafStep", gameObject);
        }
    }
}
