/*
 * Deep water. Whatever falls in drowns: the player sinks and is put back on safe ground, any other
 * Damageable is killed by drowning. The scene's water is reachable through waterKillPlane, whose
 * height splashes and ripples use as their collision plane.
 */
using UnityEngine;

public class WaterArea : MonoBehaviour {
    public static WaterArea waterKillPlane;

    public bool forceUseKillPlane;

    void Awake() {
        waterKillPlane = this;
    }

    void OnDestroy() {
        if(waterKillPlane == this)
            waterKillPlane = null;
    }

    void OnTriggerEnter(Collider col) {
        if(col.CompareTag("Player")) {
            PlayerGlobal player = PlayerGlobal.instance;
            if(player && !player.IsDrowning() && !player.IsOnMovingPlatform()) {
                Damageable dmg = player.GetComponent<Damageable>();
                if(dmg)
                    dmg.ReceiveDamage(1f, 0f, player.transform.position, player.transform.position, Damageable.DamageType.Drown, 0f);

                player.StartDrowning();
            }
        } else if(col.tag != "MovingPlatform") {
            Damageable dmg = col.GetComponent<Damageable>();
            if(dmg)
                dmg.ReceiveDamage(1000f, 0f, col.transform.position, col.transform.position, Damageable.DamageType.Drown, 0f);
        }
    }
}
