/*
 * A health pickup: when the player's collider enters its trigger, it adds one health, spawns an
 * optional effect prefab and destroys itself. The static instance shows other code that a pickup
 * currently exists.
 */
using UnityEngine;

public class HpPickup : MonoBehaviour
{
    public static HpPickup instance;
    public GameObject pickupPrefab;

    private void Awake()
    {
        instance = this;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<PlayerGlobal>() != null)
        {
            pickup();
        }
    }

    void pickup()
    {
        PlayerGlobal.instance.GetComponent<DamageablePlayer>().AddHealth(1);
        if (pickupPrefab)
        {
            Instantiate(pickupPrefab, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // The reference is cleared only if it still points here, so destroying an older pickup
        // does not wipe a newer one's registration.
        if (instance == this)
        {
            instance = null;
        }
    }
}
