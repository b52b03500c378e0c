/*
 * A race gate whose visibility is driven by the material's _Cutoff, set to 1 - tween each frame.
 * Enabling the object or calling TurnOn fades it in over one second. The first trigger by any
 * collider, or Despawn, fades it out and deactivates the object when the fade ends. Pulse briefly
 * raises _Glow unless the door was already triggered.
 */
using UnityEngine;

public class RaceDoor : MonoBehaviour
{
    bool triggered = false;
    MeshRenderer theRenderer;
    Material material;
    float tween;
    bool tweenOn;
    float pulseTween;

    void Start()
    {
        theRenderer = GetComponent<MeshRenderer>();
        material = theRenderer.material;
    }

    void FixedUpdate()
    {

    }

    void Update()
    {
        updatePulse();

        if (tweenOn)
        {
            if (tween < 1)
            {
                tween += Time.deltaTime;
            }
        }
        else
        {
            if (tween > 0)
            {
                tween -= Time.deltaTime;
                if (tween <= 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }
        material.SetFloat("_Cutoff", 1f - tween);
    }

    void OnTriggerEnter(Collider other)
    {
        triggerDoor();
    }

    public bool IsTriggered()
    {
        return triggered;
    }

    public void Despawn()
    {
        triggered = false;
        deactivateDoor();
    }

    void triggerDoor()
    {
        if (!triggered)
        {
            triggered = true;
            tweenOn = false;
            tween = 1;
            Debug.Log("Trigger Door!");
        }
    }

    void deactivateDoor()
    {
        tween = 1;
        tweenOn = false;
    }

    void OnEnable()
    {
        tweenOn = true;
        tween = 0;
    }

    public void TurnOn()
    {
        tweenOn = true;
        tween = 0;
        // Setting the object active also runs OnEnable, which sets the same values.
        gameObject.SetActive(true);
    }

    void updatePulse()
    {
        if (pulseTween > 0)
        {
            pulseTween -= Time.deltaTime / 0.2f;
        }
        // After a pulse, glow decays from 6 to 4 over 0.2 seconds.
        material.SetFloat("_Glow", 4f + pulseTween * 2);
    }

    public void Pulse()
    {
        if (!triggered)
        {
            pulseTween = 1f;
        }
    }
}
