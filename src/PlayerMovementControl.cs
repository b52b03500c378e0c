/*
 * Adapts the shared character movement for the player. At start it faces the saved spawn rotation
 * when no input is stored, and it refuses velocity limiting during attacks and dashes. Its input
 * direction comes from the stick or from a mouse-set direction, and the Lightfoot enchant removes
 * slip. Each physics step it also sends the speed ratio to the sound engine.
 */
using UnityEngine;

public class PlayerMovementControl : CharacterMovementControl {

    /// <summary>
    /// Set by mouse aiming; while true, GetInputVector returns lastInput and ignores the stick.
    /// </summary>
    public bool mouseControlled = false;

    WeaponControl weapon;
    DashPower dashPower;

    protected override void Start() {
        base.Start();
        weapon = GetComponent<WeaponControl>();
        dashPower = GetComponent<DashPower>();
        // The spawn rotation is applied only when the stored input is near zero (0.01 or less).
        if(lastInput.magnitude <= 0.01f) {
            SetDirection(PlayerGlobal.spawnRotation);
        }
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();

        // Current speed over max speed; for example, 3 of 6 gives 0.5. It can exceed 1 when moving
        // faster than max.
        float ratio = body.velocity.magnitude / getMaxSpeed();

        SoundEngine.SetFloat("PlayerAnimationSpeed", ratio);
    }

    public override void FlipAngle() {
        flipAngle();
    }

    public override bool CanLimitVelocity() {
        return !weapon.IsAttacking() && !dashPower.IsDashing() && base.CanLimitVelocity();
    }

    public override Vector3 GetInputVector() {
        if(mouseControlled) {
            return lastInput;
        }

        // Stick input above 0.1 is stored and returned. Smaller input returns the last stored
        // direction, so facing persists after the stick is released.
        Vector3 axis = Buttons.LocalAxis3();
        if(axis.magnitude > 0.1f) {
            lastInput = axis;
        } else {
            return lastInput;
        }
        
        return axis;
    }

    public override float GetSlipFactor() {
        float slip = base.GetSlipFactor();
        if(EnchantController.instance && EnchantController.instance.Lightfoot()) {
            slip = 0f;
        }
        return slip;
    }

    public override Vector3 GetSlipVelocity() {
        float slip = 1f;
        if(EnchantController.instance && EnchantController.instance.Lightfoot()) {
            slip = 0f;
        }
        return base.GetSlipVelocity() * slip;
    }


}
