/*
 * A key that unlocks when any collider enters while it is locked, lowering the visual child plate
 * and playing a sound. It stays unlocked while at least one collider remains inside and for at
 * least resetTime seconds; a positive relockTime locks it that many seconds after the press
 * whether or not anything is still on it.
 */
using UnityEngine;

public class PressurePlate : BaseKey
{
    Transform visualPlate;

    Vector3 locked;
    Vector3 unlocked;
    public float resetTime;
    public float relockTime;
    float timer;
    float relockTimer;
    /// <summary>
    /// Enter events minus exit events; every collider counts, not only the player.
    /// </summary>
    int colliderCount;

    void Start()
    {
        if (transform.childCount > 0)
            visualPlate = transform.GetChild(0);
        locked = new Vector3(0f, 0f, 0f);
        unlocked = new Vector3(0f, -0.08f, 0f);
    }

    void Update()
    {
        if (timer > 0f)
        {
            timer -= Time.deltaTime;
            // Retried each frame while the timer runs, so an empty plate locks on the frame the
            // timer runs out.
            doLock();
        }
        if (relockTimer > 0f)
        {
            relockTimer -= Time.deltaTime;
            if (relockTimer <= 0f)
            {
                Lock();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        colliderCount++;
        if (IsLocked())
        {
            Debug.Log("Entered collider: " + other.name + " count: " + colliderCount);
            Unlock();
            timer = resetTime;
            relockTimer = relockTime;
            // Assumes a child plate exists; Start only sets it when there is a child.
            visualPlate.localPosition = unlocked;
            SoundEngine.Event("PanelButton", gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        colliderCount--;
        doLock();
    }

    void doLock()
    {
        if (colliderCount <= 0)
        {
            if (timer <= 0f)
            {
                visualPlate.localPosition = locked;
                Lock();
            }
        }
    }

}
