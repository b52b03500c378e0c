/*
 * Arrow that passes through Damageables, hurting vulnerable ones with standard damage, and
 * restores its launch velocity; on anything else it sparks, shakes the screen and is destroyed.
 */
using UnityEngine;

public class PiercingArrow : ArrowBullet {
    protected Vector3 velocity;

    public override void Shoot(Vector3 dir, float power = 1)
    {
        base.Shoot(dir, power);
        // The launch velocity is kept so it can be restored after collisions change it.
        velocity = body.velocity;
    }

    protected override void destroySelf(Collision col)
    {
        deathContactPoint = col.contacts[0].point;
        Damageable d = col.collider.gameObject.GetComponent<Damageable>();
        if(d){
            
            if(!d.IsInvul() || ignoreInvul){
                d.ReceiveDamage(damage,poiseDamage,col.contacts[0].point-shootVector,col.contacts[0].point,Damageable.DamageType.Standard,1);
                createSpark(col.contacts[0].point,-shootVector);
				SoundEngine.Switch("ArrowCollision", "Enemy", gameObject);
				SoundEngine.Event("ArrowHit", gameObject);
            }

            // Steps one unit past the target along the launch direction before restoring the
            // speed.
            transform.position += velocity.normalized;
            body.velocity = velocity;
        }else{
            createSpark(col.contacts[0].point - shootVector*0.1f,col.contacts[0].normal,true);
			ScreenShake.ShakeXY(6,6,8,0,null);
			SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
			SoundEngine.Event("ArrowHit", gameObject);
            Destroy(gameObject);
        }

        if(pulse){
            pulse.enabled = false;
        }
    }
}
