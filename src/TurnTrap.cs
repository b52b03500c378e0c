/*
 * Rotates a rigidbody by 90 degrees around Y each time the trap is started, easing the turn with
 * tweenCurve over timePerRotation seconds. A TurnTrapDamage child is switched on for the length of
 * the turn and switched off when it ends, and the trap stops itself once the turn completes.
 */
using UnityEngine;

public class TurnTrap : Trap {
    public AnimationCurve tweenCurve;
    public float timePerRotation = 1;
    Rigidbody body;
    float tween;
    float angle;
    float addAngle;
    TurnTrapDamage trapDamage;

    // Start is called before the first frame update
    void Start() {
        // The base angle is taken from the starting rotation and grows by 90 with each completed
        // turn.
        angle = this.transform.rotation.eulerAngles.y;
        body = GetComponentInChildren<Rigidbody>();
        trapDamage = GetComponentInChildren<TurnTrapDamage>();
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();

        if(isActive) {
            if(tween < 1) {
                // The offset within the current turn; with a linear curve, halfway through gives
                // 45 degrees on top of angle.
                addAngle = tweenCurve.Evaluate(tween) * 90;
                tween += Time.fixedDeltaTime / timePerRotation;
                if(tween >= 1) {
                    tween = 1;
                    StopTrap();
                    // The 90 is folded into angle before addAngle is reset, so the final
                    // MoveRotation lands exactly on the new quarter turn.
                    angle += 90;
                    addAngle = 0;
                    // Turn off the TurnTrap damager
                    trapDamage.SetState(false);
                }
                Debug.Log(angle + addAngle);
                body.MoveRotation(Quaternion.Euler(0, angle + addAngle, 0));
            }

        }
        
    }

    /// <summary>
    /// Ignored while a turn is already running, so repeated starts cannot restart the tween
    /// mid-turn.
    /// </summary>
    public override void StartTrap() {
        if(!isActive) {
            // Turn on the TurnTrap damager
            base.StartTrap();
            trapDamage.SetState(true);
            tween = 0;
        }
        
    }
}
