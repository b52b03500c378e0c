/*
 * Shield hitbox that reports its own destruction: after the base damage, a dead shield sends
 * ShieldBroken to master, plays a break sound, hides its meshes and destroys the listed objects; a
 * living one plays a hit sound.
 */
using UnityEngine;

public class DamageableShield : DamageableCharacter
{
    public GameObject master;
    public GameObject[] destroyObj;

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, Damageable.DamageType type = Damageable.DamageType.Standard, float hitForce = 1)
    {
        base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);

        if(!IsAlive())
        {
            // SendMessage calls a method named ShieldBroken on master's components; the Brute's
            // version guards against repeat calls.
            master.SendMessage("ShieldBroken");
            SoundEngine.Event("BruteShieldBreak", gameObject);
            for(int a = 0; a < mesh.Length; a++)
            {
                mesh[a].enabled = false;
            }

            for(int b = 0; b < destroyObj.Length; b++)
            {
                Destroy(destroyObj[b]);
            }
        }
        else
        {
            SoundEngine.Event("BruteShieldTakeDamage", gameObject);
        }

        return true;
    }
}
