/*
 * Short sphere sweep from this transform that damages each Player-tagged collider carrying a
 * Damageable and returns how many were hit. The overloads differ only in the positions passed to
 * ReceiveDamage. The first reports this transform as the origin and the contact point as the hit
 * position; the second takes the origin from the caller and uses this transform as the hit
 * position.
 */
using UnityEngine;

public class WeaponHitbox : MonoBehaviour
{
    public float radius = .5f;

    public int CheckHitPlayer()
    {
        int _counter = 0;

        // The sweep is only 0.1 units forward, so it acts as a near-overlap test.
        RaycastHit[] _spheres = Physics.SphereCastAll(transform.position, radius, transform.forward, .1f);

        for (int h = 0; h < _spheres.Length; h++)
        {
            if (_spheres[h].collider.CompareTag("Player"))
            {
                Damageable _hurtbox = _spheres[h].collider.gameObject.GetComponent<Damageable>();

                if (_hurtbox)
                {
                    // Counts colliders, so a player with several tagged colliders that carry
                    // Damageable is damaged and counted once for each of them.
                    _counter++;
                    _hurtbox.ReceiveDamage(1, .5f, transform.position, _spheres[h].point, Damageable.DamageType.Standard, 2f);
                }
            }
        }

        return _counter;
    }

    public int CheckHitPlayer(Vector3 origin)
    {
        int _counter = 0;

        RaycastHit[] _spheres = Physics.SphereCastAll(transform.position, radius, transform.forward, .1f);

        for (int h = 0; h < _spheres.Length; h++)
        {
            if (_spheres[h].collider.CompareTag("Player"))
            {
                Damageable _hurtbox = _spheres[h].collider.gameObject.GetComponent<Damageable>();

                if (_hurtbox)
                {
                    _counter++;
                    // The caller's origin sets the damage source position, which lets the damage
                    // come from the attacker rather than from the weapon.
                    _hurtbox.ReceiveDamage(1f, .5f, origin, transform.position, Damageable.DamageType.Standard, 2f);
                }
            }
        }

        return _counter;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
