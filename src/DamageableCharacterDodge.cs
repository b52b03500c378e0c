/*
 * Turns some incoming hits into dodge messages instead of damage. The first successful roll after
 * the cooldown sends DoDodge and arms a second window, during which another lucky roll sends
 * DoSideDodge even though the cooldown is running. Hits that are not dodged go to the base class
 * unless invulnerable, and a hit that lands clears the cooldown.
 */
using UnityEngine;

public class DamageableCharacterDodge : DamageableCharacter
{
    public bool canDoDodge = true;
    public float dodgeChance = 0.5f;

    public float maxCooldownTime;
    
    private float cooldownTimer;

    private float doubleDodgeTimer;

    public void OnCooldown()
    {
        cooldownTimer = maxCooldownTime;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (cooldownTimer > 0f)
        {
            cooldownTimer -= Time.fixedDeltaTime;
        }

        if (doubleDodgeTimer > 0f)
        {
            doubleDodgeTimer -= Time.fixedDeltaTime;
        }
    }
    
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
    {
        if (!finishedStartup)
        {
            return false;
        }

        // One roll per hit, shared by both dodge branches.
        bool dodged = Random.Range(0f, 1f) < dodgeChance;

        if (canDodge() && dodged)
        {
            gameObject.SendMessage("DoDodge", SendMessageOptions.DontRequireReceiver);
            SetInvul(0.1f);
            OnCooldown();
            doubleDodgeTimer = maxCooldownTime;
            return false;
        }

        // doubleDodgeTimer is only set by the first dodge, so side dodges keep working on lucky
        // rolls until that window runs out.
        if (dodged && doubleDodgeTimer > 0f)
        {
            gameObject.SendMessage("DoSideDodge", SendMessageOptions.DontRequireReceiver);
            SetInvul(0.1f);
            OnCooldown();
            return false;
        }
        
        if (!IsInvul())
        {
            bool didDmg = base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
            if (didDmg)
            {
                // Taking damage clears the cooldown, so the next hit can be dodged again.
                cooldownTimer = 0f;
            }
            return didDmg;
        }
        return false;
    }

    private bool canDodge()
    {
        return canDoDodge && cooldownTimer <= 0f;
    }
    
    public override void IsBeingHomedOn(Bullet b)
    {
        base.IsBeingHomedOn(b);
        // Homing threats only get a side dodge, and they do not arm the double-dodge window.
        bool dodged = Random.Range(0f, 1f) < dodgeChance;
        
        if (canDodge() && dodged)
        {
            gameObject.SendMessage("DoSideDodge", SendMessageOptions.DontRequireReceiver);
            SetInvul(0.1f);
            OnCooldown();
        }
    }
}
