/*
 * A pickup that heals the player to full and destroys itself when a Player-tagged collider stays
 * in its trigger. A positive timeFromStartToExist removes the pickup after that many seconds; zero
 * or less keeps it indefinitely.
 */
using UnityEngine;

public class HealBox : MonoBehaviour
{
    public float timeFromStartToExist;

    void FixedUpdate()
    {
        if (timeFromStartToExist > 0f)
        {
            timeFromStartToExist -= Time.fixedDeltaTime;
            if (timeFromStartToExist <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }

    void doHeal()
    {
        if (PlayerGlobal.instance)
        {
            PlayerGlobal.instance.HealToFull();
        }

        Destroy(gameObject);
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            doHeal();
        }
    }
}
