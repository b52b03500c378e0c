/*
 * Counts hits after which the target is no longer alive, heals the player by one point each time
 * the count reaches requiredCount, then starts the count again.
 */
using UnityEngine;

public class Enchant_Blood : _Enchant
{
    public int requiredCount;
    private int internalCount;

    public override void ActiveAbility(Damageable origin, float damageValue) {
        if(origin.IsAlive() == false) {
            internalCount++;
        }

        if(internalCount >= requiredCount) {
            vampire();
        }
    }

    private void vampire() {
        Debug.Log("HEAL VIA VAMPIRE");

        Damageable player = PlayerGlobal.instance.GetComponent<Damageable>();

        if(player) {
            player.AddHealth(1f);
        }

        internalCount = 0;
    }
}
