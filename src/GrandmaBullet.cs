/*
 * A bullet that grows from nothing to full size after being shot, leaves a trail of particles and
 * ends itself after ten seconds. Shoot resets scale and lifetime on top of the base shot. Update
 * grows the scale at 2 per second up to 1, applied as 2.4 units, and counts the lifetime down,
 * deactivating pooled bullets and destroying the rest. FixedUpdate emits one particle into an
 * external system every 0.15 s.
 */
using UnityEngine;
using pooling;

public class GrandmaBullet : Bullet
{
    private float scale;
    private Vector3 vScale;

    override public void Shoot(Vector3 dir, float power = 1f)
    {
        base.Shoot(dir, power);
        scale = 0f;
        vScale.x = vScale.y = vScale.z = scale;
        timedEnd = 10f;
        transform.localScale = vScale;
    }

    protected override void Update()
    {
            base.Update();
            if (scale < 1f)
            {
              // Full scale is reached 0.5 s after Shoot; the check below clamps any overshoot.
              scale += Time.deltaTime*2f;
            }
            if (scale>1f)
            {
                scale = 1f;
            }
            vScale.x =  vScale.y = vScale.z = scale*2.4f;
            transform.localScale = vScale;
            if(timedEnd>0f)
            {
                timedEnd-=Time.deltaTime;
                if(timedEnd<=0f)
                {
                    // Pooled bullets are only deactivated so the pool can reuse them, and the
                    // return skips Destroy.
                    if(pooled)
                    {
                        gameObject.SetActive(false);   
                        return;
                    }
                    Destroy(gameObject);
                }
            }
    }
    public ParticleSystem externalParticles;
    float timedEnd = 0f;

    float emitTimer;
    ParticleSystem.EmitParams emitParams;
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (externalParticles)
        {
            // Emits on the step after the timer runs out, then waits 0.15 s again.
            if (emitTimer > 0f)
            {
                emitTimer -= Time.fixedDeltaTime;
                return;
            }
            else
                emitTimer = 0.15f;
            emitParams.position = transform.position;
            externalParticles.Emit(emitParams, 1);
        }
    }

    override protected void destroyOnWall(Collision col)
    {
        // The spark is placed 0.1 units back along shootVector from the contact, so it sits on the
        // near side of the wall.
        createSpark(col.contacts[0].point - shootVector * 0.1f, col.contacts[0].normal, true);
        SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
        if (soundHitEventId != "")
        {
            SoundEngine.Event(soundHitEventId, gameObject);
        }
    }




}
