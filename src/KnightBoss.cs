/*
 * Runs a walking knight boss through a state loop: it chases the player, then picks a forward slam
 * or a left or right swing once within 8 units. After five attacks, or when the 20-second laser
 * timer runs out, it teleports away and comes back to fire a laser. Update advances the timers and
 * does the work for the current state. Public methods such as Footstep, SlamImpact, SwipeImpact
 * and StartLaser apply damage and effects and choose the next state. Turning while walking happens
 * only with a foot raised, by swinging the body around the foot that last landed. The teleport
 * reparents the body under scalePivot to shrink it and grow it back, and all state timing uses the
 * inherited timer.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class KnightBoss : _BOSS
{

    public Transform leftFoot;
    public Transform rightFoot;

    public Transform leftHand;
    public Transform rightHand;

    [Range(0, 1)]
    public float ikLookWeight;
    /// <summary>
    /// The eased look-at weight that is actually passed to the IK each frame; ikLookWeight is only
    /// the value it moves toward during Chase and before the fight.
    /// </summary>
    private float ikLookTween;

    private BipedIK bipedIk;

    SkinnedMeshRenderer[] renderers;

    public Color glowColor;

    private KnightDamageable knightDmg;

    public GameObject headCross;
    public CrossTeleporter teleporterCross;

    public Transform scalePivot;

    public Transform crossCenter;

    public LaserBeam laserBeam;

    public AccelerationAim aimTarget;

    public ParticleSystem dustParticles;
    public ParticleSystem sparkParticles;

    public GameObject slamPrefab;

    Animator anim;

    /// <summary>
    /// Yaw in degrees that Chase steers toward the player and rotateAroundFoot applies.
    /// </summary>
    float currentAngle = 90f;
    /// <summary>
    /// Seconds left until the knight is made to teleport and fire the laser; it counts down only
    /// during the fight and is reset to 20 each time.
    /// </summary>
    float laserTimer = 20f;

    float angle;

    Transform rotatorPivot;

    /// <summary>
    /// Non-null only while a foot is raised (set by FootUp, cleared by Footstep and StopWalk);
    /// Chase turns the body only while it is set.
    /// </summary>
    Transform footPivot;
    /// <summary>
    /// The foot that landed most recently; FootUp turns it into the pivot for the next turn.
    /// </summary>
    Transform footPivotStored;

    int punchCounter = 0;

    const float teleportGlow = 5f;

    const float attackRange = 8f;

    /// <summary>
    /// Floor height taken at Start; the body, dust, sparks and slam spawn are all clamped to it.
    /// </summary>
    float floorY = 0;

    /// <summary>
    /// The parent from before the teleport, saved in TeleportOut and restored when TeleportIn
    /// finishes.
    /// </summary>
    Transform oldParent;



    protected override void Start()
    {
        base.Start();
        bipedIk = GetComponent<BipedIK>();

        // A separate pivot object, created once and reused by rotateAroundFoot.
        rotatorPivot = new GameObject("_rotator").transform;

        anim = GetComponent<Animator>();
        knightDmg = GetComponent<KnightDamageable>();

        renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        teleporterCross.SetKnight(this);

        // The knight must start standing on the floor, because this height becomes the lock for
        // the rest of the fight.
        floorY = transform.position.y;
    }

    public override void StartFight()
    {
        base.StartFight();
        SetState(AIState.Chase);
    }

    public void Footstep(int right)
    {
        SoundEngine.Event("KnightStep", gameObject);

        ScreenShake.ShakeXY(4, 10, 8);

        // 1 means the right foot; any other value means the left foot.
        if (right == 1)
        {
            footPivotStored = rightFoot;
        }
        else
        {
            footPivotStored = leftFoot;
        }

        if (footPivotStored)
        {
            emitDust(footPivotStored.position + transform.forward * 1.5f, 5);
            emitDust(footPivotStored.position + transform.forward * 1.5f, 5);
        }

        // Clearing the pivot stops turning while both feet are planted; the foot that just landed
        // becomes the pivot when FootUp runs next.
        footPivot = null;
    }
    public void FootUp()
    {
        footPivot = footPivotStored;
    }

    public void StopWalk()
    {
        footPivot = null;
    }

    public void SlamImpact()
    {
        ScreenShake.ShakeXY(20, 60, 16);

        SoundEngine.Event("KnightSlamHit", gameObject);

        // Spawns the slam 7.5 units in front of the knight at floor height, turned -90 degrees
        // about X.
        Vector3 pos = transform.position + transform.forward * 7.5f;
        pos.y = floorY;
        Instantiate(slamPrefab, pos, Quaternion.Euler(-90, 0, 0));

        // DecideAttack waits one second before choosing again.
        SetState(AIState.DecideAttack);
    }

    /// <summary>
    /// 0 means no swipe, 1 the left hand and 2 the right hand; any nonzero value makes updateSwipe
    /// repeat the hand's damage and effects every frame until EndSwipe.
    /// </summary>
    int swipeAttack = 0;

    /// <summary>
    /// Counts impacts since StartSwing, so the hit sound plays only on the first impact of each
    /// swing.
    /// </summary>
    int impactCounter = 0;


    public void SwipeImpact(int value)
    {
        if (impactCounter == 0)
        {
            SoundEngine.Event("KnightSwingHit", gameObject);
        }
        impactCounter++;

        ScreenShake.ShakeXY(20, 60, 16);

        swipeAttack = value;

        if (value == 1)
        {
            emitDust(leftHand.position, 10);
            emitSparks(leftHand.position, 5, -45);
            tryDamage(leftHand, 5);
        }
        else if (value == 2)
        {
            tryDamage(rightHand, 5);
            emitDust(rightHand.position, 10);
            emitSparks(rightHand.position, 5, 45);
        }

        SetState(AIState.DecideAttack);

    }

    public void EndSwipe()
    {
        swipeAttack = 0;
    }

    private void updateSwipe()
    {
        if (swipeAttack > 0)
        {
            if (swipeAttack == 1)
            {
                emitDust(leftHand.position, 10);
                emitSparks(leftHand.position, 5, -45);
                tryDamage(leftHand, 5);
            }
            else if (swipeAttack == 2)
            {
                emitDust(rightHand.position, 10);
                emitSparks(rightHand.position, 5, 45);
                tryDamage(rightHand, 5);
            }
            ScreenShake.ShakeXY(10, 30, 10);
        }
    }

    public void StartSlam()
    {
        SoundEngine.Event("KnightBeginSlam", gameObject);
    }
    public void StartSwing()
    {
        // Resets the count so that the next SwipeImpact plays the hit sound again.
        impactCounter = 0;
        SoundEngine.Event("KnightBeginSwing", gameObject);
    }
    public void RevertPose(int value)
    {
        SoundEngine.Event("KnightRevertPose", gameObject);
    }



    public void GrabCurrentAngle()
    {
        // Keeps currentAngle in line with the real facing, so later LerpAngle steps start from the
        // actual yaw and not from an old value.
        currentAngle = transform.rotation.eulerAngles.y;
    }

    public override bool SetState(AIState newState)
    {
        // When the base rejects the change, nothing below runs and false is returned.
        if (base.SetState(newState))
        {
            // Hard tracking is the default for every state; only Laser turns it off.
            aimTarget.hardTrack = true;

            switch (newState)
            {
                case AIState.DecideAttack:
                    Debug.Log("State decide attack, timer 1 ");
                    timer = 1;
                    break;
                case AIState.Chase:
                    anim.SetBool("walk", true);

                    break;
                case AIState.Slam:
                    Debug.Log("&&&&anim slam");
                    anim.SetBool("walk", false);

                    anim.SetTrigger("fist_slam");

                    SoundEngine.Event("KnightPrepSlam", gameObject);

                    StopWalk();
                    break;
                case AIState.SlamLeft:
                    anim.SetBool("walk", false);
                    anim.SetTrigger("left_swing");

                    SoundEngine.Event("KnightPrepSwing", gameObject);
                    StopWalk();
                    break;
                case AIState.SlamRight:

                    anim.SetBool("walk", false);
                    anim.SetTrigger("right_swing");

                    SoundEngine.Event("KnightPrepSwing", gameObject);
                    StopWalk();
                    break;

                case AIState.Laser:

                    SoundEngine.Event("KnightLaserCharge", gameObject);
                    aimTarget.hardTrack = false;
                    // The aim target is released and put 5 units in front of the knight, so the
                    // beam starts from straight ahead and not on the player; timer 6 is the
                    // longest the laser may last.
                    aimTarget.transform.position = transform.position + transform.forward * 5;
                    anim.SetBool("laser", true);
                    timer = 6;

                    break;

                case AIState.Teleport:
                    SoundEngine.Event("KnightTeleportBegin", gameObject);
                    anim.SetBool("walk", false);

                    break;

                case AIState.TeleportOut:
                    // The teleporter cross takes the head cross's place and pose, and the body is
                    // moved under scalePivot so that scaling the pivot shrinks it.
                    teleporterCross.gameObject.SetActive(true);
                    headCross.SetActive(false);
                    teleporterCross.transform.position = headCross.transform.position;
                    teleporterCross.transform.rotation = headCross.transform.rotation;
                    oldParent = transform.parent;
                    transform.SetParent(scalePivot.transform);
                    // updateTeleportOut spends this one second at triple speed.
                    timer = 1;
                    break;
                case AIState.TeleportIn:

                    break;
                case AIState.TeleportEnd:
                    break;

                case AIState.Swim:

                    break;


            }

            return true;
        }
        return false;
    }


    private void Update()
    {
        // Floor lock and IK run every frame, both before and during the fight.
        updateFloorLock();
        updateIk();

        if (HasFightStarted())
        {
            updateTimer();

            updateSwipe();

            if (laserTimer > 0)
            {
                laserTimer -= Time.deltaTime;
            }

            switch (state)
            {
                case AIState.TeleportEnd:

                    break;


                case AIState.Swim:
                    break;

                case AIState.DecideAttack:
                    if (timer <= 0)
                    {
                        Debug.Log("decide attack");
                        // Once the one-second pause ends, it attacks again if the player is still
                        // in range and otherwise goes back to chasing.
                        if (Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) < attackRange)
                        {
                            doSlam(PlayerGlobal.instance.transform.position);
                        }
                        else
                        {
                            SetState(AIState.Chase);
                        }
                    }
                    break;
                case AIState.Chase:
                    // The look weight moves a Time.deltaTime fraction of the gap each frame:
                    // toward ikLookWeight while chasing, toward 0 during attacks and toward 1
                    // during the laser.
                    ikLookTween = Mathf.Lerp(ikLookTween, ikLookWeight, Time.deltaTime);
                    Chase(PlayerGlobal.instance.transform.position);
                    if (laserTimer <= 0)
                    {
                        // Resetting the timer here starts a new 20-second count for the next laser
                        // cycle.
                        laserTimer = 20;
                        SetState(AIState.Teleport);
                    }
                    break;

                case AIState.Slam:
                case AIState.SlamLeft:
                case AIState.SlamRight:
                    ikLookTween = Mathf.Lerp(ikLookTween, 0, Time.deltaTime);
                    break;

                case AIState.Teleport:

                    updateTeleport();
                    break;
                case AIState.TeleportOut:

                    updateTeleportOut();

                    break;

                case AIState.TeleportIn:
                    updateTeleportIn();
                    break;

                case AIState.Laser:
                    ikLookTween = Mathf.Lerp(ikLookTween, 1, Time.deltaTime);
                    updateLaser();
                    break;


            }
        }
        else
        {
            updatePreFight();
        }
    }

    private void updatePreFight()
    {
        if (bipedIk != null && bipedIk.enabled)
        {
            // Before the fight the look weight eases in at a tenth of the chase rate, and only
            // while the IK component is enabled.
            ikLookTween = Mathf.Lerp(ikLookTween, ikLookWeight, Time.deltaTime * 0.1f);
        }
    }

    private void updateTimer()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
    }


    private void updateIk()
    {
        bipedIk.SetLookAtPosition(PlayerGlobal.instance.transform.position);
        bipedIk.SetLookAtWeight(ikLookTween, 0.5f, 1, 1, 0.5f, 0.7f, 0.5f);
    }

    private void updateFloorLock()
    {
        // The teleport states skip the lock, because the body then hangs under scalePivot and
        // scaling the pivot moves its height.
        switch (state)
        {
            case (AIState.Teleport):
            case (AIState.TeleportOut):
            case (AIState.TeleportIn):
                break;
            default:
                transform.position = new Vector3(transform.position.x, floorY, transform.position.z);
                break;
        }

    }

    private void Chase(Vector3 p)
    {

        Vector3 vectorToTarget = p - transform.position;


        if (vectorToTarget.magnitude > attackRange)
        {
            anim.SetBool("walk", true);

        }
        else
        {
            anim.SetBool("walk", false);
            // Even from Chase, doSlam may send the knight into Teleport instead of attacking.
            doSlam(PlayerGlobal.instance.transform.position);
        }

        // Atan2(dx, dz) gives a yaw where 0 points along +Z and 90 along +X; for example, a player
        // 3 units along +X gives 90.
        float angle = Mathf.Atan2(p.x - transform.position.x, p.z - transform.position.z) * Mathf.Rad2Deg;

        if (footPivot)
        {
            // Closes a Time.deltaTime fraction of the angle gap each frame, about 1.7% at 60 fps.
            currentAngle = Mathf.LerpAngle(currentAngle, angle, Time.deltaTime);
            rotateAroundFoot(currentAngle);
        }
    }

    /// <summary>
    /// The body is made a child of a pivot placed at the raised-foot position, the pivot is turned
    /// to the target yaw, and the body is put back, so the body turns around that foot instead of
    /// its own origin.
    /// </summary>
    private void rotateAroundFoot(float angle)
    {
        Transform oldParent = transform.parent;
        rotatorPivot.position = footPivot.position;
        // Copying the body's rotation before parenting gives it an identity local rotation, so the
        // pivot's new yaw becomes the body's yaw.
        rotatorPivot.rotation = transform.rotation;
        transform.SetParent(rotatorPivot);
        rotatorPivot.transform.rotation = Quaternion.Euler(0, currentAngle, 0);
        transform.SetParent(oldParent);

        // Reads the resulting yaw back so that the next lerp starts from the real facing.
        currentAngle = transform.eulerAngles.y;
    }

    float teleportTween = 0;

    private void updateTeleport()
    {
        if (teleportTween < 1)
        {
            // Takes about 0.25 s to reach 1, raising the override glow from 0 to 5.
            teleportTween += Time.deltaTime * 4;
        }

        knightDmg.overrideGlow = teleportTween * teleportGlow;


        if (teleportTween >= 1)
        {
            SetState(AIState.TeleportOut);
        }
    }


    private void updateTeleportOut()
    {
        // The timer starts at 1 and runs down three times faster, so the shrink takes about 0.33
        // s.
        timer -= Time.deltaTime * 3;
        if (timer <= 0)
        {
            Debug.Log("MoveCross");
            anim.Play("Idle");
            SetState(AIState.TeleportIn);
            SoundEngine.Event("KnightTeleportMovement", gameObject);

            teleporterCross.TeleportAway(PlayerGlobal.instance.transform.position);

            // Clamping to 0 stops the scale below from dropping under its 0.05 floor.
            timer = 0;
        }

        // Timer 1 gives full size, 0.5 gives 0.525 and 0 gives 0.05, so the body never reaches
        // zero scale.
        float value = 0.05f + 0.95f * timer;

        scalePivot.transform.localScale = new Vector3(value, value, value);
    }

    /// <summary>
    /// Starts the return from the teleport: teleportTween at 1 makes updateTeleportIn grow the body
    /// from its smallest scale, and a positive timer keeps that phase running.
    /// </summary>
    public void Respawn()
    {
        Debug.Log("Teleport back in");
        timer = 2;

        finishTeleport = true;
        teleportTween = 1;

        SoundEngine.Event("KnightTeleportEnd", gameObject);

    }

    /// <summary>
    /// Holds TeleportIn idle, with the body at 0.05 scale, until Respawn sets it.
    /// </summary>
    bool finishTeleport = false;

    private void updateTeleportIn()
    {

        if (finishTeleport)
        {
            if (timer > 0)
            {
                if (teleportTween > 0)
                {
                    // Growth phase: the tween falls from 1 to 0 at 2 per second (about 0.5 s),
                    // taking the scale from 0.05 up to 1; the timer is held at 1 so the
                    // subtraction below cannot end this phase early.
                    teleportTween -= Time.deltaTime * 2;


                    float value = 0.05f + 0.95f * (1 - teleportTween);
                    if (value > 1) value = 1;
                    scalePivot.transform.localScale = new Vector3(value, value, value);
                    timer = 1;

                }
                else
                {
                    // Once fully grown, the glow fades from 5 to 0 as the timer falls from 1 to 0
                    // at 2 per second.
                    knightDmg.overrideGlow = timer * teleportGlow;

                }
            }

            timer -= Time.deltaTime * 2;
            if (timer <= 0)
            {
                finishTeleport = false;
                teleporterCross.gameObject.SetActive(false);
                headCross.SetActive(true);

                transform.SetParent(oldParent);
                // The knight comes back facing the cross's yaw plus 90 degrees.
                currentAngle = headCross.transform.rotation.eulerAngles.y + 90;

                transform.rotation = Quaternion.Euler(0, currentAngle, 0);

                knightDmg.overrideGlow = 0;

                SetState(AIState.Laser);

            }

        }

    }

    private void updateLaser()
    {
        // The laser ends after its 6 seconds or on the first frame the beam has damaged the
        // player, and the knight goes back to Chase.
        if (timer <= 0 || laserBeam.HitPlayer())
        {
            timer = 0;
            stopLaser();
            SetState(AIState.Chase);
        }
    }

    void stopLaser()
    {
        anim.SetBool("laser", false);
        laserBeam.StopLaser();
    }

    public void StartLaser()
    {
        // A StartLaser call made before the fight starts is ignored.
        if (HasFightStarted())
        {
            laserBeam.StartLaser();
        }
    }

    private void doSlam(Vector3 target)
    {
        Debug.Log("DO SLAM");
        // With the counter checked before it is raised, five attacks happen (counter 0 to 4), and
        // the call that finds 5 teleports instead.
        if (punchCounter >= 5 || laserTimer <= 0)
        {
            punchCounter = 0;
            laserTimer = 20;
            SetState(AIState.Teleport);

            return;
        }

        Vector3 normal = target - transform.position;
        // dot measures how far the player is in front of the knight and dot2 how far to its right,
        // both using the normalized direction to the player.
        float dot = Vector3.Dot(normal.normalized, transform.forward);
        float dot2 = Vector3.Dot(normal.normalized, transform.right);

        Debug.Log("DO A SLAM: " + dot);
        // A dot above 0.8 (within about 37 degrees of forward) picks the forward slam; otherwise
        // the side the player is on picks the right or left swing.
        if (dot > 0.8f)
        {
            SetState(AIState.Slam);
        }
        else if (dot2 > 0)
        {
            SetState(AIState.SlamRight);
        }
        else
        {
            SetState(AIState.SlamLeft);
        }

        punchCounter++;
    }

    private void tryDamage(Transform hand, float radius)
    {
        // Works out to hand + 2 * normalized(body - hand), a point 2 units from the hand toward
        // the knight; for example, with the body at the origin and the hand at (6,0,0) the point
        // is (4,0,0), and a player within 5 units of it is hit.
        Vector3 hitbox = hand.position - (transform.position - hand.position).normalized * -2f;
        Vector3 dist = hitbox - PlayerGlobal.instance.transform.position;

        if (dist.magnitude < radius)
        {
            DamageablePlayer player = PlayerGlobal.instance.GetComponent<DamageablePlayer>();
            if (player)
            {
                player.ReceiveDamage(1, 5, transform.position, hand.position, Damageable.DamageType.Standard, 2);
            }
        }
    }


    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(leftHand.position - (transform.position - leftHand.position).normalized * -2f, 5);
        Gizmos.DrawWireSphere(rightHand.position, 5);
    }

    private void emitDust(Vector3 p, int count)
    {
        // One shared particle system is moved to each point just before it emits, and its height
        // is snapped to the floor.
        if (dustParticles)
        {
            p.y = floorY;

            dustParticles.transform.position = p;
            dustParticles.Emit(count);
        }
    }

    private void emitSparks(Vector3 p, int count, float angleOffset = 0)
    {
        if (sparkParticles)
        {
            p.y = floorY;
            sparkParticles.transform.position = p;
            // The sparks face along the yaw from the knight to the point, plus the offset (-45 for
            // the left hand, 45 for the right), tilted up 30 degrees.
            float angle = Mathf.Atan2(p.x - transform.position.x, p.z - transform.position.z) * Mathf.Rad2Deg;
            sparkParticles.transform.localRotation = Quaternion.Euler(-30, angle + angleOffset, 0);

            sparkParticles.Emit(count);
        }
    }


    public void DropToKnee()
    {
        ScreenShake.ShakeXY(4, 8, 8);
    }

    public void CorpseSlam()
    {
        ScreenShake.ShakeXY(2, 30, 20);
    }
}
