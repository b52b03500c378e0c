/*
 * Receives Animator events on a character model and relays them to the AI_Brain on the same object
 * or, if there is none, on its parent, so animation clips can drive attacks, damage, staggers,
 * jumps and backsteps. Attack start and end also switch the Animator's root motion on and off.
 * Sound events go straight to SoundEngine.
 */
using UnityEngine;

public class AI_Animation : MonoBehaviour
{
    private AI_Brain brain;
    private Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        brain = GetComponent<AI_Brain>();
        if (brain == null)
        {
            // The parent is checked for the case where the model sits on a child of the brain's
            // object.
            brain = transform.parent.gameObject.GetComponent<AI_Brain>();
        }
        anim = GetComponent<Animator>();
    }

    public void StartAttack()
    {
        brain.StartAttackAnimation();
        TurnOnRootMotion();
    }

    public void EndAttack()
    {
        brain.EndAttackAnimation();
        TurnOffRootMotion();
    }

    public void TurnOnRootMotion()
    {
        anim.applyRootMotion = true;
    }

    public void TurnOffRootMotion()
    {
        anim.applyRootMotion = false;
    }

    public void StartShoot()
    {
        brain.StartAttackAnimation();
    }

    public void DoDamage()
    {
        brain.ApplyDamage();
    }

    public void PlaySound(string id)
    {
        SoundEngine.Event(id, gameObject);
    }

    public void EndStagger()
    {
        brain.EndStagger();
    }

    public void Jump()
    {
        brain.Jump();
    }

    public void JumpAttackStart()
    {
        brain.SendMessage("JumpAttackStart");
        SoundEngine.Event("Grunt_JumpAttackStart", gameObject);
    }

    public void JumpAttackEnd()
    {
        brain.SendMessage("JumpAttackEnd");
    }

    public void LandAnimation()
    {
        brain.LandAnimation();
    }

    public void EndBackstep()
    {
        brain.SendMessage("EndBackstep");
    }

    public void Zombie()
    {
        // Zombie can arrive before Start has run, so the Animator is fetched here if it is not yet
        // cached.
        if (anim == null) anim = GetComponent<Animator>();
        anim.SetTrigger("zombie");
    }
}
