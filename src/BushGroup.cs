/*
 * Enables the child BushWobble components only while the player is within radius, checking every
 * tickRate seconds of physics time rather than on every step.
 */
using UnityEngine;

public class BushGroup : MonoBehaviour
{
    public float radius = 10f;
    public float tickRate = 0.5f;
    BushWobble[] bushes;
    float timer;
    
    // Start is called before the first frame update
    void Start()
    {
        bushes = GetComponentsInChildren<BushWobble>();

        // A random start phase spreads the checks of different groups over different physics
        // steps.
        timer = Random.Range(0f, tickRate);
    }

    void FixedUpdate()
    {
        timer -= Time.fixedDeltaTime;
        if(timer <= 0f)
        {
            timer = tickRate;
            testDistance();
        }
    }

    void testDistance()
    {
        if(Vector3.Distance(PlayerGlobal.instance.transform.position, transform.position) < radius)
        {
            // Sets enabled on every tick, not only when the player crosses the radius.
            turnOn();
        }
        else
        {
            turnOff();
        }
    }

    void turnOn()
    {
        int i; for(i=0;i<bushes.Length;i++)
        {
            bushes[i].enabled = true;
        }
    }

    void turnOff()
    {
        int i; for(i=0;i<bushes.Length;i++)
        {
            bushes[i].enabled = false;
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
