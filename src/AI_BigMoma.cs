/*
 * Drives a boss that leaps at the player and spawns roller children, adding two behaviours to the
 * base brain's state machine. Entering JumpSlam through SetState records where the jump starts and
 * where the player is. Entering BirthChild starts a one-second timer and spawns a child.
 * FixedUpdate then advances the jump on each physics step, or returns to Idle once the birth timer
 * runs out. A finished jump shakes the screen, spawns an optional slam effect at the target and
 * goes Idle.
 */
using UnityEngine;

public class AI_BigMoma : AI_Brain
{
    public AnimationCurve jumpCurve;
    public float jumpTime;
    public float jumpHeight;
    public GameObject landingSlamPrefab;
    public GameObject spawnChildPrefab;

    private float jumpTween;
    private Vector3 jumpTarget;
    private Vector3 jumpStart;

    private void FixedUpdate()
    {
        if (stateTimer > 0) stateTimer -= Time.fixedDeltaTime;

        switch (GetState())
        {
            case AIState.JumpSlam:
                updateJump();
                break;
            case AIState.BirthChild:
                if (stateTimer <= 0) SetState(AIState.Idle);
                break;
            case AIState.Idle:
                break;
        }
    }
    
    public override bool SetState(AIState newState)
    {
        // Setup runs only when base.SetState accepts the change, and its result is passed back so
        // callers can see a refused transition.
        if (base.SetState(newState))
        {
            switch (newState)
            {
                case AIState.JumpSlam:
                    jumpTween = 0;
                    jumpTarget = PlayerGlobal.instance.transform.position;
                    jumpStart = transform.position;
                    break;
                case AIState.BirthChild:
                    stateTimer = 1f;
                    spawnChild();
                    break;
            }

            return true;
        }

        return false;
    }

    private void updateJump()
    {
        // jumpTween is normalised progress: with jumpTime 1.5 and a 0.02 s step it grows by about
        // 0.0133 per step and reaches 1 after 75 steps.
        jumpTween += Time.fixedDeltaTime / jumpTime;

        // During the first half of the jump the target eases 40% of the way toward the player on
        // each step, so the landing point keeps homing in; after that it is fixed.
        if (jumpTween < .5f) jumpTarget = Vector3.Lerp(jumpTarget, PlayerGlobal.instance.transform.position, .4f);

        if (jumpTween > 1) jumpTween = 1;

        Vector3 pos = Vector3.Lerp(jumpStart, jumpTarget, jumpTween);
        // Height is the curve sampled at the same progress, scaled by jumpHeight and added to the
        // flat lerp between start and target.
        pos.y += jumpCurve.Evaluate(jumpTween) * jumpHeight;

        body.MovePosition(pos);

        if (jumpTween >= 1f)
        {
            ScreenShake.ShakeXY(4, 20, 10, 0, null);

            if (landingSlamPrefab)
            {
                Instantiate(landingSlamPrefab, jumpTarget, Quaternion.Euler(-90, 0, 0));
            }

            SetState(AIState.Idle);
        }
    }

    private void spawnChild()
    {
        AI_Roller _m = Instantiate(spawnChildPrefab, transform.position + transform.forward * 2 + Vector3.up * 3, transform.rotation).GetComponent<AI_Roller>();

        if (_m)
        {
            // The launch vector is (forward + 5 × up) × 20, so it points mostly upward; GetBorn
            // runs only if the prefab has an AI_Roller.
            _m.GetBorn((transform.forward + Vector3.up*5)*20f);
        }
    }
}
