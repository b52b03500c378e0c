/*
 * A one-hit Damageable plant whose top leans away from the nearby player and is cut by any damage.
 * While the bush is alive, Update tilts plantTop. Cut zeroes health, swaps the top for the base
 * and a particle burst, and switches off this component and its sphere collider.
 */
using UnityEngine;

public class Bush : Damageable
{
    public MeshRenderer plantBase;
    public MeshRenderer plantTop;

    Vector3 difference;

    protected ParticleSystem particles;
    SphereCollider sphereCollider;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        sparkOnHit = false;
        particles = GetComponentInChildren<ParticleSystem>(true);

        currentHealth = 1f;

        sphereCollider = GetComponent<SphereCollider>();
    }

    protected virtual void Update()
    {
        if(IsAlive())
        {
            Vector3 playerPos = PlayerGlobal.instance.transform.position;
            difference = transform.position - playerPos;

            float dist = difference.magnitude;
            float wobbleRange = 2f;
            float wobbleMaxAngle = 30f;

            if(dist < wobbleRange)
            {
                // Yaw comes from the horizontal direction from the player to the bush.
                float totalAngle = Mathf.Atan2(difference.x, difference.z) * Mathf.Rad2Deg;

                // The lean falls linearly from 30 degrees at the player's position to 0 at 2
                // units; at 1 unit it is 15 degrees.
                float angle = wobbleMaxAngle-(dist*(wobbleMaxAngle/wobbleRange));

                plantTop.transform.localRotation = Quaternion.Euler(-90f+angle, totalAngle, -totalAngle);
            }
        }
    }

    public virtual void Cut()
    {
        SoundEngine.Switch("SwordCollision", "Grass", PlayerGlobal.instance.gameObject);

        currentHealth = 0f;

        plantBase.enabled = true;

        plantTop.gameObject.SetActive(false);

        particles.gameObject.SetActive(true);
        // The particles take the top's last tilt, so the burst follows the lean.
        particles.transform.localRotation = plantTop.transform.localRotation;

        particles.Play();

        GameTools.WaitFrames(1);
        this.enabled = false;
        sphereCollider.enabled = false;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        Debug.Log("Bush hit");

        if(IsAlive())
        {
            Cut();
        }
        
        // Returns true for any hit, whether the bush was alive or already cut.
        return true;
    }
}
