/*
 * Deals area damage from a spherical impact. For the first maxTime seconds, each physics step
 * damages either the player, by distance from the centre, or every Damageable the sphere touches.
 * AoeDamageCast is a single hit on everything except colliders tagged Player.
 */
using UnityEngine;

public class SlamImpact : MonoBehaviour
{
    protected SphereCollider sphereCollider;

    public float maxTime = 0.1f;

    public bool playerOnly = true;

    public _Enchant enchant;

    public Damageable.DamageType type = Damageable.DamageType.Explosion;

    void Start()
    {
        sphereCollider = GetComponent<SphereCollider>();
    }

    void FixedUpdate()
    {
        if (maxTime > 0)
        {
            if (playerOnly)
            {
                // Uses the collider's unscaled radius, unlike AoeDamageCast.
                if (Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) < sphereCollider.radius)
                {
                    DamageablePlayer player = PlayerGlobal.instance.GetComponent<DamageablePlayer>();

                    Vector3 dist = PlayerGlobal.instance.transform.position - transform.position;
                    if (player)
                    {
                        // The hit point is one unit past the player, on the side away from the
                        // impact centre.
                        player.ReceiveDamage(1, 5, transform.position, dist.normalized + PlayerGlobal.instance.transform.position, type, 2);

                        if (enchant)
                        {
                            
                            Debug.Log("Enchant used");
                            enchant.ActiveAbility(player,1);
                        }
                    }
                }
            }
            else
            {
                // A short upward sweep with the sphere's radius, used to gather the colliders near
                // the impact.
                RaycastHit[] hit = Physics.SphereCastAll(transform.position, sphereCollider.radius, Vector3.up, 0.1f);
                for (int i = 0; i < hit.Length; i++)
                {
                    Damageable d = hit[i].collider.gameObject.GetComponent<Damageable>();
                    if (d)
                    {
                        d.ReceiveDamage(1, 5, transform.position, d.transform.position, type);
                    }
                }
            }
        }
        // Keeps counting down every step; once maxTime is at or below zero, no more damage is
        // dealt.
        maxTime -= Time.fixedDeltaTime;
    }

    public void AoeDamageCast(float damage, float poiseDamage)
    {
        // Fetches the collider here so the cast works even if Start has not run yet.
        sphereCollider = GetComponent<SphereCollider>();
        // The radius is scaled by localScale.x; for example, radius 2 at scale 3 gives 6.
        float radius = sphereCollider.radius * transform.localScale.x;

        RaycastHit[] hits = Physics.SphereCastAll(transform.position, radius, Vector3.up, 0.1f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (!hits[i].collider.CompareTag("Player"))
            {
                Damageable d = hits[i].collider.gameObject.GetComponent<Damageable>();
                if (d)
                {
                    d.ReceiveDamage(damage, poiseDamage, transform.position, hits[i].point, type);
                }
            }
        }
    }
}
