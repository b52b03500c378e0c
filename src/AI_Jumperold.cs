/*
 * Drives a leaping enemy through a FixedUpdate state machine that alternates between jumping to a
 * GameNode, an in-place slam and throwing a boomerang. When idle, it acts only if it sees the
 * player at about the same height. It then engages combat, and decideAttack picks Slam or
 * PrepJump. SetState fires the jump trigger, and a later Jump() call starts the arc, which
 * updateJump or updateSlam plays out in JumpSlam until land(). LandAnimation then leads to
 * PrepShoot: a one-second wind-up, a boomerang throw and a 2.5-second wait before deciding again.
 * currentNode is locked while held and unlocked when leaving it or on destroy.
 */
using UnityEngine;
using FIMSpace.FLook;
using UnityEngine.AI;

public class AI_Jumperold : AI_Brain
{
    /// <summary>
    /// Maps jump progress (0..1) to the fraction of jumpVector travelled; both updateJump and
    /// updateSlam sample it.
    /// </summary>
    public AnimationCurve jumpCurve;
    /// <summary>
    /// Vertical offset curve, multiplied by jumpScale for jumps and slamHeightScale for slams.
    /// </summary>
    public AnimationCurve jumpHeight;
    /// <summary>
    /// Radius handed to GameNode.GrabFurthestNode and drawn by the gizmo.
    /// </summary>
    public float jumpRange = 20f;
    /// <summary>
    /// Seconds per full jump: jumpTween grows by fixedDeltaTime / jumpTime, so at 50 physics steps
    /// a second a value of 1 takes 50 steps.
    /// </summary>
    public float jumpTime = 1f;
    public float jumpScale = 12f;
    public float slamTime = .5f;
    public float slamHeightScale = 6f;
    public GameObject bulletPrefab;
    public GameObject boomerangePrefab;
    public GameObject slamPrefab;

    Vector3 jumpTarget;
    Vector3 jumpStart;
    Vector3 jumpVector;
    /// <summary>
    /// Progress of the current jump or slam, 0 at takeoff and clamped to 1 at landing.
    /// </summary>
    float jumpTween=0;
    /// <summary>
    /// Yaw at takeoff; rotateToTarget lerps from here toward the player as jumpTween rises.
    /// </summary>
    float jumpAngleStart;
    AILookAtIK lookIk;
    int jumpCounter;
    int shootCounter;
    /// <summary>
    /// Vector from this enemy to the player, refreshed at the start of every FixedUpdate; the
    /// distance checks elsewhere read this cached value.
    /// </summary>
    Vector3 playerDistance;
    GameNode currentNode;
    /// <summary>
    /// True when the pending jump should be an in-place slam rather than a travel jump.
    /// </summary>
    bool jumpAttack;
    Vector3 lastKnownTargetPos;
    Boomerang currentBoomerang;

    protected override void Start()
    {
        base.Start();

        lookIk = GetComponentInChildren<AILookAtIK>();
        // Kinematic so the direct transform writes during jumps are not fought by the physics
        // solver.
        body.isKinematic = true;
    }

    private void FixedUpdate()
    {
        playerDistance = PlayerGlobal.instance.transform.position - transform.position;

        // Counts down in physics time; the states below act once it reaches zero or less.
        if (stateTimer > 0f)
        {
            stateTimer -= Time.fixedDeltaTime;
        }

        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov))
                {
                    if (sameVerticalAsPlayer())
                    {
                        combatEngagement.Engage();
                        decideAttack();
                    }
                }
                break;
            case AIState.JumpSlam:
                if (jumpAttack)
                    updateSlam();
                else
                    updateJump();
                break;
            // After the one-second wind-up, stateTimer is reused as the 2.5-second Shoot wait; it
            // is set before SetState(Shoot), which has no case that would overwrite it.
            case AIState.PrepShoot:
                if (stateTimer <= 0)
                {
                    stateTimer = 2.5f;
                    ThrowBoomerang();
                    SetState(AIState.Shoot);
                }
                break;
            case AIState.Shoot:
                if (stateTimer<=0)
                {
                    decideAttack();
                }
                break;
            case AIState.Pause:
                if (stateTimer <= 0f)
                {
                    decideAttack();
                }
                break;  
        }
    }

    void Update()
    {
        updateIK();
    }

    public override bool SetState(AIState newState)
    {
        // Side effects only run when base.SetState returns true.
        bool stateChanged = base.SetState(newState);

        if (stateChanged)
        {
            Debug.Log("NEW STATE: " + newState);

            switch (newState)
            {
                // PrepJump and Slam play the same trigger; only jumpAttack tells the later Jump()
                // call which to perform.
                case AIState.PrepJump:
                    anim.SetTrigger("jump");
                    jumpAttack = false;
                    break;
                case AIState.Slam:
                    anim.SetTrigger("jump");
                    jumpAttack = true;
                    break;
                case AIState.PrepShoot:
                    stateTimer = 1f;
                    break;
                case AIState.Pause:
                    stateTimer = 1f;
                    // Resets both counters.
                    shootCounter = jumpCounter = 0;
                    break;
            }
        }
        return stateChanged;
    }

    public override void Jump()
    {
        jump();
    }

    //jumpAttack
    void jump()
    {
        // Points from the player to this enemy. Within 10 units the node search is centred 10
        // units further away from the player: with the player 6 units east, the centre lies 10
        // units west. Beyond 10 units the centre is the enemy itself.
        Vector3 dirToPlayer = transform.position - PlayerGlobal.instance.transform.position;

        float distanceToPlayer = dirToPlayer.magnitude;
        float bumpPercentage = 10f;

        if (distanceToPlayer>10f)
        {
            bumpPercentage = 0f;
        }

        Vector3 deltaPos = transform.position + dirToPlayer.normalized * bumpPercentage;
        GameNode previousNode = currentNode;
        // The new node is fetched before the old one is unlocked, so the old node is still locked
        // during the search.
        currentNode = GameNode.GrabFurthestNode(deltaPos, jumpRange);
        if (previousNode) //unlock previous note
        {
            previousNode.Unlock();
        }
        // With no node found, the destination stays at the current position.
        Vector3 jumpDestination = transform.position;
        if (currentNode != null)
        {
            jumpDestination = currentNode.GetPosition();
            currentNode.Lock();
        }

        Debug.Log("JumpTo: "+jumpDestination + " From: "+transform.position);
        // Measured from the shifted search centre. For example, with no node found and the player
        // over 10 units away, this is zero, so the state drops to Idle. That check comes before
        // the slam branch, so it also cancels a slam.
        jumpVector = jumpDestination - deltaPos;
        
        if (jumpVector.magnitude<1f)
        {
            SetState(AIState.Idle);
            return;
        }

        if (jumpAttack)
        {
            slamStart();
            return;
        }

        jumpCounter++;

        // Recomputed from the real position; this is the vector actually flown.
        jumpVector = jumpDestination - transform.position;
        jumpAngleStart = transform.rotation.eulerAngles.y;
        jumpStart = transform.position;
        jumpTarget = jumpDestination;
        jumpTween = 0;
        body.isKinematic = true;
        anim.SetBool("in_air", true);
        SetState(AIState.JumpSlam);
    }

    void slamStart()
    {
        // A zero travel vector means only the height curve moves the body, so a slam lands where
        // it started.
        jumpVector = Vector3.zero;
        jumpAngleStart = transform.rotation.eulerAngles.y;
        jumpStart = transform.position;
        jumpTarget = transform.position;
        jumpTween = 0;
        body.isKinematic = true;
        anim.SetBool("in_air", true);
        SetState(AIState.JumpSlam);
    }

    void updateJump()
    {
        rotateToTarget(jumpTween);

        if (jumpTween > .5f)
        {
            anim.SetBool("falling", true);
        }

        // Captured before advancing so land() runs only on the step where jumpTween first reaches
        // 1. Later steps hold the final pose while the state stays JumpSlam.
        bool wasInAir = jumpTween < 1;
        jumpTween += Time.fixedDeltaTime / jumpTime;
        if (jumpTween > 1)
        {
            jumpTween = 1;
        }

        // Position is start + jumpCurve(t)·jumpVector + jumpHeight(t)·jumpScale·up, rebuilt from
        // jumpStart each step rather than accumulated.
        transform.position = jumpStart + jumpCurve.Evaluate(jumpTween) * jumpVector + jumpHeight.Evaluate(jumpTween) * jumpScale * Vector3.up;

        if (wasInAir && jumpTween >= 1)
        {
            land();
        }
    }

    void updateSlam()
    {
        rotateToTarget(jumpTween);

        if (jumpTween > .5f)
        {
            anim.SetBool("falling", true);
        }

        bool wasInAir = jumpTween < 1;
        // Same motion as updateJump but timed by slamTime and scaled by slamHeightScale.
        jumpTween += Time.fixedDeltaTime / slamTime;
        if (jumpTween > 1)
        {
            jumpTween = 1;
        }

        transform.position = jumpStart + jumpCurve.Evaluate(jumpTween) * jumpVector + jumpHeight.Evaluate(jumpTween) * slamHeightScale * Vector3.up;

        if (wasInAir && jumpTween >= 1)
        {
            land();
        }
    }

    void land()
    {
        anim.SetBool("in_air", false);
        anim.SetBool("falling", false);
        ScreenShake.ShakeXY(2f, 5f, 8, 0f);
        // Only a slam produces an impact on landing.
        if (jumpAttack)
        {
            slamImpact();
        }
    }

    //jumpAttack
    void slamImpact()
    {
        if (slamPrefab)
        {
            // jumpAttack is cleared only when an impact is spawned.
            jumpAttack = false;
            // Spawned at the landing point, rotated -90° about X.
            Instantiate(slamPrefab, transform.position, Quaternion.Euler(-90f, 0f, 0f));
        }
    }

    /// <summary>
    /// Shoots only when level with the player; otherwise it goes back to Idle.
    /// </summary>
    void startAttack()
    {
        if (sameVerticalAsPlayer())
        {
            SetState(AIState.PrepShoot);
        }
        else
        {
            SetState(AIState.Idle);
        }
    }

    bool sameVerticalAsPlayer()
    {
        // Level means a height difference under 2.5 units.
        return Mathf.Abs(playerDistance.y) < 2.5f;
    }

    public override void LandAnimation()
    {
        // Within 24 units it tries to attack, and startAttack still requires matching height.
        if (playerDistance.magnitude < 24f)
        {
            startAttack();
        }
        else 
        {
            SetState(AIState.Idle);
        }
    }

    void decideAttack()
    {
        // A 4-unit distance gives a 75% chance of Slam, otherwise PrepJump. At 10 units it always
        // jumps. At 30 units it returns to Idle.
        if (playerDistance.magnitude < 24f)
        {
            shootCounter = 0;
            Debug.Log("dist: " + playerDistance.magnitude);
            if (playerDistance.magnitude < 5f && Random.Range(0,100)<75)
            {
                SetState(AIState.Slam);
            }
            else
            {
                SetState(AIState.PrepJump);
            }
        }
        else
        {
            SetState(AIState.Idle);
        }
    }

    void rotateToTarget(float tween)
    {
        // Faces from the landing point, not the current position, toward the player. Atan2(x, z)
        // gives the yaw with +Z as 0°, and the lerp completes exactly when tween hits 1.
        Vector3 dirToPos = PlayerGlobal.instance.transform.position-jumpTarget;
        dirToPos.Normalize();
        float angle = Mathf.Atan2(dirToPos.x, dirToPos.z) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(jumpAngleStart, angle, tween), 0);
        control.AbsorbCurrentAngle();
    }

    void rotateToVector(Vector3 dir, float tween)
    {
        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        // tween is multiplied by fixedDeltaTime, so it acts as a per-second turn rate rather than
        // a progress value.
        transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(transform.rotation.eulerAngles.y, angle, Time.fixedDeltaTime * tween), 0);
        control.AbsorbCurrentAngle();
    }

    private void OnDrawGizmos()
    {
        // Draws the same shifted search sphere that jump() uses.
        if (PlayerGlobal.instance)
        {
            Vector3 dirToPlayer = transform.position - PlayerGlobal.instance.transform.position;
            float distanceToPlayer = dirToPlayer.magnitude;
            float bumpPercentage = 10f;
            if (distanceToPlayer > 10f)
            {
                bumpPercentage = 0f;
            }
            Gizmos.DrawWireSphere(transform.position + dirToPlayer.normalized * bumpPercentage, jumpRange);
        }
    }

    void updateIK()
    {
        if (CanSeePlayer(false) && combatEngagement.IsInCombat())
        {
            // Weight rises by one per second until it is at least 0.5; out of sight or combat it
            // falls at two per second.
            if (lookIk.GetWeight()<.5f)
            {
                lookIk.SetWeight(lookIk.GetWeight() + Time.deltaTime);
            }
            lastKnownTargetPos = PlayerGlobal.instance.transform.position;
            lookIk.LookAt(lastKnownTargetPos);
        }
        else
        {
            lookIk.SetWeight(lookIk.GetWeight() - Time.deltaTime / .5f);
        }
    }

    /// <summary>
    /// Spread is a random yaw of ±20° around the player direction. The bullet spawns one unit along
    /// that direction and one unit up.
    /// </summary>
    public void Shoot()
    {
        shootCounter++;
        Vector3 playerDir = PlayerGlobal.instance.transform.position - transform.position;
        Vector3 randomAngle = Quaternion.Euler(0f, Random.Range(-20f, 20f), 0f) * playerDir.normalized;
        Instantiate(bulletPrefab, transform.position+randomAngle+Vector3.up, Quaternion.identity).GetComponent<Bullet>().Shoot(randomAngle, 1f);
    }

    public void ThrowBoomerang()
    {
        Vector3 playerDir = (PlayerGlobal.instance.transform.position - transform.position);
        // Spawns two units above this enemy.
        GameObject spawnObject = Instantiate(boomerangePrefab, transform.position + Vector3.up * 2f, Quaternion.identity);
    }

    private void OnDestroy()
    {
        // Releases the occupied node so it is not left locked after this enemy is destroyed.
        if (currentNode)
        {
            currentNode.Unlock();
        }
        currentNode = null;
    }

    public void Stagger()
    {

    }

    public void GetHit()
    {
        // Only the first hit outside combat starts an attack, so repeated hits don't restart the
        // decision.
        if (!combatEngagement.IsInCombat())
        {
            combatEngagement.Engage();
            decideAttack();
        }
    }
}
