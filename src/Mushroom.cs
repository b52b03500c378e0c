/*
 * A damageable mushroom that pops when hit. It plays a sound, optionally spawns a pop effect,
 * shrinks to nothing and turns invulnerable. After timeBeforeRespawn it regrows over respawnTime
 * along growCurve and can be hit again once back at half size. Its scale wobbles all the while,
 * with sine on x and z and cosine on y, scaled by baseScale and wobbleAmount.
 */
using UnityEngine;

public class Mushroom : DamageSingle {
    public float timeBeforeRespawn = 5;
    public float respawnTime = 1;

    public GameObject popPrefab;

    float scale = 1;

    public AnimationCurve growCurve;

    public float wobbleSpeed;
    public Vector3 wobbleAmount;

    protected override void Start()
    {
        base.Start();
        baseScale = transform.localScale;

        // A random starting phase keeps neighbouring mushrooms from wobbling in step.
        sinVal = Random.Range(0, 360);
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, Damageable.DamageType type = Damageable.DamageType.Standard, float hitForce = 1)
    {
        // Hits are refused while the mushroom is below half size.
        if(scale <= 0.5f) { 
            return false;
        }
        SoundEngine.Event("MushroomHit", gameObject);
        base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
        currentHealth = 999;
        // Starts the respawn countdown that Update reads.
        hitTimer = timeBeforeRespawn;
        if (popPrefab)
        {
            Instantiate(popPrefab, transform.position, transform.rotation);
            transform.localScale = Vector3.zero;
        }
        SetInvul(999);
        return true;
    }

    float hitTimer;
    float timer;

    Vector3 baseScale;
    Vector3 sinScale;
    float sinVal = 0;

    protected override void Update()
    {
        base.Update();
        sinVal += Time.deltaTime * wobbleSpeed;



        sinScale.x = sinScale.z = Mathf.Sin(sinVal);
        sinScale.y = Mathf.Cos(sinVal);

        sinScale.x *= wobbleAmount.x * baseScale.x;
        sinScale.y *= wobbleAmount.y * baseScale.y;
        sinScale.z *= wobbleAmount.z * baseScale.z;


        if (hitTimer > 0)
        {
            // Shrinking starts 0.1 s after the hit, at 10 per second, so it vanishes about 0.1 s
            // later.
            if (hitTimer < timeBeforeRespawn - 0.1f)
            {
                if (scale > 0)
                {
                    scale -= Time.deltaTime * 10f;
                }
            }
            hitTimer -= Time.deltaTime;
            if (hitTimer <= 0)
            {
                // Setting timer to 1 starts the regrowth, which counts down to 0.
                timer = 1;
                SoundEngine.Event("MushroomRespawn", gameObject);
            }
            if (scale < 0)
            {
                scale = 0;
            }
        }
        if (timer > 0)
        {
            timer -= Time.deltaTime / respawnTime;
            // With respawnTime 1, half a second in the timer is 0.5 and the scale is
            // growCurve(0.5).
            scale = Mathf.Lerp(0, 1f, growCurve.Evaluate(1 - timer));
            if (scale >= 0.5f)
            {
               SetInvul(0);
            }
        }

        // The wobble is multiplied by scale too, so it disappears while the mushroom is hidden.
        transform.localScale = baseScale * scale + sinScale * scale;
    }
}
