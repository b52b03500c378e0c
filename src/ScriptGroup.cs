/*
 * Every tickRate seconds, enables all child MonoBehaviours when the player is within radius and
 * disables them otherwise.
 */
using UnityEngine;

public class ScriptGroup : MonoBehaviour
{
    MonoBehaviour[] scripts;
    public float radius = 10;
    public float tickRate = 0.5f;
    float timer;
    // Start is called before the first frame update
    void Start()
    {
        // Includes this component itself, which is why turnOff re-enables it.
        scripts = GetComponentsInChildren<MonoBehaviour>();
        // A random first delay spreads the checks of many groups across different steps.
        timer = Random.Range(0, tickRate);
    }

    void FixedUpdate()
    {
        timer -= Time.fixedDeltaTime;
        if(timer <= 0)
        {
            timer = tickRate;
            testDistance();
        }
    }

    void testDistance()
    {
        if (Vector3.Distance(PlayerGlobal.instance.transform.position,transform.position) < radius)
        {
            turnOn();
        }
        else
        {
            turnOff();
        }
    }

    void turnOn()
    {
        for (int i = 0; i < scripts.Length; i++)
        {
            scripts[i].enabled = true;
        }
    }

    void turnOff()
    {
        for (int i = 0; i < scripts.Length; i++)
        {
            scripts[i].enabled = false;
        }
        // Keeps this group ticking so it can switch the scripts back on.
        this.enabled = true;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(this.transform.position, radius);
    }

}
