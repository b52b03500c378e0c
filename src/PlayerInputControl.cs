/*
 * Turns button input into player actions on each physics step. Within one FixedUpdate it handles,
 * in order, dodge, button slash, mouse slash, heavy charge or roll attack (or a plunge when
 * airborne), and then movement. Components are gathered in Start, and the code drives DashPower,
 * WeaponControl, PlungingAttack and the offhand bow, cancelling a bow charge when a dodge or melee
 * action begins. Other scripts steer it in three ways: PauseInput skips the whole step,
 * SetCanTakeInput(false) blocks movement for the next step only, and ForceDash fires one dodge.
 * The cutscene methods push the movement controller directly.
 */
using UnityEngine;

public class PlayerInputControl : MonoBehaviour {
    // ---- references
    PlayerMovementControl controller;
    InputLock inputLock;
    WeaponControl weaponControl;
    PlungingAttack plungeControl;
    DashPower dashPower;
    WeaponOffhandControl arrowPower;
    ChargeDashPower chargeDashPower;
    DamageableCharacter damageable;
    GroundSensor groundSensor;
    PlayerAnimation playerAnimation;
    IceController iceControl;
    LadderClimber climber;

    // ---- properties ---
    bool inputPaused = false;
    /// <summary>
    /// Cleared through SetCanTakeInput and set back to true at the end of every unpaused
    /// FixedUpdate, so a caller has to clear it each step to keep movement blocked.
    /// </summary>
    bool canTakeInput = true;
    bool dodgeHeld = false;
    bool dodging = false;
    float dashCooldown = 0;
    /// <summary>
    /// Dash state sampled before this step's dash calls, so a dash that starts during the step can
    /// be told apart from one already running.
    /// </summary>
    bool wasDashing = false;

    /// <summary>
    /// One-shot request from ForceDash. The next unpaused step dodges with it, skipping the Dodge
    /// button, speed, ladder and ground checks.
    /// </summary>
    bool forceDash = false;

    /// <summary>
    /// Whether either heavy button was held on the previous step, which lets the heavy block tell a
    /// fresh press from a hold carried into a dash.
    /// </summary>
    bool heavyChargeHeldLastFrame = false;

    void Start() {
        weaponControl = GetComponent<WeaponControl>();
        plungeControl = GetComponent<PlungingAttack>();
        dashPower = GetComponent<DashPower>();
        arrowPower = GetComponent<WeaponOffhandControl>();
        chargeDashPower = GetComponent<ChargeDashPower>();
        chargeDashPower = null;
        controller = GetComponent<PlayerMovementControl>();
        inputLock = GetComponent<InputLock>();
        climber = GetComponent<LadderClimber>();
        groundSensor = GetComponent<GroundSensor>();
        iceControl = GetComponent<IceController>();
        // ----
        damageable = GetComponent<DamageableCharacter>();
        // The health bar is attached only when a DamageableCharacter exists, and it is read from
        // the UI singleton as it stands at Start.
        if(damageable) {
            damageable.healthBar = UIHealthEnergyBar.instance;
        }
        // The animation component is looked up on a child object, not on this one.
        playerAnimation = GetComponentInChildren<PlayerAnimation>();


    }

    public void ForceDash() {
        forceDash = true;
    }

    void FixedUpdate() {
        // While paused nothing below runs, including the canTakeInput reset and the heavy-held
        // tracking, so both keep their last values until input resumes.
        if(!inputPaused) {
            // --- dodging

            if(forceDash || (Buttons.Tapped("Dodge") && PlayerGlobal.instance.speedMultiplier > 0.8f
                && !climber.IsClimbing() && groundSensor.IsOnGround())) {
                // A normal dodge needs speedMultiplier above 0.8, no ladder and solid ground. The
                // forced flag is cleared first so a forced dash fires once.
                forceDash = false;

                if(arrowPower.IsCharging()) {
                    arrowPower.Cancel();
                }

                // Clearing mouse control makes PlayerMovementControl.GetInputVector read the stick
                // again.
                controller.mouseControlled = false;

                // Sampled before any Dash call below, so the later check can see whether this
                // press started a new dash.
                wasDashing = dashPower.IsDashing();


                if(iceControl) {
                    iceControl.DoRoll();
                } 
                
                // A charging heavy attack is cancelled and the input lock released before dashing,
                // so the dodge interrupts the charge.
                if(weaponControl.IsChargingHeavy()) {
                    Debug.Log("TRY HEAVY CANCEL");
                    weaponControl.Cancel();
                    inputLock.Unlock();

                    dashPower.Dash();
                }

                // During a slash or a rolling attack's active frames the dodge is buffered instead
                // of started. Otherwise it dashes only when off cooldown.
                if(playerAnimation.IsSlashing() || weaponControl.IsRollingAttackActiveFrames()) {
                    dashPower.TryBuffer();
                }

                else if(!dashPower.IsOnCooldown()) {
                        dashPower.Dash();
                }

                
                // dodgeHeld is set only on the step a new dash begins.
                if(!wasDashing && dashPower.IsDashing()) {
                    dodgeHeld = true;
                }

                // Any running charge dash is ended by a dodge press.
                if(chargeDashPower) {
                    if(chargeDashPower.IsDashing()) {
                        dashCooldown = 0f;
                    } else {
                        dashCooldown = 0f;
                    }
                    chargeDashPower.EndDash();
                }

            }

            // ---- SLASH -------

            if(Buttons.Tapped("Attack") && weaponControl != null && PlayerGlobal.instance.speedMultiplier > 0.8f
            && !climber.IsClimbing()) {
                if(arrowPower.IsCharging()) {
                    arrowPower.Cancel();
                }
                controller.mouseControlled = false;
                // On the ground the slash becomes a dash slash during a charge dash, or a light
                // attack unless a rolling attack is active. In the air it becomes a plunge.
                if(groundSensor.IsOnGround()) {
                    // dash slashing
                    if(chargeDashPower != null && chargeDashPower.IsDashing()) {
                        weaponControl.DashSlash();
                        
                    } else if(!weaponControl.IsRollingAttackActive()) {
                        weaponControl.LightAttack();
                        
                    }
                } else {
                    plungeControl.Plunge();
                }

                if(chargeDashPower) {
                    chargeDashPower.EndDash();
                }
                // The dash cooldown is reset after every slash tap, whichever of light attack,
                // dash slash or plunge it turned into.
                dashPower.ResetCooldown();
            } 

            // ---- MOUSE SLASH ----
            if(Buttons.Tapped("MouseSlash") && weaponControl != null && PlayerGlobal.instance.speedMultiplier > 0.8f
            && !climber.IsClimbing()) {
                if(chargeDashPower) {
                    chargeDashPower.EndDash();
                }
                if(arrowPower.IsCharging()) {
                    arrowPower.Cancel();
                }

                // The player is turned toward the cursor first, then attacks along that facing.
                // Unlike the button slash, this ignores charge dash and rolling attack state.
                forceMouseAiming();

                if(groundSensor.IsOnGround()) {
                    weaponControl.LightAttack();
                } else {
                    plungeControl.Plunge();
                }
                dashPower.ResetCooldown();
            }

            // ---- HEAVY ATTACK ----
            bool mouseHeld = Buttons.Held("MouseSlashHeavy");
            bool held = Buttons.Held("AttackHeavy");
            // Runs while either heavy button is held or WeaponControl still reports a pending
            // charge, but not during a rolling attack.
            if(PlayerGlobal.instance.speedMultiplier > 0.8f && weaponControl != null
            && !climber.IsClimbing()) {
                if(held || mouseHeld || weaponControl.NeedToChargeHeavy()) {

                    if(!weaponControl.IsRollingAttackActive()) {

                        if(arrowPower.IsCharging()) {
                            arrowPower.Cancel();
                        }

                        if(groundSensor.IsOnGround()) {

                            if(mouseHeld) {
                                // Mouse heavy points the stored input direction at the cursor
                                // before the attack picks its direction.
                                Vector3 mouseAxis = Buttons.GetMouseAxisFromPoint(transform.position);
                                controller.SetLastInput(mouseAxis);
                            }

                            // Priority is: a charge dash gives a dash slash, a normal dash gives a
                            // roll attack, and otherwise buffered rolling attacks are dropped and
                            // the heavy charge builds.
                            if(chargeDashPower != null && chargeDashPower.IsDashing()) {
                                weaponControl.DashSlash();
                            } else if(dashPower.IsDashing()) {
                                // stop us from auto triggering a heavy charge without
                                // a roll attack release
                                if(!heavyChargeHeldLastFrame) {
                                    // Example: the button is up on one step and pressed on the
                                    // next while dashing, so RollAttack fires; a press held since
                                    // before the dash fires nothing until the button is released
                                    // and pressed again.
                                    weaponControl.RollAttack();
                                }
                            } else {
                                weaponControl.DebufferRollingAttack();
                                weaponControl.HeavyAttackCharge();
                            }
                        } else {
                            plungeControl.Plunge();
                        }

                        if(chargeDashPower) {
                            chargeDashPower.EndDash();
                        }
                    }
                }
            }

            // Updated after the heavy block, so that block sees the previous step's value. It is
            // updated even when the speed or ladder checks skipped the block.
            if(mouseHeld || held) {
                heavyChargeHeldLastFrame = true;
            } else {
                heavyChargeHeldLastFrame = false;
            }


            // --- MOVEMENT 
            if(canTakeInput && controller.CanLimitVelocity() && !inputLock.Locked() && !weaponControl.IsRollingAttackActive() 
            && !weaponControl.NeedToChargeHeavy()) {
                // Stick input below 0.1 magnitude counts as none; for example, drift of (0.05, 0,
                // 0.05) has magnitude about 0.07 and is ignored.
                Vector3 axis = Buttons.LocalAxis3();
                if(axis.magnitude > 0.1f) {
                    controller.TakeMovementInput(axis, 1f);
                }


            }
            canTakeInput = true;
        }


    }
    /// <summary>
    /// Drops queued dash and weapon inputs and puts the dash on cooldown with length 1, so a queued
    /// dodge cannot fire straight after.
    /// </summary>
    public void ClearBuffers() {
        Debug.Log("BUFFER Clear all");
        if(dashPower) {
            dashPower.ClearBuffer();
            dashPower.SetOnCoolDown(1f);
        }
        if(weaponControl) {
            weaponControl.ClearBuffers();
        }
    }

    // CUTSCENE CONTROLS -- be able to force the player around a bit during cutscenes 
    public void Cutscene_MoveTo(Vector3 p, Vector3 lookAt, float speed = 0.5f) {
        // if on a ladder update the axis
        if(climber == null) { climber = GetComponent<LadderClimber>(); }

        // The climber is fetched above in case Start has not cached it yet. Only the flat offset
        // decides walking; on a ladder just the sign of the height difference picks the up or down
        // override.
        Vector3 diff = p - transform.position;
        diff.y = 0f;

        // climbing go to y only
        if(climber.IsClimbing()) {
            Debug.Log("diff: " + diff);
            if(p.y - transform.position.y > 0f) {
                Buttons.OverrideAxis(Vector2.up);
            } else {
                Buttons.OverrideAxis(Vector2.down);
            }
        } else {

            // Walks toward p at the given speed until within 0.7 units horizontally, then only
            // turns toward lookAt. For example, a target 2 units away walks, while one 0.5 away
            // just rotates.
            if(diff.magnitude > 0.7f) {
                controller.TakeMovementInput_Cutscene(diff.normalized * speed, 1f);
            } else {
                diff = lookAt - transform.position;
                controller.UpdateRotation(Time.fixedDeltaTime * 4f, diff.normalized, 180f);
            }
        }
    }

    // just alter the direction
    public void Cutscene_RotateToward(Vector3 lookAt) {
        // Uses the same fixedDeltaTime × 4 and 180 arguments as the arrived branch of
        // Cutscene_MoveTo, but keeps the vertical part of the direction.
        Vector3 diff = lookAt - transform.position;
        controller.UpdateRotation(Time.fixedDeltaTime * 4f, diff.normalized, 180f);
    }

    /// <summary>
    /// Skipped while paused. Otherwise it stores the cursor direction, turns with factor 1, and
    /// sets mouseControlled so GetInputVector keeps that direction until a dodge or button slash
    /// clears it.
    /// </summary>
    void forceMouseAiming() {
        if(!IsPaused()) {
            Vector3 mouseAxis = Buttons.GetMouseAxisFromPoint(transform.position);
            controller.SetLastInput(mouseAxis);
            controller.UpdateRotation(1f, mouseAxis, 180f);
            controller.mouseControlled = true;
        }
    }

    // ---- external tools ---
    public void SetCanTakeInput(bool value) {
        canTakeInput = value;
    }

    public bool IsDashing() {
        return dashPower.IsDashing();
    }

    public void PauseInput(bool pause = true) {
        inputPaused = pause;
    }

    public bool IsPaused() {
        return inputPaused;
    }

    // ---- animation events -----
    public void EndRollAnim() {
        dashPower.ForceEndRoll();
    }


}
