/*
 * Relays gameplay state into the hero's Animator and turns Animator event callbacks back into
 * gameplay calls. Each frame Update writes horizontal speed divided by 10 into the speed
 * parameter, and forces it to 0 while the WeaponControl reports an attack. Slash, Dash, climbing
 * and flying calls set Animator bools and triggers directly. The Anim_ and hitstop methods are
 * event receivers that forward to WeaponControl, PlungingAttack or PlayerGlobal. Footstep events
 * pick a foot detector or fall back to a stone step sound.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerAnimation : MonoBehaviour
{
    //force this as a child of the body.
    public Rigidbody body;
    public CharacterMovementControl movement = null;

    WeaponControl weaponControl;
    private Animator anim;
    bool slashing;
    float slashEndTimer;
    float slashTimer;

    public FootStepDetector leftFoot;
    public FootStepDetector rightFoot;


    void Start()
    {
        anim = GetComponent<Animator>();
        
        if (movement)
        {
           
            // WeaponControl comes from the movement object, not from this one. With no movement
            // assigned it stays null, and endSlash then never clears the slash bool.
            weaponControl=movement.gameObject.GetComponent<WeaponControl>();
        }
        if (body == null)
        {
            body = transform.parent.parent.GetComponent<Rigidbody>();
        }
        // The right flag starts true and keeps that value until Slash writes a direction.
        anim.SetBool("right", true);

    }
    private void Update()
    {
        if(anim == null)
        {
            return;
        }
        Vector3 node = movement ? movement.GetVelocity() : body.velocity;
        // Vertical velocity is dropped so falling does not drive the run blend. For example,
        // velocity (3, -8, 4) gives magnitude 5 and a speed parameter of 0.5.
        node.y = 0;
        
        if (movement)
        {
            if (weaponControl!=null && weaponControl.IsAnyAttackActive())
            {
                // During any attack the speed parameter is held at 0 and the rest of the frame is
                // skipped.
                anim.SetFloat("speed", 0 / 10f);
                return;
            }

            anim.SetFloat("speed", node.magnitude / 10f);
            
        }
        else
        {
            anim.SetFloat("speed", node.magnitude / 10f);

        }
    }



    private void FixedUpdate()
    {
        // Only a positive slashEndTimer counts down. Once it crosses zero, endSlash runs exactly
        // once, because the timer is no longer positive on later steps.
        if (slashEndTimer > 0f)
        {

            slashEndTimer -= Time.fixedDeltaTime;
            if(slashEndTimer <= 0f)
            {
                endSlash();
            }
        }
    }


    public void Slash(bool dir)
    {
        if(anim == null)
        {
            return;
        }

        slashing = true;
        // Zeroing the timer stops a pending automatic end from an earlier slash from cutting this
        // one short.
        slashEndTimer = 0;
        anim.SetBool("right", dir);
        anim.SetBool("slash", true);
       
    }

    public bool IsSlashing()
    {
        // True while the slash flag is set or an end countdown is still running.
        return slashEndTimer > 0 || slashing;

    }

    public void EndSlash()
    {
        endSlash();
    }

    void endSlash()
    {
        anim.SetBool("full_charge", false);
        slashing = false;
       
        if(weaponControl!=null && weaponControl.IsAnyAttackActive() == false)
        {
            //we can't end the slash if the slash isn't finished!!
            anim.SetBool("slash", false);
        }
        
        
    }

    public void SetFlying(bool f)
    {
        anim.SetBool("flying", f);
    }

    public void SetBool(string b, bool value)
    {
        anim.SetBool(b, value);
    }

    public void SetFloat(string b,float value)
    {
        // The Animator is fetched lazily because other components can call this before this
        // component's Start, for example DashPower.CheckUpgrade setting rollspeed.
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
        anim.SetFloat(b, value);
    }

    public void Dash()
    {

        if(anim == null)
        {
            return;
        }

        // Clearing slash and gethit alongside the trigger keeps those states from staying set
        // through the roll.
        anim.SetTrigger("dash");
        anim.SetBool("slash", false);
        anim.SetBool("gethit", false);

    }

    public void Step(int value)
    {
        // Steps are silent below 0.5 units per second of body speed. A value of 0 selects the left
        // foot and 1 the right; any other value, or a missing detector, plays a Stone step through
        // SoundEngine.
        if(body.velocity.magnitude > 0.5f)
        {
            if (value == 0 && leftFoot != null)
            {
                leftFoot.Step();
            }
            else if (value == 1 && rightFoot != null)
            {
                rightFoot.Step();
            }
            else
            {
                SoundEngine.Switch("GroundMaterial", "Stone", gameObject);
                SoundEngine.Event("Step", gameObject);
            }
        }
        
    }

    public void LadderStep()
    {
        // Ladder steps always use the Ladder material and skip the speed check that Step applies.
        SoundEngine.Switch("GroundMaterial", "Ladder", gameObject);
        SoundEngine.Event("Step", gameObject);
    }

    public void PreStep()
    {
        SoundEngine.Event("PreStep", gameObject);
    }


    public void SetClimbDir(float tween)
    {
        anim.SetFloat("climb_dir", tween);
    }
    public void StartClimb()
    {
        anim.SetBool("climb", true);
    }

    public void EndClimb()
    {
        anim.SetBool("climb", false);
        // Disabling and re-enabling the Animator resets its state machine, so the climb pose ends
        // at once instead of through a transition.
        anim.enabled = false;
        anim.enabled = true;
    }

    public void SetClimbFrame(float t)
    {
        // Sets layer 0 directly to normalized time t of the Climb state, so the caller's ladder
        // progress, not playback, picks the frame.
        anim.Play("Climb", 0, t);
    }

    public void ClimbOffTopOfLadder(bool v)
    {
        anim.SetBool("climb_off_top", v);
    }

    public void SetOnGround(bool og)
    {
        if(anim)
        {
            anim.SetBool("on_ground", og);
        }
    }


    #region Hitstop anims

    /// <summary>
    /// Unlocks InputLock and re-enables PlayerInputControl on the body's object where they exist,
    /// then lifts the cutscene input pause.
    /// </summary>
    public void ReturnControl()
    {
        var il = body.GetComponent<InputLock>();
        if (il)
        {
            il.Unlock();
        }

        var iv = body.gameObject.GetComponent<PlayerInputControl>();
        if (iv)
        {
            iv.enabled = true;
        }

        PlayerGlobal.instance.UnPauseInput_Cutscene();

    }

    

    public void HolsterWeapon()
    {
        PlungingAttack pa = PlayerGlobal.instance.GetComponent<PlungingAttack>();
        if (pa)
        {
            pa.HolsterWeapon();
        }
    }

    public void BeginPlunge()
    {
        PlungingAttack pa = PlayerGlobal.instance.GetComponent<PlungingAttack>();
        if (pa)
        {
            pa.DoPlunge();
        }
    }

    public void HitRecovered()
    {
        PlayerGlobal.instance.UnPauseInput();
    }

    public void Anim_RollFinished()
    {
        // The end of a roll also runs the weapon's slash-recover step through Anim_SlashRecover.
        PlayerGlobal.instance.EndRollAnim();
        Anim_SlashRecover();
    }

    public void Anim_StartedSlash()
    {
        // Clearing the slash bool once the attack animation has begun consumes the request, so it
        // is acted on only once before the call is passed to WeaponControl.
        anim.SetBool("slash", false);
        weaponControl.Anim_StartedSlash();
    }


    public void Anim_SlashDamage()
    {
        weaponControl.Anim_SlashDamage();
        
    }


    public void Anim_SlashShowVisuals()
    {
        weaponControl.Anim_SlashShowVisuals();
    }

    public void Anim_SlashCheckBulletHits()
    {
        weaponControl.Anim_SlashCheckBulletHits();
    }

    public void Anim_SlashRecover()
    {
        weaponControl.Anim_SlashRecover();
    }

    public void ANIM_FinishInjuredGetUp()
    {
        PlayerGlobal.instance.UnPauseInput_Cutscene();
    }

    public void Anim_PickupCanSpin()
    {
        PlayerGlobal.instance.SetCanSpin(true);
    }

    public void FlipAngle()
    {
    }

    #endregion
}
