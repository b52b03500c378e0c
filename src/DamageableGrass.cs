/*
 * Breaks a grass object on its first hit. It removes its collider and this component so the object
 * cannot be hit again, swaps in replaceMesh, and spawns the particles prefab with each rigidbody
 * flung away from the hit origin. The hit is always reported as received.
 */
using UnityEngine;

public class DamageableGrass : MonoBehaviour
{
    public Mesh replaceMesh;

    public GameObject particles;

    public virtual bool ReceiveDamage(Vector3 originPos, Vector3 hitPos, Damageable.DamageType type = Damageable.DamageType.Standard, float hitForce = 1)
    {
        Collider col = GetComponent<Collider>();
        if(col)
        {
            Destroy(col);
        }
        // Destroy takes effect at the end of the frame, so the rest of this method still runs.
        Destroy(this);
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if(meshFilter)
        {
            meshFilter.mesh = replaceMesh;
            
        }
        if(particles)
        {
            Rigidbody[] particleRbs = UnityEngine.Object.Instantiate(particles, transform.position, transform.rotation).GetComponentsInChildren<Rigidbody>();
            if(particleRbs != null)
            {
                for(int i = 0; i < particleRbs.Length; i++)
                {
                    float rand = UnityEngine.Random.Range(0.9f, 1.4f);
                    // Example: a chunk due east of the origin, with hitForce 1 and rand 1, gets
                    // ((1,0,0) + (0,1,0)) * 7 = (7,7,0). The added up vector always lifts the
                    // chunk, and the sum is not renormalized.
                    particleRbs[i].velocity = ((particleRbs[i].position - originPos).normalized + Vector3.up) * 7 * hitForce * rand;
                    // Reusing the velocity as angular velocity makes each chunk spin in proportion
                    // to how fast it flies.
                    particleRbs[i].angularVelocity = particleRbs[i].velocity;

                }
            }
        }
        return true;
    }
}
