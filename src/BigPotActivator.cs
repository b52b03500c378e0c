/*
 * Keeps a pot character invulnerable while this lock is shut, then on unlock hands the pot to its
 * combat brain and removes itself. The first time the player enters the trigger, it plays an
 * animation once.
 */
using UnityEngine;

public class BigPotActivator : BaseLock
{
    public PotMimicMelee potBrain;
    public DamageablePotCharacter damageable;

    public Animator anim;
    public string animationTrigger;

    private void FixedUpdate()
    {
        if (IsLocked())
        {
			// The 0.1 s invulnerability is renewed every physics step, so it runs out shortly
			// after the lock opens.
			damageable.SetInvul (0.1f);
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();

        potBrain.ExternalEngage();

        gameObject.SetActive(false);
        GameSave.GetSaveData().SetKeyState("pot_dance_fight", false, false);
    }

    bool activated = false;

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player") && !activated)
        {
            if(anim)
            {
                anim.SetTrigger(animationTrigger);
            }
            activated = true;
        }
    }
}
