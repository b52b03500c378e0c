/*
 * Drives a sword-wielding enemy through a state machine: FixedUpdate counts down timers and does
 * each state's per-tick work, and the SetState override runs the one-time entry actions for each
 * state it switches into. Strikes at close range cycle through attackIndex and raise attackCount.
 * Once six strikes have been made, chooseAction sends the enemy into a backstep that ends in
 * either a shockwave slam or a slowed approach followed by a dash. rotateToTarget aims at
 * lastKnownTargetPos, which only trackPlayerPos refreshes. The transform is turned so its forward
 * points away from the target, which is why strikes, slashes and dashes use -transform.forward.
 */
using UnityEngine;

public class AI_Samurai : AI_Wanderer
{
    public Transform leftSword, rightSword;
    /// <summary>
    /// Local sword rotations per pose: neutral is restored after a strike or dash, prep raises the
    /// sword, slam is the strike, and the two dash poses are held during PrepDash and Dash.
    /// </summary>
    Quaternion neutral_left = Quaternion.Euler(-113f, 0, -25f), neutral_right = Quaternion.Euler(-113f, 0, 25f),
        prep_left = Quaternion.Euler(40f, 0, 0f), prep_right = Quaternion.Euler(40f, 0, 0f),
        slam_left = Quaternion.Euler(-120f, 0, 0f), slam_right = Quaternion.Euler(-120f, 0, 0f),
        dashslash = Quaternion.Euler(-90f, 45f, 0f), dashslashafter = Quaternion.Euler(90f, 45f, 0f);
    public GameObject shockwavePrefab;
    public GameObject shockSlashPrefab;
    /// <summary>
    /// attackIndex selects the next strike (0 left sword, 1 right sword, 2 both); attackCount
    /// counts strikes since the last SwordSlam.
    /// </summary>
    int attackIndex, attackCount;
    /// <summary>
    /// maxSpeed caches control.maxSpeed from Start, so PrepDash can cut it to 40% and Dash can
    /// restore it.
    /// </summary>
    float attackRange = 6f, maxSpeed;
    /// <summary>
    /// Supplies the remembered player position used for pathfinding in ChaseToAttack and PrepDash.
    /// </summary>
    protected AI_Hunter hunter;
    /// <summary>
    /// Backstep progress, advanced by fixedDeltaTime/backstepTime and fed to backstepAccelCurve.
    /// </summary>
    float backstepTween = 0f;
    public float backstepTime;
    public AnimationCurve backstepAccelCurve;
    public float dashTime;
    public AnimationCurve dashSpeedCurve;
    float dashTween = 0f;
    /// <summary>
    /// Seconds until a dash may be picked again; set to 6 on entering PrepDash and counted down
    /// every tick in any state.
    /// </summary>
    float dashCooldown = 0f;
    Vector3 lastKnownTargetPos;
    bool canStillSeePlayer;

    protected override void Start()
    {
        base.Start();
        hunter = GetComponent<AI_Hunter>();
        maxSpeed = control.maxSpeed;
    }

    void FixedUpdate()
    {
        // Timers count down before the switch, so a timer set in SetState is already reduced on
        // the next tick.
        if (stateTimer > 0)
            stateTimer -= Time.fixedDeltaTime;
        if (dashCooldown > 0)
            dashCooldown -= Time.fixedDeltaTime;
        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(false))
                    chooseAction();
                break;
            case AIState.ChaseToAttack:
                chaseToRange(1);
                break;
            case AIState.Attack:
                if (stateTimer <= 0)
                {
                    leftSword.localRotation = neutral_left;
                    rightSword.localRotation = neutral_right;
                    chooseAction();
                }
                break;
            case AIState.PrepAttack:
                // The aim is refreshed every tick, but each tick turns only 3*fixedDeltaTime of
                // the remaining angle (e.g. 0.06 at 0.02 s ticks); entering Attack then snaps the
                // rest.
                trackPlayerPos();
                rotateToTarget(Time.fixedDeltaTime * 3f);
                if (stateTimer <= 0)
                    SetState(AIState.Attack);
                break;
            case AIState.PrepSwordSlam:
                trackPlayerPos();
                // Turns a quarter of the remaining angle each tick during the one-second wind-up
                // set by startShockwave.
                rotateToTarget(.25f);
                if (stateTimer <= 0)
                    SetState(AIState.SwordSlam);
                break;
            case AIState.SwordSlam:
                if (stateTimer <= 0)
                    chooseAction();
                break;
            case AIState.BackStep:
                // Ends once the 1 s timer goes negative; the return skips the move on that tick.
                if (stateTimer < 0)
                {
                    startShockwave();
                    return;
                }
                backstepTween += Time.fixedDeltaTime / (backstepTime);
                // Moves along +forward, away from the target, by the curve's value each tick; the
                // value is not scaled by time, so it is a distance per physics step.
                body.MovePosition(transform.position + transform.forward * backstepAccelCurve.Evaluate(backstepTween));
                break;
            case AIState.PrepDash:
                // The dash starts only after the wind-up has elapsed and the player is in sight;
                // until then the enemy keeps walking at 40% speed toward the remembered position.
                if (stateTimer <= 0 && CanSeePlayer(false))
                {
                    SetState(AIState.Dash);
                }
                else
                {
                    pathfinder.MoveToPoint(hunter.GetLastKnownPlayerPosition(), 4f);
                }
                break;
            case AIState.Dash:
                updateDash();
                if (dashTween >= 1f)
                {
                    leftSword.localRotation = neutral_left;
                    rightSword.localRotation = neutral_right;
                    // A dash only follows a backstep, which starts only when attackCount is above
                    // 5, and only SwordSlam resets the count. So this call leads into another
                    // BackStep, and the loop ends when startShockwave picks the slam.
                    chooseAction();
                }
                break;
        }
    }

    /// <summary>
    /// Entry actions run only when base.SetState accepts the change, and its result is returned.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        if (base.SetState(newState))
        {
            switch (newState)
            {
                case AIState.PrepAttack:
                    pathfinder.StopMovement();
                    stateTimer = .4f;
                    // The wind-up pose matches the coming strike: left, right, or both swords for
                    // index 2.
                    if (attackIndex == 0)
                        leftSword.localRotation = prep_left;
                    else if (attackIndex == 1)
                        rightSword.localRotation = prep_right;
                    else
                    {
                        leftSword.localRotation = prep_left;
                        rightSword.localRotation = prep_right;
                    }
                    break;
                case AIState.Attack:
                    // Snaps to the aim last stored by trackPlayerPos during PrepAttack; the aim is
                    // not refreshed here.
                    rotateToTarget(1f);
                    SwordSlam();
                    stateTimer = .4f;
                    if (attackIndex == 0)
                    {
                        leftSword.localRotation = slam_left;
                        doDamageLeft();
                    }
                    else if (attackIndex == 1)
                    {
                        rightSword.localRotation = slam_right;
                        doDamageRight();
                    }
                    else
                    {
                        leftSword.localRotation = slam_left;
                        rightSword.localRotation = slam_right;
                        doDamageLeft();
                        doDamageRight();
                        // The two-sword strike holds Attack for 1 s instead of 0.4 s.
                        stateTimer = 1f;
                    }
                    attackCount++;
                    attackIndex++;
                    // Cycles 0, 1, 2, 0. For example, three strikes in range give left, right,
                    // then both, each adding one to attackCount.
                    if (attackIndex > 2)
                        attackIndex = 0;
                    break;
                case AIState.BackStep:
                    trackPlayerPos();
                    rotateToTarget(1f);
                    pathfinder.StopMovement();
                    backstepTween = 0f;
                    stateTimer = 1f;
                    break;
                case AIState.SwordSlam:
                    attackCount = 0;
                    // Spawned 4 units toward the target, with a -90 pitch and the enemy's yaw.
                    GameObject shockWave = Instantiate(shockwavePrefab, transform.position - transform.forward * 4, Quaternion.Euler(-90f, transform.rotation.eulerAngles.y, 0f));
                    shoot();
                    ScreenShake.ShakeXY(6f, 16f, 16);
                    doDamageLeft();
                    doDamageRight();
                    rotateToTarget(1f);
                    leftSword.localRotation = slam_left;
                    rightSword.localRotation = slam_right;
                    stateTimer = 2f;
                    break;
                case AIState.PrepDash:
                    // Set on entry, so the 6 s cooldown runs from the start of the wind-up.
                    dashCooldown = 6;
                    control.maxSpeed = .4f * maxSpeed;
                    stateTimer = 1;
                    // Reset here so updateDash starts from 0 when Dash begins.
                    dashTween = 0f;
                    rightSword.localRotation = leftSword.localRotation = dashslash;
                    break;
                case AIState.Dash:
                    trackPlayerPos();
                    rotateToTarget(1f);
                    pathfinder.StopMovement();
                    control.maxSpeed = maxSpeed;
                    rightSword.localRotation = leftSword.localRotation = dashslashafter;
                    break;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the live player position, unlike hunter's remembered position used for pathfinding.
    /// </summary>
    void trackPlayerPos() { lastKnownTargetPos = PlayerGlobal.instance.transform.position; }

    /// <summary>
    /// Pathfinds toward the remembered position but starts the strike by distance to the live
    /// player, so a stale memory doesn't delay an attack on a close player.
    /// </summary>
    void chaseToRange(float range)
    {
        pathfinder.MoveToPoint(hunter.GetLastKnownPlayerPosition(), range);
        if (DistanceToPoint(PlayerGlobal.instance.transform.position) < attackRange)
            startAttack();
    }

    void startAttack() { SetState(AIState.PrepAttack); }

    /// <summary>
    /// Both branches check attackCount, so the backstep follows six strikes whether or not the
    /// player is in range. Only the out-of-range branch resets attackIndex, restarting the cycle
    /// from the left sword.
    /// </summary>
    void chooseAction()
    {
        if (DistanceToPoint(PlayerGlobal.instance.transform.position) < attackRange)
        {
            if (attackCount > 5)
            {
                SetState(AIState.BackStep);
                return;
            }
            SetState(AIState.PrepAttack);
        }
        else
        {
            attackIndex = 0;
            if (attackCount > 5)
            {
                SetState(AIState.BackStep);
                return;
            }
            SetState(AIState.ChaseToAttack);
        }
    }

    public void SwordSlam()
    {
        ScreenShake.ShakeXY(4f, 10f);
    }

    void rotateToTarget(float tween)
    {
        // The vector runs from the target to this enemy, so the resulting yaw faces away from it.
        // A tween of 1 snaps; smaller values cover that fraction of the shortest angular gap.
        Vector3 pos = transform.position - lastKnownTargetPos;
        pos.Normalize();
        float angleDest = Mathf.Atan2(pos.x, pos.z) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(transform.rotation.eulerAngles.y, angleDest, tween), 0);
        control.AbsorbCurrentAngle();
    }

    void startShockwave()
    {
        // The integer Random.Range excludes 100, so values 51 to 99 (49 of 100) pick the dash when
        // it is off cooldown.
        if (dashCooldown <= 0 && Random.Range(0, 100) > 50)
        {
            SetState(AIState.PrepDash);
            return;
        }
        leftSword.localRotation = prep_left;
        rightSword.localRotation = prep_right;
        // PrepSwordSlam has no entry case in SetState, so this 1 s timer governs the wind-up.
        stateTimer = 1f;
        SetState(AIState.PrepSwordSlam);
    }

    public void Stagger()
    {

    }

    void shoot()
    {
        // Spawns three slashes 4 units toward the target and 2 units up: one straight, one turned
        // -30 degrees and one +30 degrees in yaw, each launched along its matching direction.
        for (int i = 0; i < 1; i++)
        {
            GameObject go = Instantiate(shockSlashPrefab, Vector3.up * 2 + transform.position - transform.forward * 4, transform.rotation);
            Bullet bullet = go.GetComponent<Bullet>();
            if (bullet)
                bullet.Shoot(-transform.forward, 1f);


            go = Instantiate(shockSlashPrefab, Vector3.up * 2 + transform.position - transform.forward * 4, transform.rotation * Quaternion.Euler(0, -30, 0));
            bullet = go.GetComponent<Bullet>();
            if (bullet)
                bullet.Shoot(Quaternion.Euler(0, -30, 0) * -transform.forward, 1f);


            go = Instantiate(shockSlashPrefab, Vector3.up * 2 + transform.position - transform.forward * 4, transform.rotation * Quaternion.Euler(0, 30, 0));
            bullet = go.GetComponent<Bullet>();
            if (bullet)
                bullet.Shoot(Quaternion.Euler(0, 30, 0) * -transform.forward, 1f);
        }
    }

    void updateDash()
    {
        // dashTween goes from 0 to 1 over dashTime seconds; for example, a dashTime of 0.5 at 0.02
        // s ticks takes 25 ticks. The curve gives the distance moved per tick toward the target
        // side.
        dashTween += Time.fixedDeltaTime / dashTime;
        Vector3 forw = -transform.forward;
        body.MovePosition(transform.position + forw.normalized * dashSpeedCurve.Evaluate(dashTween));
        // Any solid within 2 units ahead ends the dash at once by forcing dashTween to 1.
        if (Physics.Raycast(transform.position, -transform.forward, 2f, Globals.instance.solidLayers))
            dashTween = 1f;
    }

    void doDamageLeft()
    {
        // Sweeps a sphere of radius 3 from the sword's first child, 0.5 units toward the target.
        // Each hit collider tagged Player takes 1 damage and 1 poise damage, with the sword as the
        // source.
        RaycastHit[] hits = Physics.SphereCastAll(leftSword.transform.GetChild(0).position, 3f, -transform.forward, .5f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.CompareTag("Player"))
            {
                hits[i].collider.gameObject.GetComponent<Damageable>().ReceiveDamage(1f, 1f, leftSword.transform.position, hits[i].point, Damageable.DamageType.Standard);
            }
        }
    }
    /// <summary>
    /// Same as doDamageLeft, using the right sword.
    /// </summary>
    void doDamageRight()
    {
        RaycastHit[] hits = Physics.SphereCastAll(rightSword.transform.GetChild(0).position, 3f, -transform.forward, .5f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.CompareTag("Player"))
            {
                hits[i].collider.gameObject.GetComponent<Damageable>().ReceiveDamage(1f, 1f, rightSword.transform.position, hits[i].point, Damageable.DamageType.Standard);
            }
        }
    }
}
