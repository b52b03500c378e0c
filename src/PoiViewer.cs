/*
 * Collects look-at requests for one head IK through a static instance and applies them each frame.
 * PointOfInterest calls LookAt on every physics step, and each call sets a lease of two steps that
 * FixedUpdate counts down. When requests stop, the lease runs out after two physics steps. While
 * the lease holds, Update forwards the latest point and power to the IK.
 */
using UnityEngine;

public class PoiViewer : MonoBehaviour
{
    public static PoiViewer instance;

    public AILookAtIK lookIk;
    private float weight = 0;

    private bool lookThisFrame;
    private int lookTimer;
    private Vector3 lookingAtPoint;
    private float lookingAtPower;

    private void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void FixedUpdate()
    {
        if(lookTimer > 0)
        {
            lookTimer--;
        }
    }

    private void Update()
    {
        if (lookTimer > 0)
        {
            if (lookIk && lookingAtPower > 0)
            {
                lookIk.LookAt(lookingAtPoint, lookingAtPower);
                weight = lookingAtPower;
            }
        }
        else
        {
            if(weight > 0)
            {
                weight -= Time.deltaTime * 3f;
                if (weight <= 0)
                {
                    weight = 0;
                }

                lookIk.SetWeight(weight);
            }
        }
    }

    public void LookAt(Vector3 p, float power)
    {
        // Setting the lease to 2 rather than 1 covers frames that run Update before the next
        // physics step.
        lookTimer = 2;
        lookThisFrame = true;
        lookingAtPoint = p;
        lookingAtPower = power;
    }
}
