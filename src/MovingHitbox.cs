/*
 * Damages a Player-tagged object, with 1 damage and 5 poise damage, while canDamage is set.
 * Trigger and collision entries deal damage on contact. With fixedCheck on, FixedUpdate also tests
 * a sphere of radius every physics step, taking the radius from a SphereCollider when one is
 * present. After an overlap hit the sphere test waits maxCooldown seconds, and disabling the
 * object clears that wait. The cooldown does not throttle contact hits.
 */
using UnityEngine;

public class MovingHitbox : MonoBehaviour
{
    public bool fixedCheck = false;
    public bool canDamage = false;
    private float maxCooldown = 2f;
    private float cooldown = 0f;
    public float radius = 1f;
    /// <summary>
    /// Reused buffer for OverlapSphereNonAlloc so the test doesn't allocate; it holds at most 50
    /// results.
    /// </summary>
    private Collider[] colliders = new Collider[50];
    private SphereCollider sCol;

    private void OnDisable()
    {
        // A re-enabled hitbox can strike on its first physics step.
        cooldown = 0f;
    }

    void Start()
    {
        sCol = GetComponent<SphereCollider>();
        if (sCol)
            radius = sCol.radius;
    }


    void OnTriggerEnter(Collider other)
    {
        if (canDamage && other.CompareTag("Player"))
        {
            Damageable d = other.GetComponent<Damageable>();
            if (d)
            {
                d.ReceiveDamage(1f, 5f, transform.position, transform.position);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (canDamage && collision.collider.CompareTag("Player"))
        {
            Damageable d = collision.collider.GetComponent<Damageable>();
            if (d)
            {
                d.ReceiveDamage(1f, 5f, transform.position, transform.position);
            }
        }
    }

    Vector3 latePos;
    void LateUpdate()
    {
        if (fixedCheck)
        {
            latePos = transform.position;
        }
    }

    void FixedUpdate()
    {
        if (cooldown > 0f)
        {
            cooldown -= Time.fixedDeltaTime;
            return;
        }
        if (fixedCheck && canDamage)
        {
            int count = Physics.OverlapSphereNonAlloc(transform.position, radius, colliders);
            for (int i = 0; i < count; i++)
            {
                if (count < colliders.Length && colliders[i].transform.CompareTag("Player"))
                {
                    Damageable d = colliders[i].transform.gameObject.GetComponent<Damageable>();
                    if (d)
                    {
                        d.ReceiveDamage(1f, 5f, transform.position, transform.position);
                    }
                    // Set for any Player overlap, with or without a Damageable, so the 2 s wait
                    // starts either way.
                    cooldown = maxCooldown;
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
