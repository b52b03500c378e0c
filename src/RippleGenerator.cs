/*
 * Spawns ripple prefabs at this position, randomly turned, more or less often depending on whether
 * the parent rigidbody moves horizontally.
 */
using UnityEngine;

public class RippleGenerator : MonoBehaviour
{
    public GameObject singleRipplePrefab;
    public float timeBetweenRipples;

    Rigidbody body;

    // Start is called before the first frame update
    void Start()
    {
        // Reads the parent's Rigidbody, so this object needs a parent. Without a body it acts as
        // if still.
        body = transform.parent.GetComponent<Rigidbody>();
    }

    float timer = 0f;

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        Vector3 bodyVel = Vector3.zero;
        if (body)
        {
            bodyVel.x = body.velocity.x;
            bodyVel.z = body.velocity.z;
        }
        // A horizontal speed over 0.1 uses timeBetweenRipples. A still body ripples every 0.5
        // seconds.
        if(bodyVel.magnitude > 0.1f)
        {
            if(timer >= timeBetweenRipples)
            {
                // Subtracting the interval instead of zeroing keeps the leftover time for the next
                // ripple.
                timer -= timeBetweenRipples;
                createRipple();
            }
        }
        else
        {
            if (timer >= 0.5f)
            {
                timer -= 0.5f;
                createRipple();
            }
        }
    }

    void createRipple()
    {
        Instantiate(singleRipplePrefab, transform.position, Quaternion.Euler(0f, Random.Range(0f,360f), 0f));
    }
}
