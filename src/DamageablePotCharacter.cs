/*
 * A character inside a pot shell. Hits first chip the shell away (through its PotChipper) and only
 * stagger the character; once potHealth is used up, the last of the shell falls off and hits hurt
 * as on any character.
 */
using UnityEngine;

public class DamageablePotCharacter : DamageableCharacter
{
    public float potHealth = 4f;
    public float chipsPerDamage = 2f;
    public PotChipper chipper;

    float currentPotHealth;

    protected override void Start()
    {
        base.Start();
        currentPotHealth = potHealth;

        if (!chipper)
            chipper = GetComponentInChildren<PotChipper>();
    }

    public bool HasPotHP()
    {
        return currentPotHealth > 0f;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
    {
        if (!HasPotHP())
            return base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);

        if (!finishedStartup || dmg <= 0f || !CanGetHitByDamageType(type))
            return false;

        if (type == DamageType.Explosion ? IsInvulExp() : IsInvul())
            return false;

        initMeshes();
        currentPotHealth -= dmg;

        if (chipper)
        {
            // The hit that breaks the shell knocks off everything that is left.
            chipper.Chip(originPos, HasPotHP() ? dmg * chipsPerDamage : 0f);
        }

        ScreenShake.ShakeXY(4f, 4f, 4);

        activateInvulFrames(type);
        flash(0.05f, maxFlashes);
        gameObject.SendMessage("GetHit", SendMessageOptions.DontRequireReceiver);

        return true;
    }
}
