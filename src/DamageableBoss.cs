/*
 * Handles a boss's hits and death. ReceiveDamage returns false while the component is disabled,
 * passes a hit on to the character logic only while alive, and otherwise returns true. IsInvul
 * ignores death, unlike the base version. Die only shakes the screen and sends OnDeath, and the
 * corpse update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageableBoss : DamageableCharacter
{
    public override void Die()
    {
        GameTools.WaitFrames(3);
        ScreenShake.ShakeXY(15.0f, 15.0f, 8);
        Debug.Log("BOSS DIE");
        this.gameObject.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
    {
        Debug.Log("Take Damage: " + currentHealth);
        if (!enabled)
            return false;

        if (IsAlive())
        {
            base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
        }

        return true;
    }

    void receiveKillingBlow()
    {
        Debug.Log("FULLY DEAD MATE");
    }

    public override bool IsInvul()
    {
        return invulTimer > 0;
    }

    protected override void updateCorpse()
    {
    }
}
