/*
 * Extends the character damage handling for the knight. Each frame it maps health, a hit flash, a
 * two-second pulse loop and an outside overrideGlow onto the slice and glow values of a material,
 * and sets a drip particle rate. On a hit it plays a flinch, emits drips and bumps the flash; on
 * death it pins the body in place.
 */
using UnityEngine;

public class KnightDamageable : DamageableCharacter
{
    public Material flashMaterial;
    public AnimationCurve curve;

    public AnimationCurve pulseCurve;

    public ParticleSystem particleDripper;

    float flashTween = 0;

    Vector3 position;
    Animator anim;

    float minAmount = 0;
    float pulseTime = 0;

    /// <summary>
    /// Set by KnightBoss during the teleport; each unit lowers the slice value by one and adds 4 to
    /// the glow.
    /// </summary>
    public float overrideGlow = 0;

    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();

    }

    protected override void Update()
    {
        base.Update();

        float percent = currentHealth / maxHealth;

        if (particleDripper)
        {
            var em = particleDripper.emission;
            // Rate is (0.8 - percent) * 25, so 50% health gives 7.5 and 0% gives 20.
            em.rateOverTime = (1 - percent - 0.2f) * 25;
        }

        // Grows from 0 at full health to 0.25 at zero health, lowering the resting slice value.
        minAmount = (1 - percent) * 0.25f;

        float value = 1 - curve.Evaluate(flashTween);

        value = value * (1 - minAmount) - minAmount;

        pulseTime += Time.deltaTime * 0.5f;
        if (pulseTime >= 1)
        {
            pulseTime -= 1;
        }

        if (flashTween > 0)
        {
            // Each hit adds 0.15 to the flash, which then wears off by one per second.
            flashTween -= Time.deltaTime;
        }
        if (flashMaterial)
        {
            flashMaterial.SetFloat("_SliceAmount", value - overrideGlow);
            float baseGlow = 1 + 9 * (1 - value);
            flashMaterial.SetFloat("_Glow", overrideGlow * 4 + (baseGlow * 0.5f + 0.5f * baseGlow * pulseCurve.Evaluate(pulseTime)));
        }
    }



    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {

        if (!IsInvul())
        {
            // The flinch plays on layer 1 before the base check, so it plays even when the base
            // then rejects the damage.
            anim.Play("Flinch", 1);
        }

        if (!base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce))
        {
            return false;
        }

        if (particleDripper)
        {
            particleDripper.Emit(5);
        }

        flashTween += 0.15f;

        GameTools.WaitFrames(3);

        return true;
    }


    public override void Die()
    {
        onDeathActions();
        anim.SetBool("dead", true);
        // Saves the death position so that updateDead can hold the body there.
        position = transform.position;

        SoundEngine.Event("BossDead", gameObject);
    }

    protected override void updateDead()
    {
        transform.position = position;
    }


}
