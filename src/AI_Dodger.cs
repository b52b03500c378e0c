/*
 * Melee enemy built on AI_Brain and run by a FixedUpdate state machine together with animator
 * events. It chases the player, swings up to twice in melee range, then dodges along a dash
 * direction checked for walls and floor. If the player stays beyond maxJumpRange for
 * maxTimeOutOfRange, it performs a curved leap (MegaSlam) that tracks the player early, moves the
 * transform in Update and ends in a ground slam. The SetState override does each state's entry
 * work, and the Anim_ methods move the machine between the prep, attack, dash and land states.
 */
using UnityEngine;

public class AI_Dodger : AI_Brain
{
    public float meleeRange;
    public float chaseRange;
    CharacterMoveRootAnim movement;
    public SphereCollider leftSwordHit;
    public SphereCollider rightSwordHit;
    public SlashRing slash;
    public SlashRing slash2;

    /// <summary>
    /// Rises toward 1 once engaged and feeds the animator's engaged blend value.
    /// </summary>
    float engagedValue = 0;
    Vector3 pDiff;
    Vector3 dashVector;
    /// <summary>
    /// Time the player has spent beyond maxJumpRange; reset whenever they come back within it.
    /// </summary>
    float outOfRangeTimer;

    bool doJumpNext;
    /// <summary>
    /// Time spent in the current state, reset by every successful SetState; see updateBackupTimer.
    /// </summary>
    float backupStateTimer;

    /// <summary>
    /// True while the follow-up swing is queued or playing; picks the attack2 trigger.
    /// </summary>
    bool secondAttack;

    public float jumpTime;
    public AnimationCurve jumpCurve;
    public AnimationCurve jumpXZCurve;
    public float jumpHeight;
    Vector3 jumpTrackedTarget;
    bool didJump;
    float jumpTween;
    Vector3 jumpStart;
    Vector3 airPos;

    bool didFall;
    bool didLand;

    public float maxTimeOutOfRange; //how long can the player stay beyond jump range before a jump attack?
    public float maxJumpRange; //how far can the jump attack go?

    protected override void Start()
    {
        base.Start();
        // Gives every skinned mesh a fixed 10-unit box around its local origin as its bounds.
        SkinnedMeshRenderer[] r = GetComponentsInChildren<SkinnedMeshRenderer>();
        Bounds b = new Bounds(Vector3.zero, Vector3.one * 10);
        for (int i = 0; i < r.Length; i++)
        {
            r[i].localBounds = b;
        }
        movement = GetComponent<CharacterMoveRootAnim>();
        movement.turningTime = 0.6f;
    }

    private void Update()
    {
        AIState st = GetState();
        // Only MegaSlam after Anim_Jump moves the body here, once per frame; landSlam switches to
        // Land, which stops these calls.
        if (st == AIState.MegaSlam)
        {
            if (didJump)
            {
                updateJump();
            }
        }
    }

    private void FixedUpdate()
    {
        // Refreshed before any state logic reads it; the animation events also use the latest
        // value.
        pDiff = PlayerGlobal.instance.transform.position - transform.position;
        if (pDiff.magnitude > maxJumpRange)
        {
            outOfRangeTimer += Time.fixedDeltaTime;
        }
        else
        {
            outOfRangeTimer = 0;
        }

        // This is the shared stateTimer, so any state that sets recheckAttack gets a countdown in
        // physics time.
        recheckAttack -= Time.fixedDeltaTime;

        //fade in engaged
        if (engaged && engagedValue < 1)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the blend reaches 1
            // after about one second.
            engagedValue += Time.deltaTime;
            anim.SetFloat("engaged", engagedValue);
        }

        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov))
                {
                    EngageCombat();
                    if (pDiff.magnitude < meleeRange)
                    {
                        SetState(AIState.PrepAttack);
                    }
                    else
                    {
                        SetState(AIState.Chase);
                    }
                }
                break;

            case AIState.Chase:
                if (pDiff.magnitude > meleeRange)
                {
                    pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2f);
                    // The leap can only start while outside melee range, and the timer only grows
                    // while the player is beyond maxJumpRange.
                    if (outOfRangeTimer >= maxTimeOutOfRange)
                    {
                        SetState(AIState.MegaSlam);
                    }
                }
                else
                {
                    udpateInMeleeRange();
                }
                break;

            case AIState.Attack:
                if (recheckAttack > 0)
                {
                    // Turns using dashVector only during the two physics steps set on entering
                    // Attack.
                    movement.UpdateRotation(Time.fixedDeltaTime * 50 * 0.8f, dashVector, 180);
                }
                updateBackupTimer();
                break;

            case AIState.PrepJump:
                // Turns using the reverse of the dodge direction chosen when PrepJump began.
                movement.UpdateRotation(Time.fixedDeltaTime * 10, -dashVector, 180);
                updateBackupTimer();
                break;

            case AIState.Land:
                // Waits out the 0.5 or 1.2 second landing pause before choosing to chase or
                // attack.
                if (recheckAttack <= 0)
                {
                    if (pDiff.magnitude > meleeRange)
                    {
                        SetState(AIState.Chase);
                    }
                    else
                    {
                        SetState(AIState.PrepAttack);
                    }
                }
                break;

            case AIState.Dash:
                if (recheckAttack > 0)
                {
                    // Entering Dash does not reset recheckAttack, so this turn runs only while a
                    // countdown from an earlier state is still positive.
                    movement.UpdateRotation(Time.fixedDeltaTime * 50, -dashVector, 180);
                }
                updateBackupTimer();
                break;

            case AIState.PrepAttack:
                break;

            case AIState.JumpSlam:
                break;
        }
    }

    /// <summary>
    /// Falls back to Chase when Attack, PrepJump or Dash lasts more than 4 seconds without any
    /// state change.
    /// </summary>
    void updateBackupTimer()
    {
        backupStateTimer += Time.fixedDeltaTime;
        if (backupStateTimer > 4)
        {
            SetState(AIState.Chase);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position, transform.position + dashVector * 5);
        Gizmos.DrawWireSphere(jumpStart, maxJumpRange);
    }

    void udpateInMeleeRange()
    {
        pathfinder.StopMovement();
        SetState(AIState.PrepAttack);
    }

    /// <summary>
    /// After a swing: a first swing in melee range queues the second; when out of range the dodger
    /// chases; otherwise it dodges with PrepJump. secondAttack is cleared on every path except the
    /// one that queues the second swing.
    /// </summary>
    void trySecondAttack()
    {
        if (!secondAttack && pDiff.magnitude < meleeRange)
        {
            secondAttack = true;
            SetState(AIState.PrepAttack);
            return;
        }
        else if (pDiff.magnitude > meleeRange)
        {
            SetState(AIState.Chase);
        }
        else
        {
            SetState(AIState.PrepJump);
        }
        secondAttack = false;
    }

    void cancelAttacks()
    {
        secondAttack = false;
        anim.SetBool("attack2", false);
        anim.SetBool("attack", false);
    }

    /// <summary>
    /// Starts from the player direction minus forward and tries it with nearby angles, then tries
    /// the opposite direction. If neither has a clear path with floor, it falls back to the raw,
    /// unnormalized offset to the player; calcDashDir writes dashVector itself on success.
    /// </summary>
    void doSideDash()
    {
        dashVector = (pDiff.normalized - transform.forward).normalized;
        if (!calcDashDir(dashVector))
        {
            dashVector = (pDiff.normalized - transform.forward).normalized;
            dashVector = Quaternion.Euler(0, 180, 0) * dashVector;
            if (!calcDashDir(dashVector))
            {
                dashVector = pDiff;
            }
        }
    }

    /// <summary>
    /// Searches outward from inputVector in 8 rings of 5.625 degrees (45 divided by 8), trying the
    /// negative then the positive rotation of each. Angles run 0, -5.625, +5.625, -11.25 and so on
    /// up to 39.375, and ring 0 tests the input twice. A direction passes when a 4-unit ray,
    /// started one input length ahead and 0.25 up, hits no solid and a 3-unit downward ray from
    /// that start finds ground.
    /// </summary>
    bool calcDashDir(Vector3 inputVector)
    {
        Vector3 newVec;
        int testLayers = 8;
        float angleInc = 45f / testLayers;
        float angle = 0;
        float raylength = 4;

        angle = 0;
        for (int layer = 0; layer < testLayers; layer++)
        {
            for (float sign = -1; sign < 1.1f; sign += 2)
            {
                if (layer == 0)
                {
                    newVec = inputVector;
                }
                else
                {
                    newVec = Quaternion.Euler(0, angle * sign, 0) * inputVector;
                }
                if (Physics.RaycastNonAlloc(transform.position + Vector3.up * 0.25f + newVec, newVec, raycastHits, raylength, Globals.instance.solidLayers) <= 0)
                {
                    //Made it to end without a hit
                    //check for a floor before returning true!

                    if (Physics.RaycastNonAlloc(transform.position + Vector3.up * 0.25f + newVec, Vector3.down, raycastHits, 3, Globals.instance.solidLayers) > 0)
                    {
                        dashVector = newVec;
                        return true;
                    }
                }
            }
            angle += angleInc;
        }
        return false;
    }

    /// <summary>
    /// Shared hit buffer; only the returned hit counts are used.
    /// </summary>
    RaycastHit[] raycastHits = new RaycastHit[20];

    public void DoSideDodge()
    {
    }

    /// <summary>
    /// Entry work runs only on an actual change, so asking for the current state again neither
    /// resets backupStateTimer nor fires triggers again.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        bool b = base.SetState(newState);
        if (b)
        {
            backupStateTimer = 0;
            switch (newState)
            {
                case AIState.Attack:
                    // Two physics steps of turning before the dash attack carries on.
                    recheckAttack = Time.fixedDeltaTime * 2;
                    break;

                case AIState.PrepAttack:
                    recheckAttack = 0.5f;
                    if (secondAttack)
                    {
                        anim.SetTrigger("attack2");
                    }
                    else
                    {
                        anim.SetTrigger("attack");
                    }
                    break;

                case AIState.Dash:
                    break;

                case AIState.PrepJump:
                    anim.SetTrigger("dash");
                    // The dodge direction is fixed at the moment PrepJump begins.
                    doSideDash();
                    break;

                case AIState.Land:
                    updateLeftRightSide();
                    // Short pause before the next decision; landSlam lengthens it to 1.2 after
                    // this runs.
                    recheckAttack = 0.5f;
                    break;

                case AIState.MegaSlam:
                    cancelAttacks();
                    movement.Stop();
                    pathfinder.StopMovement();
                    anim.SetTrigger("jump");
                    break;
            }
        }
        return b;
    }

    void updateLeftRightSide()
    {
        float dot = Vector3.Dot(transform.right, pDiff.normalized);
        // A positive dot means the player is on the dodger's right, which gives side 1.
        anim.SetFloat("side", dot > 0 ? 1f : 0);
    }

    /// <summary>
    /// Animation event that moves from PrepAttack into Attack.
    /// </summary>
    public void Anim_StartAttackDash()
    {
        SetState(AIState.Attack);
    }

    public void Anim_LockInDashVector()
    {
        // Points away from the player; Attack and Dash turn using this vector.
        dashVector = -pDiff.normalized;
    }

    public void Anim_EndAttackSwing()
    {
        //decide on attack to jump away. if too far away, chase
        trySecondAttack();
    }

    public void Anim_ShowSlash(int second)
    {
        // Damage is applied in the same event that shows the slash; 1 selects the right sword and
        // the second ring.
        Anim_DoDamage(second);
        if (second == 1)
        {
            slash2.Trigger(1f, "SwordSwing");
        }
        else
        {
            slash.Trigger(1f, "SwordSwing");
        }
    }

    /// <summary>
    /// Animation event: 1 enters Dash, and any other value lands.
    /// </summary>
    public void Anim_DashState(int value)
    {
        if (value == 1)
        {
            SetState(AIState.Dash);
        }
        else
        {
            SetState(AIState.Land);
        }
    }

    /// <summary>
    /// Animation event that starts the leap; Update moves the dodger only once didJump is set.
    /// </summary>
    public void Anim_Jump()
    {
        didJump = true;
        didFall = false;
        jumpTween = 0;
        calcJumpTarget();
        jumpStart = transform.position;
        didLand = false;
    }

    Vector3 jumpCalc;
    /// <summary>
    /// Aims at the player, or at the player's safe position when they are not safe, clamped to
    /// maxJumpRange. For example, a player 15 units away with a range of 10 gives a target 10 units
    /// along the same line. Height comes from ground found by a 30-unit ray cast down from 10
    /// above, otherwise from the player's height.
    /// </summary>
    void calcJumpTarget()
    {
        Vector3 playerPos = PlayerGlobal.instance.transform.position;
        if (!PlayerGlobal.instance.IsSafe())
        {
            playerPos = PlayerGlobal.instance.GetSafePos();
        }
        jumpCalc = playerPos - transform.position;
        if (jumpCalc.magnitude > maxJumpRange)
        {
            jumpCalc = jumpCalc.normalized * maxJumpRange;
        }
        jumpTrackedTarget = transform.position + jumpCalc;

        //Ray and ground the target
        RaycastHit hit;
        if (Physics.Raycast(jumpTrackedTarget + Vector3.up * 10, Vector3.down, out hit, 30, Globals.instance.solidLayers))
        {
            jumpTrackedTarget.y = hit.point.y;
        }
        else
        {
            jumpTrackedTarget.y = PlayerGlobal.instance.transform.position.y;
        }
    }

    /// <summary>
    /// jumpTween runs from 0 to 1 over jumpTime seconds. For the first tenth the target is
    /// recomputed every frame to follow the player; after that the fall trigger fires once, and
    /// past 0.9 the land trigger fires once. With jumpTime 1.5, tracking lasts 0.15 seconds.
    /// </summary>
    void updateJump()
    {
        if (jumpTween < 1)
        {
            jumpTween += Time.deltaTime / jumpTime;
            if (jumpTween <= 0.1f)
            {
                calcJumpTarget();
            }
            else
            {
                if (!didFall)
                {
                    didFall = true;
                    anim.SetTrigger("fall");
                }
                else if (jumpTween > 0.9f)
                {
                    if (!didLand)
                    {
                        didLand = true;
                        anim.SetTrigger("land");
                    }
                }
            }

            dashVector = jumpTrackedTarget - transform.position;
            // jumpXZCurve sets progress from the start point to the target, heights included, and
            // jumpCurve times jumpHeight is added on top as the arc.
            airPos = Vector3.Lerp(jumpStart, jumpTrackedTarget, jumpXZCurve.Evaluate(jumpTween));
            airPos.y += jumpCurve.Evaluate(jumpTween) * jumpHeight;
            transform.position = airPos;
            // Turning stops once the land trigger has fired.
            if (!didLand)
            {
                movement.UpdateRotation(Time.deltaTime * 10, -dashVector.normalized, 180);
            }

            if (jumpTween >= 1)
            {
                landSlam();
            }
        }
    }

    /// <summary>
    /// Only a hit taken before engagement starts combat; later hits change nothing here.
    /// </summary>
    public void GetHit()
    {
        if (!engaged)
        {
            EngageCombat();
            if (pDiff.magnitude < meleeRange)
            {
                SetState(AIState.PrepAttack);
            }
            else
            {
                SetState(AIState.Chase);
            }
        }
    }

    public GameObject slamImpactPrefab;
    /// <summary>
    /// Spawns the impact 3 units ahead at three-quarter scale, shakes the screen and enters Land.
    /// The 1.2 written after SetState replaces the 0.5 that Land's entry set.
    /// </summary>
    void landSlam()
    {
        GameObject g = GameObject.Instantiate(slamImpactPrefab, transform.position + transform.forward * 3, Quaternion.Euler(-90, 0, 0));
        g.transform.localScale = Vector3.one * 0.75f;
        movement.Stop();
        ScreenShake.ShakeXY(4, 15, 12);
        SetState(AIState.Land);
        recheckAttack = 1.2f;
    }

    public void Anim_DoDamage(int value)
    {
        if (value == 1)
        {
            checkHit(rightSwordHit);
        }
        else
        {
            checkHit(leftSwordHit);
        }
    }

    /// <summary>
    /// Sweeps the sword sphere forward by the distance the body moves in one physics step, with no
    /// layer mask. Every Player-tagged collider hit that has a Damageable takes damage.
    /// </summary>
    void checkHit(SphereCollider c)
    {
        // phys hit
        RaycastHit[] r = Physics.SphereCastAll(c.transform.position, c.radius, transform.forward, body.velocity.magnitude * Time.fixedDeltaTime);
        for (int i = 0; i < r.Length; i++)
        {
            if (r[i].collider.CompareTag("Player"))
            {
                Damageable colDamage = r[i].collider.gameObject.GetComponent<Damageable>();
                if (colDamage)
                {
                    colDamage.ReceiveDamage(1f, 0.5f, transform.position, c.transform.position, Damageable.DamageType.Standard, 2f);
                }
            }
        }
    }

    public void Anim_Footstep(int value)
    {
        // Value 0 plays the full step sound; any other value plays the half step.
        if (value == 0)
        {
            SoundEngine.Event("ChunkyDodgerStep", gameObject);
        }
        else
        {
            SoundEngine.Event("ChunkyDodgerHalfStep", gameObject);
        }
    }
}
