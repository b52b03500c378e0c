/*
 * Controls a jumping enemy on a kinematic body. FixedUpdate refreshes the player offset, counts
 * down stateTimer and runs the current state, while SetState sets animation triggers and timers on
 * entry. The Jump and LandAnimation overrides link the phases. A travel jump picks and locks a
 * GameNode away from the player and follows curve-shaped arcs driven by a tween; a slam jumps in
 * place and spawns an impact on landing. Between jumps it throws boomerangs when level with the
 * player, and it chooses slam, jump or idle by distance.
 */
using UnityEngine;

public class AI_JumperBig : AI_Brain
{
    /// <summary>
    /// Radius for finding a landing node around the jump centre, and also the distance limit in
    /// decideAttack.
    /// </summary>
    public float jumpRange = 20.0f;
    public float jumpTime = 1.0f;
    public float jumpScale = 12.0f;

    /// <summary>
    /// jumpCurve maps the tween to the fraction of horizontal travel. jumpHeight maps it to a
    /// vertical offset, multiplied by jumpScale (or slamHeightScale for slams).
    /// </summary>
    public AnimationCurve jumpCurve;
    public AnimationCurve jumpHeight;

    public float slamTime = 0.5f;
    public float slamHeightScale = 6.0f;

    public GameObject boomerangPrefab;

    public GameObject slamPrefab;

    Vector3 jumpTarget;
    Vector3 jumpStart;
    Vector3 jumpVector;
    float jumpTween;
    float jumpAngleStart;

    AILookAtIK lookIk;

    protected override void Start()
    {
        base.Start();
        lookIk = GetComponentInChildren<AILookAtIK>();
        // The body is kinematic because jumps set the position directly every step.
        body.isKinematic = true;
    }

    /// <summary>
    /// External trigger that engages combat and opens with a jump.
    /// </summary>
    public void StartFight()
    {
        Debug.Log("START FIGHT");
        combatEngagement.Engage();
        SetState(AIState.PrepJump);
    }
    
    int jumpCounter = 0;
    int shootCounter = 0;
    /// <summary>
    /// Vector from this enemy to the player, refreshed at the start of every FixedUpdate and read
    /// by the distance and height checks.
    /// </summary>
    Vector3 playerDistance;
    GameNode currentNode;

    bool jumpAttack = false;

    void FixedUpdate()
    {
        playerDistance = PlayerGlobal.instance.transform.position - transform.position;

        if(stateTimer > 0.0f)
            stateTimer -= Time.fixedDeltaTime;

        switch(GetState())
        {
            case AIState.Idle:
                // Idle engages only when the player is seen and within 1 unit of height.
                if(CanSeePlayer(fov) && sameVerticalAsPlayer())
                {
                    combatEngagement.Engage();


                    decideAttack();
                }
                break;

            // JumpSlam covers both jump kinds. jumpAttack, set on entering PrepJump or Slam, picks
            // the travel or slam update.
            case AIState.JumpSlam:
                if(jumpAttack)
                    updateSlam();
                else
                    updateJump();
                break;

            case AIState.PrepShoot:
                if(stateTimer <= 0.0f)
                {
                    // The 2.5 s set here survives the switch to Shoot, which has no entry case,
                    // and times the wait before the next decision.
                    stateTimer = 2.5f;
                    ThrowBoomerang();
                    SetState(AIState.Shoot);
                }
                break;

            case AIState.Shoot:
                if(stateTimer <= 0.0f)
                {
                    decideAttack();
                }
                break;

            case AIState.Pause:
                if(stateTimer <= 0.0f)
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
        bool result = base.SetState(newState);

        // Entry effects apply only when the base accepted the change.
        if(result)
        {
            Debug.Log("NEW STATE: " + newState);
            switch(newState)
            {
                case AIState.PrepJump:
                    anim.SetTrigger("jump");
                    jumpAttack = false;
                    break;

                case AIState.Slam:
                    anim.SetTrigger("jump");
                    jumpAttack = true;
                    break;

                case AIState.PrepShoot:
                    stateTimer = 1.0f;
                    break;

                // Pause zeroes both counters and waits 1 s before deciding again.
                case AIState.Pause:
                    stateTimer = 1.0f;
                    shootCounter = 0;
                    jumpCounter = 0;
                    break;
            }
        }

        return result;
    }

    public override void Jump()
    {
        jump();
    }

    /// <summary>
    /// Picks a landing point away from the player. If the player is within 10 units, the search
    /// centre is 10 units past the enemy on the far side; otherwise it is the enemy's own position.
    /// For example, a player 6 units away gives a centre 10 units farther off, and a player 15 away
    /// gives the current spot. The old node is unlocked and the new one locked. No node, or a move
    /// under 1 unit, drops to Idle. A slam jumps in place, but the node is still grabbed and
    /// locked.
    /// </summary>
    void jump()
    {
        Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
        float distForward = dir.magnitude;

        float inFrontPercent = 10.0f;

        if(distForward > 10.0f)
        {
            inFrontPercent = 0.0f;
        }

        Vector3 target = transform.position + dir.normalized * inFrontPercent;

        GameNode oldNode = currentNode;

        currentNode = GameNode.GrabNode(target, jumpRange, false);

        if(oldNode)
            oldNode.Unlock();

        Vector3 v = transform.position;


        if(currentNode != null)
        {
            v = currentNode.GetPosition();
            currentNode.Lock();
        }

        Debug.Log("JumpTo: " + v + " From: " + transform.position);

        jumpVector = v - transform.position;

        if(jumpVector.magnitude < 1.0f)
        {
            SetState(AIState.Idle);
            return;
        }

        if(jumpAttack)
        {
            slamStart();
            return;
        }

        jumpCounter++;
        jumpVector = v - transform.position;
        jumpAngleStart = transform.rotation.eulerAngles.y;
        jumpStart = transform.position;
        jumpTarget = v;
        jumpTween = 0.0f;
        body.isKinematic = true;

        anim.SetBool("in_air", true);

        SetState(AIState.JumpSlam);
    }

    void slamStart()
    {
        jumpVector = Vector3.zero;
        jumpAngleStart = transform.rotation.eulerAngles.y;
        jumpStart = transform.position;
        jumpTarget = transform.position;
        jumpTween = 0.0f;
        body.isKinematic = true;

        anim.SetBool("in_air", true);

        SetState(AIState.JumpSlam);
    }

    /// <summary>
    /// Advances a travel jump. The tween grows by fixedDeltaTime/jumpTime (50 steps for 1 s at 0.02
    /// s), is clamped at 1, and places the body on the arc. wasInAir is read before the increment,
    /// so land() fires only on the step that reaches 1. After that the body stays pinned at the end
    /// point until another state takes over.
    /// </summary>
    void updateJump()
    {
        rotateToTarget(jumpTween);

        if(jumpTween > 0.5f)
        {
            anim.SetBool("falling", true);
        }

        bool wasInAir = jumpTween < 1.0f;
        jumpTween += Time.fixedDeltaTime / jumpTime;
        

        if(jumpTween > 1.0f)
            jumpTween = 1.0f;

        transform.position = jumpStart + jumpCurve.Evaluate(jumpTween) * jumpVector 
            + jumpHeight.Evaluate(jumpTween) * jumpScale * Vector3.up;

        if(wasInAir && jumpTween >= 1.0f)
        {
            land();
        }
        else
        {
           
            jumpAttack = false;
            
        }
    }

    /// <summary>
    /// Same arc as updateJump but uses slamTime and slamHeightScale. jumpVector is zero for slams,
    /// so the motion is vertical only.
    /// </summary>
    void updateSlam()
    {
        rotateToTarget(jumpTween);

        if(jumpTween > 0.5f)
        {
            anim.SetBool("falling", true);
        }

        bool wasInAir = jumpTween < 1.0f;
        jumpTween += Time.fixedDeltaTime / slamTime;
        

        if(jumpTween > 1.0f)
            jumpTween = 1.0f;

        transform.position = jumpStart + jumpCurve.Evaluate(jumpTween) * jumpVector 
            + jumpHeight.Evaluate(jumpTween) * slamHeightScale * Vector3.up;

        if(wasInAir && jumpTween >= 1.0f)
        {
            land();
        }
    }

    /// <summary>
    /// Clears the air animation flags and shakes the screen; only slams go on to spawn an impact.
    /// </summary>
    void land()
    {
        anim.SetBool("in_air", false);
        anim.SetBool("falling", false);
        ScreenShake.ShakeXY(4.0f, 12.0f, 8);

        if(jumpAttack)
        {
            slamImpact();
        }
    }

    void slamImpact()
    {
        // jumpAttack is cleared only when a slam prefab exists.
        if(slamPrefab)
        {
            Debug.Log("SLAM IMPACT");
            jumpAttack = false;
            Instantiate(slamPrefab, transform.position, Quaternion.Euler(-90.0f, 0.0f, 0.0f));
        }
    }

    void startAttack()
    {
        if(sameVerticalAsPlayer())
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
        return Mathf.Abs(playerDistance.y) < 1.0f;
    }

    /// <summary>
    /// On landing: within 24 units it starts an attack (boomerang when level, otherwise Idle);
    /// farther away it goes Idle.
    /// </summary>
    public override void LandAnimation()
    {
        if(playerDistance.magnitude < 24.0f)
        {
            startAttack();
        }
        else
        {
            SetState(AIState.Idle);

        }
    }

    /// <summary>
    /// Within jumpRange it slams 75% of the time when closer than 5 units (Random.Range(0,100)
    /// gives 0 to 99), and jumps otherwise. Beyond jumpRange it goes Idle. With the default 20: 3
    /// units usually slams, 12 jumps, 25 idles.
    /// </summary>
    void decideAttack()
    {
        

        if(playerDistance.magnitude < jumpRange)
        {
            shootCounter = 0;

            Debug.Log("dist: " + playerDistance.magnitude);

            if(playerDistance.magnitude < 5.0f && Random.Range(0,100) < 75)
            {
                SetState(AIState.Slam);
            }
            else
            {
                SetState(AIState.PrepJump);
            }

            return;
        }
        else
        {
            SetState(AIState.Idle);
        }
    }

    /// <summary>
    /// Yaw blends from the start-of-jump angle toward facing the player as seen from the landing
    /// point, so at tween 1 the enemy lands facing the player.
    /// </summary>
    void rotateToTarget(float tween)
    {
        Vector3 dir =  PlayerGlobal.instance.transform.position - jumpTarget;
        dir.Normalize();


        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.Euler(0.0f, Mathf.LerpAngle(jumpAngleStart, angle, tween), 0.0f);
            
        control.AbsorbCurrentAngle();
    }

    void rotateToVector(Vector3 dir, float tween)
    {
        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.Euler(0.0f, Mathf.LerpAngle(transform.rotation.eulerAngles.y, angle, Time.fixedDeltaTime * tween), 0.0f);
            
        control.AbsorbCurrentAngle();
    }

    private void OnDrawGizmos()
    {
        if(PlayerGlobal.instance)
        {
            Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
            float distForward = dir.magnitude;

            float inFrontPercent = 10.0f;

            if(distForward > 10.0f)
            {
                inFrontPercent = 0.0f;
            }

            Vector3 target = transform.position + dir.normalized * inFrontPercent;
            Gizmos.DrawWireSphere(target, jumpRange);
        }
    }

    /// <summary>
    /// While the player is seen and combat is on, the look weight rises by 1 per second until it
    /// reaches 0.5, and the head tracks the player. Otherwise the weight falls by 2 per second.
    /// </summary>
    void updateIK()
    {
        if(CanSeePlayer(false) && combatEngagement.IsInCombat())
        {
            if(lookIk.GetWeight() < 0.5f)
            {
                lookIk.SetWeight(lookIk.GetWeight() + Time.deltaTime );
            }
           
            lastKnownTargetPos = PlayerGlobal.instance.transform.position;

            lookIk.LookAt(lastKnownTargetPos, 1.0f);
        }
        else 
        {
           lookIk.SetWeight(lookIk.GetWeight() - Time.deltaTime / 0.5f);
        }
    }

    Boomerang currentBoomerang;

    Vector3 lastKnownTargetPos;

    /// <summary>
    /// Spawns the boomerang 2 units above the enemy with no rotation.
    /// </summary>
    public void ThrowBoomerang()
    {
        Vector3 dir = PlayerGlobal.instance.transform.position - transform.position ;

               

        Instantiate<GameObject>(boomerangPrefab, transform.position + Vector3.up * 2.0f, Quaternion.identity);
    }
    
    /// <summary>
    /// Releases the node lock taken in jump(), so the node is not left locked after this enemy is
    /// gone.
    /// </summary>
    private void OnDestroy()
    {
        if(currentNode)
            currentNode.Unlock();

        currentNode = null;
    }

    public void Stagger()
    {
    }

    /// <summary>
    /// A hit outside combat engages and chooses an attack at once.
    /// </summary>
    public void GetHit()
    {
        if(!combatEngagement.IsInCombat())
        {
            combatEngagement.Engage();

            decideAttack();
        }
    }
}
