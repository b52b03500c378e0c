/*
 * Boss health that drives crack shaders and phase changes. Each frame, health percent, dipped
 * briefly by a hit, maps through glowCurve to a crack amount on its meshes, along with a looping
 * pulse ring. Damage never leaves health below lowHpThreshold: crossing it, or reaching zero
 * health, calls the boss script's NextPhase, at most once.
 */
using UnityEngine;

public class DamageableLordOfDoors : DamageableCharacter
{
    public float startHp = 40f;
    public bool isGauntlet = true;
    public AnimationCurve glowCurve;

    public LodBoss2 bossScript;

    LordOfDoors master;

    float pulseRadius;

    public float lowHpThreshold;

    public LodSpaghetti lodSpaghetti;

    override protected void Start()
    {
        base.Start();

        master = GetComponent<LordOfDoors>();

        SetHealth(startHp);
    }

    /// <summary>
    /// Runs the same per-frame logic when called by another script.
    /// </summary>
    public void ExternalUpdate()
    {
        Update();
    }

    /// <summary>
    /// Copies the crack and pulse values onto another object's renderers and lodSpaghetti, without
    /// the hit dip.
    /// </summary>
    public void ApplyCracksExternal(GameObject obj)
    {
        float v = glowCurve.Evaluate(GetCurrentHealthPercent());
        // Floored at 0.01 so the crack amount never reaches zero.
        if (v <= 0f)
        {
            v = 0.01f;
        }
        Renderer[] rs = obj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rs.Length; i++)
        {
            if (rs[i])
            {
                rs[i].GetPropertyBlock(propertyBlock);
                propertyBlock.SetFloat("_CrackAmount", v);
                propertyBlock.SetVector("_PulseOrigin", transform.position);
                propertyBlock.SetFloat("_PulseRadius", pulseRadius);
                rs[i].SetPropertyBlock(propertyBlock);
            }
        }

        if (lodSpaghetti)
        {
            lodSpaghetti.SetCracks(v);
        }
    }

    float dmgPulse;

    override protected void Update()
    {
        base.Update();

        if (JustGotHit())
        {
            // For 0.2 s after a hit, this is subtracted from the health percent: at 0.6, the curve
            // is read at 0.4 and climbs back as the dip fades.
            dmgPulse = 0.2f;
        }

        if (dmgPulse > 0f)
        {
            dmgPulse -= Time.deltaTime;
        }

        // Eases toward 34 but resets to 0 once past 30, so the ring keeps expanding and
        // restarting.
        if (pulseRadius < 30f)
        {
            pulseRadius = Mathf.Lerp(pulseRadius, 34f, Time.deltaTime * 0.8f);
        }
        else
        {
            pulseRadius = 0f;
        }
        float v = glowCurve.Evaluate(GetCurrentHealthPercent() - dmgPulse);
        if (v <= 0f)
        {
            v = 0.01f;
        }
        for (int i = 0; i < mesh.Length; i++)
        {
            if (mesh[i])
            {
                mesh[i].GetPropertyBlock(propertyBlock);
                propertyBlock.SetFloat("_CrackAmount", v);
                propertyBlock.SetVector("_PulseOrigin", transform.position);
                propertyBlock.SetFloat("_PulseRadius", pulseRadius);
                mesh[i].SetPropertyBlock(propertyBlock);
            }
        }
    }

    /// <summary>
    /// Left empty so crack values come only from Update and ApplyCracksExternal.
    /// </summary>
    protected override void setCrackAmount(float c)
    {
    }


    bool didLoadNextPhase = false;

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce))
        {
            // For example, with a threshold of 10, health at 12 that takes 5 damage is set back to
            // 10 and the next phase begins.
            if (GetCurrentHealth() < lowHpThreshold)
            {
                SetHealth(lowHpThreshold);
                nextPhase();
            }

            return true;
        }

        return false;
    }

    void nextPhase()
    {
        // The clamp and handleNoHealth both come here; the flag makes NextPhase fire only once.
        if (!didLoadNextPhase)
        {
            didLoadNextPhase = true;
            if (bossScript)
            {
                if (isGauntlet)
                {
                    SoundEngine.Event("Lord_GauntletPhaseEnd", gameObject);
                }
                bossScript.NextPhase();
            }
        }
    }

    /// <summary>
    /// At zero health the boss does not die here; it moves on to the next phase.
    /// </summary>
    protected override void handleNoHealth(Vector3 hitPos, Vector3 dir, Vector3 originPos)
    {
        Debug.Log("LOD NO HP");
        nextPhase();
    }
}
