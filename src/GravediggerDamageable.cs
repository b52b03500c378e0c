/*
 * Turns a damageable character into a tutorial target that reacts to the player's hits in stages.
 * Each stage is armed by a Wait method, with the melee stage already armed at Start. The next
 * fitting hit clears the stage's flag, ends its prompt, plays its cutscene and stops the player's
 * movement. Health is topped up on every hit, and the damage is still passed on to the base class.
 */
using UnityEngine;

public class GravediggerDamageable : DamageableCharacter
{
    public Cutscene slashDoneCutscene;
    public Cutscene heavyDoneCutscene;
    public Cutscene rollDoneCutscene;
    public Text3DAreaTriggered tutPromptHeavy;
    public Text3DAreaTriggered tutPromptRoll;
    bool didMelee;
    /// <summary>
    /// Set once the heavy or roll stage completes, so WaitForHeavy and WaitForRoll won't arm that
    /// stage or show its prompt again.
    /// </summary>
    bool didHeavy;
    bool didRoll;

    bool waitForMelee;
    bool waitForHeavy;
    bool waitForRoll;

    void OnDestroy()
    {
        Debug.Log("GRAVEDIGGER DESTROY: " + transform.position);
    }

    protected override void Start()
    {
        base.Start();

        waitForMelee = true;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        // Refills health to 999 before the base class applies damage, so each hit starts from the
        // same value.
        SetHealth(999);

        if (PlayerGlobal.instance)
        {

            // Checks run heavy, then roll, then melee, and at most one stage completes per hit.
            // The melee stage accepts any hit, while the others need the player to be in that
            // attack.
            if (waitForHeavy && PlayerGlobal.instance.IsDoingHeavyAttack())
            {
                didHeavy = true;
                waitForHeavy = false;
                if (heavyDoneCutscene)
                {
                    heavyDoneCutscene.Trigger();
                }
                if (tutPromptHeavy)
                {
                    tutPromptHeavy.End();
                }

                PlayerGlobal.instance.SetVelocity(Vector3.zero);

            }
            else if (waitForRoll && PlayerGlobal.instance.IsDoingRollingAttack())
            {

                didRoll = true;
                waitForRoll = false;
                if (rollDoneCutscene)
                {
                    rollDoneCutscene.Trigger();
                }
                if (tutPromptRoll)
                {
                    tutPromptRoll.End();
                }
                PlayerGlobal.instance.SetVelocity(Vector3.zero);

            }
            else if (waitForMelee)
            {
                waitForMelee = false;
                if (slashDoneCutscene)
                {
                    slashDoneCutscene.Trigger();
                }
                PlayerGlobal.instance.SetVelocity(Vector3.zero);
            }
        }

        return base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
    }

    public void WaitForMelee()
    {
        waitForMelee = true;
    }

    public void WaitForHeavy()
    {
        if (!didHeavy)
        {
            Debug.Log("Wait For Heavy");
            waitForHeavy = true;
            if (tutPromptHeavy)
            {
                tutPromptHeavy.Trigger();
            }
        }
    }

    public void WaitForHeavyNoPrompt()
    {
        // Arms the heavy stage even if it was done before, and shows no prompt.
        Debug.Log("Wait For Heavy No Prompt");
        waitForHeavy = true;
    }

    public void WaitForRoll()
    {
        if (!didRoll)
        {
            waitForRoll = true;
            if (tutPromptRoll)
            {
                tutPromptRoll.Trigger();
            }
        }
    }

    //***** ANIMS ******


    public void Anim_StepWalk()
    {
        SoundEngine.Event("GravediggerWalkStep", base.gameObject);
    }
}
