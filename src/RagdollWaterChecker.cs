/*
 * Makes a ragdoll part float once it enters a trigger on the Water layer. It takes that collider's
 * transform height as the surface and nudges the body's velocity toward it each physics step.
 */
using UnityEngine;

public class RagdollWaterChecker : MonoBehaviour
{
    private Rigidbody body;
    Vector3 water;
    bool floating = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if (floating && body != null)
        {
            Vector3 velocity = body.velocity;

            // Within 0.1 below the surface no push is applied, leaving a band where the part
            // settles.
            if(transform.position.y < water.y - 0.1f)
            {
                velocity += Vector3.up * 0.8f;
            } else if(transform.position.y > water.y)
            {
                velocity += Vector3.down * 0.6f;
            }

            // Under the surface, vertical speed loses 15 percent per step; horizontal speed always
            // loses 2 percent, damping the bobbing.
            if (transform.position.y < water.y)
            {
                velocity.y *= 0.85f;
            }

            velocity.x *= 0.98f;
            velocity.z *= 0.98f;

            body.velocity = velocity;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            water = other.transform.position;
            floating = true;
            body = GetComponent<Rigidbody>();
            // Gravity stays off from here on; the velocity pushes in FixedUpdate take its place.
            body.useGravity = false;
        }
    }
}
