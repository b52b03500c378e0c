/*
 * Runs a melee boss enemy as a state machine on top of AI_Brain. FixedUpdate refreshes the offset
 * to the player, the dash cooldown and the shared stateTimer, then runs the current state's
 * per-step behaviour. SetState adds entry actions such as animator triggers, timers and stopping
 * movement. Animation events (the Anim_ methods) drive the attack cycle from the animator's side:
 * they start aiming, open the dash window, land slams, count repeat slams and end attacks, often
 * choosing the next state through decideAttack or tryDash.
 */
using UnityEngine;

public class AI_Knight : AI_Brain {
    public float meleeRange;
    public float dashRange;
    /// <summary>
    /// Knight position minus player position, refreshed at the start of every FixedUpdate, so it
    /// points from the player to the knight; every range and facing test reads it.
    /// </summary>
    Vector3 pDiff;

    DamageableCharacter dmgComponent;
    protected CharacterMoveRootAnim movement;
    MaterialPropertyBlock _propBlock;
    /// <summary>
    /// Dash cooldown: set to 4 seconds on entering Dash and counted down each fixed step; tryDash
    /// refuses while it is above zero.
    /// </summary>
    float dashTimer;

    public RootMotion.FinalIK.AimIK aimIK;
    protected override void Start() {
        base.Start();
        movement = GetComponent<CharacterMoveRootAnim>();
        movement.SetDefaultRotationOffset(180f);
        movement.SetRotationSpeed(5f);
        movement.FootUp(0);
        dmgComponent = GetComponent<DamageableCharacter>();
        _propBlock = new MaterialPropertyBlock();
        aimIK = GetComponent<RootMotion.FinalIK.AimIK>();
        lightningControl = GetComponentInChildren<CharacterLightning>();
    }

    CharacterLightning lightningControl;
    public WeaponHitbox weaponHitBox;
    public Transform handIk;
    public Vector3 ikOffset;
    Vector3 slamPos;

    public Transform forcejumpPoint;
    /// <summary>
    /// updateJump subtracts fixedDeltaTime / 0.4 from initialJumpTween, so with 0.02 s steps the
    /// tween goes from 1 to 0 in 20 steps.
    /// </summary>
    const float initialJumpTweenTime = 0.4f;
    float initialJumpTween;
    int slamCount;

    private void LateUpdate() {
        slamPos = weaponImpactTransform.position;
        if(handIk) {
            handIk.localPosition += ikOffset;
        }
    }
    public override void EngageCombat() {
        base.EngageCombat();
        // With a jump point set, combat opens with the jump, and the range-based choice waits for
        // the jump state's timer.
        if(forcejumpPoint != null) {
            SetState(AIState.Jump);
            return;
        }
        decideAttack();
    }
    private void decideAttack() {
        
        if(pDiff.magnitude > meleeRange) {
            SetState(AIState.Chase);
        } else {
            SetState(AIState.PrepAttack);
        }
    }


    void updateChase() {
        pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2f);
        // Chase starts this timer at 1 second and it keeps falling, so past zero tryDash is
        // retried every fixed step until a dash starts or the state changes.
        if(stateTimer <= 0f) {
            boredOfChasing();
        }
        if(pDiff.magnitude < meleeRange) {
            SetState(AIState.PrepAttack);
        }
    }

    void boredOfChasing() {
        //try dash
        tryDash();
    }

    public void OnDeath() {
        anim.SetBool("dead", true);
        SetState(AIState.Dead);
    }
    
    private void FixedUpdate() {
        if(dashTimer > 0f) {
            dashTimer -= Time.fixedDeltaTime;
        }
        // pDiff and stateTimer are updated before the switch so each handler sees this step's
        // values; stateTimer falls in every state.
        pDiff = transform.position - PlayerGlobal.instance.transform.position;
        updateDir(true);
        stateTimer -= Time.fixedDeltaTime;
        switch(GetState()) {
            case AIState.Idle: if(CanSeePlayer(fov, false)) { EngageCombat(); return; } break;
            case AIState.PrepAttack: updateDir(true); break;
            case AIState.Attack: if(attackAimSpeed > 0f) {
                rawRotateTo(PlayerGlobal.instance.transform.position, attackAimSpeed);
            }
                break;
            case AIState.Chase: updateChase(); break;
            case AIState.EndAttack: if(stateTimer <= 0f) { decideAttack(); } break;
            case AIState.Dead: updateDead(); break;

            // The 5-second timer from SetState is a fallback; landing lowers it to 1 second, after
            // which range decides the next state.
            case AIState.Jump: updateJump();
                if(stateTimer <= 0f) {
                    decideAttack();
                }
                break;
            // Before Anim_DashStart sets isDashing, preDash only watches for the player closing
            // in. After it, the knight turns fast (speed 10) for the 0.5 s window, then at speed
            // 2, while a second turn uses attackAimSpeed, which climbs by fixedDeltaTime toward 3.
            case AIState.Dash: if(isDashing) {
                    
                    if(stateTimer > 0f) {
                        rawRotateTo(PlayerGlobal.instance.transform.position, 10f);
                    } else {
                        rawRotateTo(PlayerGlobal.instance.transform.position, 2f);
                    }

                    if(attackAimSpeed < 3f) {
                        attackAimSpeed += Time.fixedDeltaTime;
                    }
                    if(attackAimSpeed > 0f) {
                        rawRotateTo(PlayerGlobal.instance.transform.position, attackAimSpeed);
                    } else {
                        movement.TurnTorwards(PlayerGlobal.instance.transform.position);
                    }
                } else {
                    preDash();
                }
                break;
        }
    }

    /// <summary>
    /// Entry actions run only when base.SetState accepts the change, so a refused change leaves
    /// timers and animator parameters alone.
    /// </summary>
    public override bool SetState(AIState newState) {
        var oldState = GetState();
        var result = base.SetState(newState);
        if(result) {
            Debug.Log("SetState( " + newState.ToString() + ")");
            switch(newState) {
                case AIState.PrepAttack: {
                        movement.Stop();
                        pathfinder.StopMovement();
                        movement.FootUp(0);
                        attackAimSpeed = 0f;
                        anim.SetTrigger("start_slam");
                        slamCount = 0;
                        break;
                    }
                case AIState.Jump: {
                        anim.SetTrigger("jump");
                        stateTimer = 5f;
                        break;
                    }
                case AIState.Dash: {
                        Debug.Log("Dashing");
                        dashTimer = 4f;
                        anim.SetTrigger("dash");
                        attackAimSpeed = 0f;
                        movement.FootUp(0);
                        slamCount = 0;
                        break;
                    }
                case AIState.Attack: {
                        stateTimer = 0.2f;
                        break;
                    }
                case AIState.Chase: {
                        stateTimer = 1f;
                        break;
                    }
                case AIState.EndAttack: {
                        stateTimer = 1.5f;
                        movement.Stop();
                        pathfinder.StopMovement();
                        movement.FootUp(0);
                        attackAimSpeed = 0f;
                        break;
                    }
            }
        }
        return result;
    }

    /// <summary>
    /// Atan2(x, z) gives the yaw in degrees with 0 along +Z; LerpAngle covers fixedDeltaTime *
    /// speed of the gap per call, e.g. speed 10 with 0.02 s steps closes 20%. The local pDiff
    /// points from the knight to p, unlike the field.
    /// </summary>
    void rawRotateTo(Vector3 p, float speed = 1f) {
        Vector3 pDiff = p - transform.position;
        float atan;

        // During a 180 slam, rotation proceeds only while the player stays on the committed side
        // of the starting right vector: dot zero or more when turning180dir is true, negative when
        // false.
        if(turning180) {
            float lhs = Vector3.Dot(startTurnForward, this.pDiff.normalized);
            
            Debug.Log("LHS: " + lhs);
            if(lhs < 0f) {
                if(turning180dir) {
                    Debug.Log("LHS: CANCEL"); return;
                }
            } else {
                if(!turning180dir) {
                    Debug.Log("LHS: CANCEL"); return;
                }
            }
        }
        atan = Mathf.Atan2(pDiff.normalized.x, pDiff.normalized.z) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.Euler(0f,
            Mathf.LerpAngle(transform.rotation.eulerAngles.y, atan, Time.fixedDeltaTime * speed)
            , 0f);
        movement.AbsorbCurrentAngle();
    }
    /// <summary>
    /// Through this path the player is inside meleeRange, so dashCancel takes its PrepAttack
    /// branch.
    /// </summary>
    void preDash() {        
        if(pDiff.magnitude < meleeRange) {
            dashCancel();
        }
    }
    void dashCancel() {
        Debug.Log("dashing cancel");
        movement.Stop();
        Anim_EndAttackAim();
        anim.SetBool("dash", false);
        if(pDiff.magnitude < meleeRange) {
            SetState(AIState.PrepAttack);
        } else if (pDiff.magnitude > dashRange){
            SetState(AIState.Chase);
        }
    }

    void decideMultiSlam() {
        if(pDiff.magnitude > meleeRange) {
            anim.SetBool("extra_slam", false);
            return;
        }
        if(slamCount < 3) {
            anim.SetTrigger("extra_slam");
        }
    }

    void increaseSlamCount() {
        slamCount++;
        // slam_count is zero-based for the animator: 0 after the first slam, 2 after the third. A
        // follow-up is requested only within meleeRange plus 2 and below three slams, so a chain
        // ends at the third impact.
        anim.SetFloat("slam_count", slamCount - 1);
        if(pDiff.magnitude <= (meleeRange + 2f)) {
            if(slamCount < 3) {
                anim.SetTrigger("extra_slam");
            }
        }
    }

    RaycastHit[] hits = new RaycastHit[10];
    
    float targetDir;
    float realDir;
    /// <summary>
    /// dir is 0 when the player is ahead (forward dot below -0.2, since pDiff points from the
    /// player), -1 when to the right, +1 when to the left; realDir eases toward it by about 20% per
    /// 0.02 s step.
    /// </summary>
    private void updateDir(bool canDecide) {
        if(canDecide) {
            if(Vector3.Dot(transform.forward, pDiff.normalized) < -0.2f) {
                targetDir = 0f;
            } else {
                if(Vector3.Dot(transform.right, pDiff.normalized) < 0f) {
                    targetDir = -1f;
                } else {
                    targetDir = +1f;
                }
            }
        }
        realDir = Mathf.Lerp(realDir, targetDir, Time.fixedDeltaTime * 10f);
        anim.SetFloat("dir", realDir);
    }

    float decay = 0f;
    /// <summary>
    /// decay grows by a third per second, reaching 1 in about 3 seconds, and is written as _Decay
    /// into each damage mesh's property block; reading the block first keeps that renderer's other
    /// overrides.
    /// </summary>
    void updateDead() {
        if(decay < 1f) {
            decay += Time.deltaTime / 3f;
            for(int i = 0; i < dmgComponent.mesh.Length; i++) {
                dmgComponent.mesh[i].GetPropertyBlock(_propBlock);
                _propBlock.SetFloat("_Decay", decay);
                dmgComponent.mesh[i].SetPropertyBlock(_propBlock);
            }
            if(decay >= 1f) {
                Destroy(this.gameObject);
            }
        }
    }

    void updateJump() {
        if(initialJumpTween > 0f) {
            Debug.Log("KNIGHT: Update Jump: " + initialJumpTween);
            initialJumpTween -= Time.fixedDeltaTime/ initialJumpTweenTime;
            transform.position = Vector3.Lerp(jumpStart, forcejumpPoint.position, 1f -initialJumpTween) + (jumpCurve.Evaluate(1f - initialJumpTween) * Vector3.up);
            if(initialJumpTween <= 0f) {
                anim.SetTrigger("end_jump");
                stateTimer = 1f;
            }
        }
    }

    public Transform weaponImpactTransform;
    Vector3 temp;
    public GameObject slamImpactPrefab;
    int gotchaCounter;
    /// <summary>
    /// Order matters: Anim_EndAttackAim enters EndAttack first, then tryDash may replace it with
    /// Dash when the player is ahead in dash range; isDashing is cleared last.
    /// </summary>
    public void Anim_SlamImpact() {
        if(weaponImpactTransform) {
            ScreenShake.ShakeXY(4f, 16f, 12, 0f, gameObject);
            if(slamImpactPrefab) {
                GameObject g = Instantiate(slamImpactPrefab, weaponImpactTransform.position, Quaternion.identity);
            }
            weaponHitBox.CheckHitPlayer(transform.position);
            SoundEngine.Event("PoshKnightSlam", gameObject);
            if(lightningControl) {
                lightningControl.Flash();
            }
            increaseSlamCount();
            Anim_EndAttackAim();
            Anim_PreppedEngage();
            turning180 = false;
            tryDash();
            isDashing = false;
        }
    }
    
    public void Anim_CheckAttacks() {
    }
    public void Anim_DashStart() {
        isDashing = true;
        stateTimer = 0.5f;
    }
    float attackAimSpeed;
    public void Anim_StartAttackAim(float value) {
        attackAimSpeed = value;
        SetState(AIState.Attack);
    }
    public void Anim_EndAttackAim() {
        isDashing = false;
        movement.Stop();
        pathfinder.StopMovement();
        movement.FootUp(0);
        attackAimSpeed = 0f;
        movement.AbsorbCurrentAngle();
        SetState(AIState.EndAttack);
    }
    bool turning180;
    bool turning180dir;
    Vector3 startTurnForward;
    /// <summary>
    /// value 1 commits to one side, any other value to the other; the current right vector is the
    /// reference until the next slam impact clears turning180.
    /// </summary>
    public void Anim_Start180(int value) {
        turning180dir = value == 1;
        turning180 = true;
        startTurnForward = transform.right;
        SoundEngine.Event("PoshKnightPrep180Slam", gameObject);
    }
    public void Anim_EndDash() {
        decideAttack();
    }
    void Anim_CheckNext() {}
    public void Anim_PreppedEngage() {
        anim.SetFloat("engage_value", 1f);
    }
    public void Anim_CheckPreppedSlam() {
        if(GetState() != AIState.Jump) {
            if(pDiff.magnitude > meleeRange) {
                SetState(AIState.Dash);
            }
        }
    }
    bool isDashing;
    public void Anim_Step() {
        movement.FootUp(0);
        ScreenShake.ShakeXY(3f, 8f, 6, 0f, gameObject);
        SoundEngine.Event("PoshKnightStep", gameObject);
        
    }
    public void Anim_StepUp() {
        movement.FootUp(1);
        SoundEngine.Event("PoshKnightPreStep", gameObject);
    }

    /// <summary>
    /// Requires an expired cooldown, distance strictly between meleeRange and dashRange, and a
    /// forward dot below -0.65, meaning the player is within about 49 degrees of straight ahead.
    /// </summary>
    void tryDash() {
        if(dashTimer <= 0f) {
            if(pDiff.magnitude > meleeRange && pDiff.magnitude < dashRange) {
                float atan = Vector3.Dot(transform.forward, pDiff.normalized);
                Debug.Log("tryDash: " + atan + " dist: " + pDiff.magnitude);
                if(atan < -0.65f) {
                    SetState(AIState.Dash);
                }
            }
        }
    }
    protected override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
        Gizmos.DrawWireSphere(transform.position, meleeRange);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, dashRange);
    }



    Vector3 jumpStart;
    public AnimationCurve jumpCurve;
    public void Anim_StartJump() {
        Debug.Log("KNIGHT: Start Jump");
        initialJumpTween = 1f;
        jumpStart = transform.position;
    }
    public void Anim_SetAimSpeed(float value) {
        attackAimSpeed = value;
    }
}
