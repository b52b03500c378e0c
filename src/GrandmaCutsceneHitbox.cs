/*
 * A damageable character for a cutscene. It reacts only to standard damage, playing a hurt trigger
 * and fading out its look-at IK. ReceiveDamage or Force sets hit, after which Update lowers the
 * AILookAtIK weight by 3 per second down to zero. Anim_FinishedTeleportOutCutscene hides the
 * object and spawns the ragdoll prefab at bone.
 */
using UnityEngine;

public class GrandmaCutsceneHitbox : DamageableCharacter
{
    private Animator anim;
    public Transform bone;

    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();
        ikControl = GetComponent<AILookAtIK>();
    }

    bool hit = false;
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        // Other damage types are refused with false and never reach the base handling.
        if (type != DamageType.Standard)
            return false;
        base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
        hit = true;
        anim.SetTrigger("cutscene_hurt");
        return true;
    }

    public void Force()
    {
        anim.SetTrigger("cutscene_hurt");
        hit = true;
    }

    private AILookAtIK ikControl;
    protected override void Update()
    {
        base.Update();
        if (hit&&ikControl)
        {
            if (ikControl.masterWeight > 0f)
            {
                // From full weight 1, the IK is off after about 0.33 s.
                ikControl.masterWeight -= Time.deltaTime * 3f;
            }
            if (ikControl.masterWeight < 0f)
            {
                ikControl.masterWeight = 0f;
            }
        }
    }

    public void Anim_FinishedTeleportOutCutscene()
    {
        gameObject.SetActive(false);
        if (ragDollPrefab)
            Instantiate(ragDollPrefab, bone.position, Quaternion.identity);
    }

    public void Hit_PlaySound(string str)
    {
        SoundEngine.Event(str, gameObject);
    }
}
