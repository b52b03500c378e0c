/*
 * A sphere of an attack. Check(time) makes it live for that many seconds, during which it hits the
 * player once if the player comes within radius.
 */
using UnityEngine;

public class SphereHitbox : MonoBehaviour {
    public float radius = 1f;
    public float damage = 1f;
    public float poiseDamage = 0.5f;
    public float hitForce = 2f;

    float timer;
    bool hitDealt;

    public void Check(float time)
    {
        timer = time;
        hitDealt = false;
        checkHit();
    }

    void FixedUpdate()
    {
        if (timer > 0f)
        {
            timer -= Time.fixedDeltaTime;
            checkHit();
        }
    }

    void checkHit()
    {
        if (hitDealt)
            return;

        RaycastHit[] spheres = Physics.SphereCastAll(transform.position, radius, transform.forward, 0.1f);
        for (int h = 0; h < spheres.Length; h++)
        {
            if (spheres[h].collider.CompareTag("Player"))
            {
                Damageable hurtbox = spheres[h].collider.gameObject.GetComponent<Damageable>();
                if (hurtbox && hurtbox.ReceiveDamage(damage, poiseDamage, transform.position, spheres[h].point, Damageable.DamageType.Standard, hitForce))
                {
                    hitDealt = true;
                    return;
                }
            }
        }
    }
}
