/*
 * An arrow that pierces damageable targets and sticks in anything else, and that can later be
 * flown back to a point with Recall.
 */
using UnityEngine;

public class ReturningArrow : PiercingArrow
{
    Vector3 startScale;

    protected override void Start()
    {
        base.Start();
        startScale = transform.localScale;
    }

    /// <summary>
    /// On a Damageable the arrow deals damage unless the target is invulnerable and ignoreInvul is
    /// off. It keeps flying by stepping one unit along its velocity. Anything else stops it: it
    /// backs 2 units along forward, goes kinematic and gets its start scale back.
    /// </summary>
    protected override void destroySelf(Collision col)
    {
        deathContactPoint = col.contacts[0].point;
        Damageable target = col.collider.gameObject.GetComponent<Damageable>();

        if (target)
        {
            if (!target.IsInvul() || ignoreInvul)
            {
                target.ReceiveDamage(damage, poiseDamage, col.contacts[0].point - shootVector, col.contacts[0].point);
                createSpark((col.contacts[0].point), -shootVector, false);
                SoundEngine.Switch("ArrowCollision", "Enemy", gameObject);
                SoundEngine.Event("ArrowHit", gameObject);
                body.velocity = velocity;
            }
            transform.position += velocity.normalized;
            body.velocity = velocity;
        }
        else
        {
            velocity = Vector3.zero;
            body.velocity = velocity;
            alive = false;
            createSpark(col.contacts[0].point - shootVector * 0.1f, col.contacts[0].normal, true);
            ScreenShake.ShakeXY(6,6,8);

            SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
            SoundEngine.Event("ArrowHit", gameObject);

            transform.position -= transform.forward * 2f;
            body.isKinematic = true;

            transform.localScale = startScale;
        }

        if (pulse)
        {
            pulse.enabled = false;
        }
    }

    /// <summary>
    /// Returns true once the arrow is within 2 units of toPoint. Otherwise it turns physics back on
    /// and adds 30 units per second squared toward the point, scaled by the fixed step, each call.
    /// </summary>
    public bool Recall(Vector3 toPoint)
    {
        alive = true;
        Vector3 diff = toPoint - transform.position;
        if(diff.magnitude <= 2f)
        {
            return true;
        }
        body.isKinematic = false;
        diff.Normalize();
        velocity += diff * Time.fixedDeltaTime * 30f;
        body.velocity = velocity;
        return false;
    }

    /// <summary>
    /// The empty override turns off the base arrow's elevation handling.
    /// </summary>
    protected override void maintainElevation()
    {

    }
}
