/*
 * Performs a timed roll for any character, with input buffering inherited from BufferableInput.
 * Dash checks the InputLock and cooldown, then locks input for maxDashTime, grants
 * invulnerability, cancels the weapon, turns the character and can switch it to a dash physics
 * layer. FixedUpdate drives velocity along the stored direction through speedTween until the timer
 * expires; endDash then restores the layer and starts the cooldown. Update retries a buffered dash
 * every frame, so a press made during lock or cooldown fires as soon as it is allowed.
 */
using UnityEngine;


public class DashPower : BufferableInput
{
    public float maxDashTime;
    public float dashSpeed;
    public AnimationCurve speedTween;
    public string dashLayer;
    public float cooldownTime;
    private int defaultLayer;
    private Vector3 dashVector;
    protected float dashTimer;
    CharacterMovementControl control;
    InputLock inputLock;
    WeaponControl weapon;
    PlayerAnimation animationControl;
    DamageableCharacter damageableComponent;
    FeatherParticleController feathers;
    IceController iceControl;
    public float invulTime = 0.2f;
    bool playerDash;
    float cooldownTimer;
    bool rollFlag;


    // Start is called before the first frame update
    protected virtual void Start()
    {
        // CheckUpgrade runs before the component lookups and fetches PlayerAnimation itself,
        // because it needs the animator before that field is assigned.
        CheckUpgrade();

        control = GetComponent<CharacterMovementControl>();
        weapon = GetComponent<WeaponControl>();
        inputLock = GetComponent<InputLock>();
        animationControl = GetComponentInChildren<PlayerAnimation>();
        damageableComponent = GetComponent<DamageableCharacter>();
        feathers = GetComponentInChildren<FeatherParticleController>();
        iceControl = GetComponent<IceController>();
        defaultLayer = gameObject.layer;

        // Only an object that carries PlayerGlobal plays the roll sound and the extra roll call,
        // so other characters using this component roll silently.
        playerDash = GetComponent<PlayerGlobal>() != null;
    }

    public override void ClearBuffer()
    {
        base.ClearBuffer();
    }

    public void CheckUpgrade()
    {
        var item = Inventory.instance.GetItem("upgrade_roll");
        if (item && item.stackCount > 0)
        {
            // The upgrade shortens the roll to 0.35 seconds, raises its speed to 36 and plays the
            // roll animation 1.4 times faster.
            maxDashTime = 0.35f;
            dashSpeed = 36f;

            animationControl = GetComponentInChildren<PlayerAnimation>();
            animationControl.SetFloat("rollspeed", 1.4f);
        }
       
    }
    private void FixedUpdate()
    {
        updateDash();
    }

    private void Update()
    {
        if (buffered)
        {
            Dash();
        }

        if (cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
        }
    }

    public void SetOnCoolDown(float over = -1)
    {
        // A positive argument sets the duration; the default of -1, or zero, falls back to
        // cooldownTime.
        if (over > 0)
        {
            cooldownTimer = over;
        }
        else
        {
            cooldownTimer = cooldownTime;
        }
    }
    public virtual void Dash(Vector3 inVec)
    {

       
        if (inputLock.Locked(this) == false && cooldownTimer <= 0)
        {

            // Input weaker than 0.1 is ignored. Any buffered press then stays in place, and the
            // next Update retries it.
            if (inVec.magnitude > 0.1f)
            {
                cooldownTimer = cooldownTime;
                clearBuffer();


                if (playerDash)
                {
                    SoundEngine.Event("Roll", null);
                    JeffersonBackpack.Roll();
                }

                if (feathers)
                {
                    feathers.Emit(0.2f, 0.4f, maxDashTime);
                }

                if (damageableComponent)
                {
                    damageableComponent.SetInvul(invulTime);
                }

                if (animationControl)
                {
                    animationControl.Dash();

                }

                inputLock.Lock(maxDashTime);

                if (weapon)
                {
                    weapon.Cancel();
                }

                control.UpdateRotation(1f, inVec, 180f);

                dashTimer = maxDashTime;

                rollFlag = true;

                // The direction is fixed at the start, so later input does not steer the roll.
                dashVector = inVec.normalized;
                // An empty dashLayer keeps the current layer, and endDash restores defaultLayer
                // either way.
                if (!string.IsNullOrEmpty(dashLayer))
                {
                    gameObject.layer = LayerMask.NameToLayer(dashLayer);
                }
            }
        }
    }

    public bool IsOnCooldown()
    {
        return cooldownTimer > 0;
    }

    public void TryBuffer()
    {
        // Clearing the cooldown first means the buffered press goes through on the next Update,
        // provided input is not locked.
        cooldownTimer = 0;
        Buffer();
    }

    public void Dash()
    {
         Dash(control.GetInputVector());
     }

    public void ResetCooldown()
    {
        cooldownTimer = 0;
    }

    protected virtual void updateDash()
    {
        if (dashTimer > 0f)
        {
            float speedModifier = Inventory.GetRollSpeedModifier();

            // The two subtractions cancel, so during a roll the cooldown is held at cooldownTime ×
            // speedModifier. For example, 0.5 × 1.2 gives 0.6.
            float modifiedCooldownScale = 1 - speedModifier;
            modifiedCooldownScale = 1 - modifiedCooldownScale;
            cooldownTimer = cooldownTime * modifiedCooldownScale;


            dashTimer = dashTimer - Time.fixedDeltaTime;
            // c runs from 0 at the start of the roll to 1 at its end and samples speedTween. For
            // example, maxDashTime 0.35 with 0.175 left gives c = 0.5.
            float c = 1f - (dashTimer / maxDashTime);
            control.SetVelocity(dashVector * dashSpeed * speedTween.Evaluate(c) * speedModifier, true);
            if (dashTimer <= 0f)
            {
                endDash();
            }
        }
    }

    public void CancelRoll()
    {
        animationControl.SetBool("dash", false);
        // Zeroing the timer stops updateDash from driving velocity. The layer and cooldown are
        // left for endDash or InvokeCooldown to handle.
        ForceEndRoll();
        dashTimer = 0;
    }

    protected void endDash()
    {
        rollFlag = false;
        gameObject.layer = defaultLayer;
        cooldownTimer = cooldownTime;
        clearBuffer();

        if (iceControl)
        {
            // Passes the post-roll direction to IceController at the character's normal max speed,
            // so the roll's motion carries on there.
            iceControl.SetVelocity(control.GetVelocity().normalized * control.maxSpeed);
        }
    }

    public void InvokeCooldown()
    {
        endDash();
    }

    public void ClearCooldown()
    {
        cooldownTimer = 0;
    }

    public bool IsDashing()
    {
        // rollFlag is set by Dash and cleared by endDash, CancelRoll and ForceEndRoll.
        return rollFlag;
    }

    public void ForceEndRoll()
    {
        rollFlag = false;
    }
}
