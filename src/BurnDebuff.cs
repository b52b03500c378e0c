/*
 * Deals damage over time to a target: Init binds a Damageable and restarts the fire particles and
 * timers. FixedUpdate applies FireDot damage every tickTime until one second before totalTime,
 * then Stop swaps fire for smoke. Example: totalTime 5, tickTime 1 gives ticks near 1, 2 and 3 s,
 * and smoke from 4 s. LateUpdate holds world rotation at identity unless ignoreRotation is set.
 */
using UnityEngine;

public class BurnDebuff : MonoBehaviour
{
    public float damage;
    public float tickTime;
    public float totalTime = 5;
    float timer;

    float lifeTimer;

    Damageable dmg;

    public ParticleSystem particles;
    public ParticleSystem smokeParticles;

    float smokeTime = 5;
    /// <summary>
    /// After one second with no target, doOverride runs the timers anyway; ticks then deal nothing
    /// and Stop does nothing unless Init ran.
    /// </summary>
    float failSafe = 1;

    bool doOverride;

    /// <summary>
    /// Starts true so Stop before Init is a no-op.
    /// </summary>
    bool stopped = true;

    public bool ignoreRotation;

    void Start()
    {
    }

    public void Init(Damageable damageable)
    {
        Debug.Log("BURN: Init burn debuff: " + damageable.name);
        dmg = damageable;
        timer = tickTime;
        lifeTimer = 0;
        particles.Play();
        smokeParticles.Stop();
        smokeTime = 5;
        stopped = false;
        SoundEngine.Event("Burn", gameObject);
    }

    private void OnDestroy()
    {
        Stop();
    }
    private void FixedUpdate()
    {
        if (dmg != null || doOverride)
        {
            if (lifeTimer < totalTime)
            {
                lifeTimer += Time.fixedDeltaTime;
                if (lifeTimer < totalTime - 1)
                {
                    // A tickTime of 0 leaves timer at 0, so no ticks happen.
                    if (timer > 0)
                    {
                        timer -= Time.fixedDeltaTime;
                        if (timer <= 0)
                        {
                            // Adding keeps the overshoot, so ticks stay on schedule.
                            timer += tickTime;

                            tickDamage();
                        }
                    }
                }
                else
                {
                    // Called every step in the last second; the stopped flag limits its effect to
                    // once.
                    Stop();
                }
            }
            else if (smokeTime > 0)
            {
                smokeTime -= Time.fixedDeltaTime;
            }
        }
        else
        {
            if (failSafe > 0)
            {
                failSafe -= Time.fixedDeltaTime;
            }
            else
            {
                doOverride = true;
            }

        }
    }

    private void LateUpdate()
    {
        if (!ignoreRotation)
        {
            transform.rotation = Quaternion.identity;
        }
    }

    void tickDamage()
    {
        if (dmg)
        {
            SoundEngine.Event("BurnDamage", gameObject);
            float d = damage * Inventory.GetMagicDamageModifier();
            dmg.ReceiveDamage(d, 0, transform.position, transform.position, Damageable.DamageType.FireDot, 0);
        }
    }

    void Stop()
    {
        if (!stopped)
        {
            stopped = true;
            particles.Stop();
            smokeParticles.Play();
            Debug.Log("BURN: START SMOKE");
            SoundEngine.Event("BurnEnd", gameObject);
        }
    }

    public void EndBurn()
    {
        // Example: totalTime 5 sets lifeTimer to 2.5, leaving 1.5 s of ticks. Called after smoke
        // began, ticks resume while the particles stay stopped.
        lifeTimer = totalTime - 2.5f;

    }
}
