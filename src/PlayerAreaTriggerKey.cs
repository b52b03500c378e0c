/*
 * A key driven by the player's presence: entering the trigger unlocks it, or locks it when
 * lockOnEnter is set, and records the player's health. It can also lock when the player leaves, or
 * when health falls below the value recorded at entry.
 */
using UnityEngine;

public class PlayerAreaTriggerKey : BaseKey
{
    public bool lockOnLeave;
    public bool lockOnDamage;
    public bool lockOnEnter;
    private int hp;

    void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Player"))
        {
            if (lockOnEnter)
            {
                Lock();
            }
            else
            {
                Debug.Log("BATTLETEST: Unlock trigger");
                Unlock();
            }
            hp = PlayerGlobal.instance.GetHealth();
        }
    }

    public override bool NeverHasId()
    {
        return true;
    }

    void OnTriggerExit(Collider c)
    {
        if (lockOnLeave)
        {
            if (c.CompareTag("Player"))
            {
                Lock();
            }
        }
    }

    void FixedUpdate()
    {
        // Before any entry hp is 0, so only health below 0 would lock here.
        if (lockOnDamage && PlayerGlobal.instance.GetHealth() < hp)
        {
            Lock();
        }
    }
}
