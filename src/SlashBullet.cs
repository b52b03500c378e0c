/*
 * Slash projectile that damages what it hits without stopping. On touching anything with a
 * Damageable it deals damage unless that target is invulnerable, then steps forward and resumes
 * its original velocity. A surface without a Damageable makes a spark, a screen shake and a wall
 * sound, and destroys the slash.
 */
using UnityEngine;

public class SlashBullet : Bullet
{
    Vector3 velocity;
    public override void Shoot(Vector3 dir, float power = 1)
    {
        base.Shoot(dir, power);
        // Keeps the launch velocity so it can be restored after passing a target and used for
        // facing.
        velocity = body.velocity;
    }
    protected override void destroySelf(Collision col)
    {
        deathContactPoint = col.contacts[0].point;
        Damageable dmg = col.collider.gameObject.GetComponent<Damageable>();
        if (dmg)
        {
            if (dmg.IsInvul() == false)
            {
                dmg.ReceiveDamage(damage, poiseDamage, col.contacts[0].point - shootVector, col.contacts[0].point, Damageable.DamageType.Standard);
                createSpark(col.contacts[0].point, -shootVector);
                SoundEngine.Switch("ArrowCollision", "Enemy", gameObject);
                SoundEngine.Event("ArrowHit", gameObject);
            }
            // Steps 1 unit along its path and restores the stored velocity, so the hit doesn't
            // slow it; invulnerable targets are passed through without damage.
            transform.position += velocity.normalized; body.velocity = velocity;
            return;
        }
        createSpark(col.contacts[0].point - shootVector * .1f, col.contacts[0].normal, true);
        ScreenShake.ShakeXY(6f, 6f);
        SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
        SoundEngine.Event("ArrowHit", gameObject);
        Destroy(gameObject);
    }

    protected override void Update()
    {
        base.Update();
        float angle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg;
        // Faces opposite its travel direction.
        transform.rotation = Quaternion.Euler(0, 180 + angle, 0);
    }
}
