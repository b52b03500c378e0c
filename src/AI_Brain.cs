/*
 * Base enemy brain that subclasses extend. It caches its sibling components once and keeps the
 * current AIState behind a guarded setter. It also answers perception questions: whether the
 * player or a point can be seen, given room, range, view cone and line of sight. Each brain
 * registers in a static list and with AI_Master in init and leaves both on destroy, so the static
 * Pause and Resume calls can freeze and restore every registered brain. Most behaviour hooks are
 * empty virtuals for subclasses to override, and subclasses run their own state machines through
 * GetState and SetState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_Brain : MonoBehaviour
{
    /// <summary>
    /// Offset added to the brain's position to form the eye point that line-of-sight casts start
    /// from; canSeePoint also adds it to the target point.
    /// </summary>
    public Vector3 eyeLine;
    /// <summary>
    /// Raw vision range; read it through GetVisionDistance, which may replace it with an
    /// enchant-modified value.
    /// </summary>
    public float visionDistance;
    /// <summary>
    /// Full cone angle in degrees, used by the gizmos; CanSeePlayer callers pass their own angle,
    /// and half of it is allowed on each side of forward.
    /// </summary>
    public float fov = 60;
    /// <summary>
    /// Inside this distance sight skips the view cone and vision range, so only a clear line
    /// matters.
    /// </summary>
    public float baseCombatTriggerDistance = 8f;

    public Transform spineTransform;
    public bool cullAtRange = true;
    /// <summary>
    /// Transform whose forward sets the vision cone; when null, the brain's own transform is used.
    /// </summary>
    public Transform fovTransform;

    protected GroundSensor groundSensor;

    public enum AIState
    {
        Idle,
        Patrol,
        LastStand1,
        LastStand2,
        Feared,
        Dead,

        Pause,

        Chase,

        ChaseToAttack,

        PathTest,

        Attack,
        DecideAttack,
        PrepAttack,
        EndAttack,

        GrabSword,
        PrepSwordSlam,
        SwordSlam,
        Slash,
        BackStep,
        SideStepLeft,
        SideStepRight,

        PrepTeleport,
        TeleportOut,
        TeleportIn,
        Teleport,
        TeleportEnd,

        Swim,

        Laser,

        Slam,
        SlamLeft,
        SlamRight,

        Interrupt,
        Stunned,
        Throw,

        PrepDash,
        Dash,

        PrepJump,
        JumpSlam,
        Land,

        PrepDefend,
        Defend,

        PrepShoot,
        Shoot,

        PrepBirthChild,
        BirthChild,
        BeingBorn,

        Scream,

        Turn,

        MegaDashPrep,
        MegaDashAtPlayer,
        MegaDash,

        Jump,

        SpawnMinion,

        Wait,

        MegaSlam,

        Melee,
        PrepTransform,
        Transform,
    }

    public enum Phase
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Final,
    }

    /// <summary>
    /// Serialized so each instance can start in a chosen state; after that it changes only through
    /// SetState.
    /// </summary>
    [SerializeField] protected AIState state = AIState.Idle;
    /// <summary>
    /// State held before the last successful SetState.
    /// </summary>
    protected AIState oldState;

    /// <summary>
    /// Static registry of initialized brains that Pause and Resume walk; init adds to it and
    /// OnDestroy removes from it.
    /// </summary>
    private static List<AI_Brain> brainList = new List<AI_Brain>();
    protected Rigidbody body;
    protected AI_Pathfinder pathfinder;
    protected CharacterMovementControl control;
    protected Vector3 spawnPoint;
    protected EnemyGroup enemyGroup;

    protected float stateTimer;
    /// <summary>
    /// recheckAttack is another name for stateTimer, so writing either one changes the same
    /// countdown.
    /// </summary>
    protected float recheckAttack { get => stateTimer; set => stateTimer = value; }
    protected CombatEngager combatEngagement;
    protected Damageable damageable;
    protected Damageable selfDamageable => damageable;
    /// <summary>
    /// selfDamageable and dp both read the same damageable field.
    /// </summary>
    protected Damageable dp => damageable;
    protected GameRoom currentRoom;
    Emotes emotionDisplay;
    public bool alwaysKnowWherePlayerIs;

    protected Animator anim;
    protected AI_Sibling siblingGroup;
    protected AI_Patrol patrol;
    public float cullRange;

    bool initialized = false;

    /// <summary>
    /// Caches components once; the initialized flag turns repeat calls into no-ops, so EngageCombat
    /// can call this before Start without registering the brain twice.
    /// </summary>
    void init()
    {
        if (!initialized)
        {
            initialized = true;
            body = GetComponent<Rigidbody>();
            pathfinder = GetComponent<AI_Pathfinder>();
            control = GetComponent<CharacterMovementControl>();
            combatEngagement = GetComponent<CombatEngager>();
            damageable = GetComponent<Damageable>();
            emotionDisplay = GetComponentInChildren<Emotes>();
            anim = GetComponentInChildren<Animator>();
            if (anim)
            {
                // Keeps the animator's state when the object is disabled and enabled again.
                anim.keepAnimatorControllerStateOnDisable = true;
            }
            siblingGroup = GetComponent<AI_Sibling>();
            groundSensor = GetComponent<GroundSensor>();
            patrol = GetComponent<AI_Patrol>();
            if (brainList != null)
            {
                brainList.Add(this);
                // A brain created while brains are globally paused starts out paused too.
                if (brainsPaused)
                {
                    pause();
                }
            }
            AI_Master.Add(this);
        }
    }

    protected virtual void Start()
    {
        init();

        // spawnPoint is the position at Start, taken after init.
        spawnPoint = transform.position;
    }
    public virtual void SetWave(EnemyWave ew)
    {
    }
    protected virtual void OnDisable()
    {
        if (pathfinder)
        {
            pathfinder.enabled = false;
        }
    }

    protected virtual void OnEnable()
    {
        if (pathfinder)
        {
            pathfinder.enabled = true;
        }
    }

    public void SetAlwaysKnowWherePlayerIs(bool a)
    {
        alwaysKnowWherePlayerIs = a;
    }

    public AIState GetState()
    {
        return state;
    }

    /// <summary>
    /// Returns true only when the state actually changes. Dead is terminal: any request made while
    /// Dead returns false and leaves state and oldState untouched. Asking for the current state
    /// again also returns false, so overrides that react to true do not rerun their entry work.
    /// </summary>
    public virtual bool SetState(AIState newState)
    {
        if (newState != state)
        {
            //We can't leave dead state directly.
            if (state == AIState.Dead)
                return false;

            oldState = state;
            state = newState;
            return true;
        }
        return false;
    }

    public virtual bool CanAttack()
    {
        return true;
    }

    float tellMatesTimer = 0f;
    IEnumerator tellGroupAboutHostile()
    {
        tellMatesTimer = 1f;
        while (tellMatesTimer > 0)
        {
            tellMatesTimer -= Time.deltaTime;
            yield return null;
        }
    }

    public void HivemindTakeControl()
    {
    }

    public void HivemindReleaseControl()
    {
    }

    protected bool engaged;
    /// <summary>
    /// Marks the brain engaged, sets the animator flag, shows the attention emote and notifies the
    /// CombatEngager, then passes the player's position to CommunicateTargetPosition, which is
    /// empty in this class.
    /// </summary>
    public virtual void EngageCombat()
    {
        engaged = true;
        bool groupWide = false;
        init();
        if (anim)
        {
            anim.SetBool("engaged", true);
        }
        if (emotionDisplay)
        {
            emotionDisplay.SetState(Emotes.State.Attention);
        }
        if (combatEngagement)
        {
            combatEngagement.Engage();
        }
        if (groupWide)
        {
            StartCoroutine(tellGroupAboutHostile());
        }
        CommunicateTargetPosition(PlayerGlobal.instance.transform.position);
    }

    /// <summary>
    /// Expects both combatEngagement and anim to exist, since neither is checked here.
    /// </summary>
    public void DisengageCombat()
    {
        combatEngagement.Disengage();
        anim.SetBool("engaged", false);
    }

    public bool IsInCombat()
    {
        return combatEngagement && combatEngagement.IsInCombat();
    }

    public virtual void CommunicateTargetPosition(Vector3 p)
    {
    }

    /// <summary>
    /// Checks run in order. No player instance gives false; alwaysKnowWherePlayerIs gives true even
    /// for a dead player; then a dead player or another room gives false. Within
    /// baseCombatTriggerDistance the cone is skipped, and only when doRaycast is set is a line from
    /// the eye to the player's position tested. Farther away, the point 0.6 above the player goes
    /// through canSeePoint with the given cone and vision range. Example: with trigger distance 8
    /// and the player 5 units away behind the brain, the result is true.
    /// </summary>
    public bool CanSeePlayer(float fov, bool doRaycast = false)
    {
        if (PlayerGlobal.instance == null)
            return false;
        if (alwaysKnowWherePlayerIs)
            return true;
        if (!PlayerGlobal.instance.IsAlive())
            return false;
        if (!sameRoomAsPlayer())
            return false;
        if ((PlayerGlobal.instance.transform.position - transform.position).magnitude < baseCombatTriggerDistance)
        {
            if (doRaycast)
            {
                return !Physics.Linecast(transform.position + eyeLine, PlayerGlobal.instance.transform.position, Globals.instance.solidLayers);
            }
            else
                return true;
        }
        else
        {
            return canSeePoint(PlayerGlobal.instance.transform.position + Vector3.up * 0.6f, fov, false);
        }
    }

    /// <summary>
    /// Without doRayCast, distance and cone play no part: a living player in the same room counts
    /// as seen. With it, canSeePoint gets a 360 cone and ignoreDistance, so only solid geometry
    /// between the eye and the point one unit above the player decides.
    /// </summary>
    public bool CanSeePlayer(bool doRayCast = false)
    {
        if (alwaysKnowWherePlayerIs)
            return true;
        if (!PlayerGlobal.instance.IsAlive())
            return false;
        if (!sameRoomAsPlayer())
            return false;

        return !doRayCast || canSeePoint(PlayerGlobal.instance.transform.position + Vector3.up, 360, true);
    }

    /// <summary>
    /// Plain line-of-sight test from the eye point to p, with no range or cone; unlike canSeePoint,
    /// it does not raise p by eyeLine.
    /// </summary>
    public bool CanSeePoint(Vector3 p)
    {
        return !Physics.Linecast(transform.position + eyeLine, p, Globals.instance.solidLayers);
    }

    public float DistanceToPoint(Vector3 p)
    {
        return Vector3.Distance(transform.position, p);
    }

    bool canSeePoint(Vector3 p, float fov = 360, bool ignoreDistance = false)
    {
        Vector3 diff = p - transform.position;
        // Close points skip both the range and the cone checks, and both ends of the cast are
        // raised by eyeLine.
        if (diff.magnitude < baseCombatTriggerDistance)
        {
            return !Physics.Linecast(transform.position + eyeLine, p + eyeLine, Globals.instance.solidLayers);
        }
        else if (diff.magnitude > GetVisionDistance() && !ignoreDistance)
        {
            // Beyond the enchant-adjusted vision range the point counts as unseen unless
            // ignoreDistance is set.
            return false;
        }
        Transform look = transform;
        if (fovTransform != null)
        {
            look = fovTransform;
        }
        // The cone test is horizontal: height is dropped before measuring the angle from
        // look.forward. With fov 60, a point 40 degrees off forward exceeds the 30-degree half
        // angle and is rejected; a fov of 360 or more skips the test.
        if (fov < 360)
        {
            diff.y = 0;
            diff.Normalize();
            float ang = Vector3.Angle(look.forward, diff);
            if (ang > fov * 0.5f)
            {
                return false;
            }
        }
        // Any solid between the raised eye point and the raised target blocks sight.
        if (Physics.Linecast(transform.position + eyeLine, p + eyeLine, Globals.instance.solidLayers))
        {
            return false;
        }
        return true;
    }

    protected virtual float Dot(Vector3 v1, Vector3 v2)
    {
        return Vector3.Dot(v1, v2);
    }

    public void SetEnemyGroup(EnemyGroup e)
    {
        enemyGroup = e;
    }

    /// <summary>
    /// Reports false when no Damageable was found.
    /// </summary>
    public bool IsAlive()
    {
        return damageable != null && damageable.IsAlive();
    }

    public virtual void BecomeHostile()
    {
    }

    /// <summary>
    /// StartAttack and BecomeIdle ignore requests while the brain is interrupted or dead.
    /// </summary>
    public virtual void StartAttack()
    {
        if (GetState() != AIState.Interrupt && IsAlive())
        {
            SetState(AIState.ChaseToAttack);
        }
    }
    public virtual void BecomeIdle()
    {
        if (GetState() != AIState.Interrupt && IsAlive())
        {
            SetState(AIState.Idle);
        }
    }
    public virtual void StartAttackAnimation()
    {
    }

    public virtual void EndAttackAnimation()
    {
    }

    public virtual void EndStagger()
    {
    }

    public virtual void Jump()
    {
    }

    public virtual void LandAnimation()
    {
    }

    protected virtual void OnDrawGizmosSelected()
    {
        if (fovTransform == null)
        {
            // Stores the own transform in the field, which matches the fallback canSeePoint uses
            // when the field is null.
            fovTransform = transform;
        }
        Transform look = fovTransform;

        Vector3 origin = look.position + eyeLine;

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(origin, 0.25f);

        float dist = GetVisionDistance();
        Gizmos.DrawLine(origin, origin + look.forward * dist);

        drawFovGizmos();

        Vector3 start;
        Vector3 end;

        int lines = 24;
        Gizmos.color = Color.cyan;
        float rot = 360f / lines;
        // Each of the 24 segments spans 15 degrees at baseCombatTriggerDistance; the 360 added to
        // the end angle is a full turn, so it leaves the end direction unchanged.
        for (int i = 0; i < lines; i++)
        {
            start = Quaternion.Euler(0, i * rot, 0) * look.forward * baseCombatTriggerDistance;
            end = Quaternion.Euler(0, 360 + (i + 1) * rot, 0) * look.forward * baseCombatTriggerDistance;
            Gizmos.DrawLine(origin + start, origin + end);
        }

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, cullRange);
    }

    /// <summary>
    /// Draws edge lines at minus and plus half of fov, then an arc of 24 chords at vision distance;
    /// with fov 60, each chord covers 2.5 degrees.
    /// </summary>
    protected virtual void drawFovGizmos()
    {
        float dist = GetVisionDistance();
        Transform look = transform;
        if (fovTransform != null)
        {
            look = fovTransform;
        }
        Vector3 origin = look.position + eyeLine;

        Vector3 lineDir;

        //Draws line display for fov
        lineDir = Quaternion.Euler(0, fov * -0.5f, 0) * look.forward * dist;
        Gizmos.DrawLine(origin, origin + lineDir);
        lineDir = Quaternion.Euler(0, fov * 0.5f, 0) * look.forward * dist;
        Gizmos.DrawLine(origin, origin + lineDir);

        Gizmos.color = Color.yellow;

        int lines = 24;
        float rot = fov / lines;
        Vector3 start;
        Vector3 end;
        for (int i = 0; i < lines; i++)
        {
            start = Quaternion.Euler(0, -fov * 0.5f + i * rot, 0) * look.forward * dist;
            end = Quaternion.Euler(0, -fov * 0.5f + (i + 1) * rot, 0) * look.forward * dist;
            Gizmos.DrawLine(origin + start, origin + end);
        }
    }

    public void SetRoom(GameRoom r)
    {
        currentRoom = r;
    }

    /// <summary>
    /// Clears currentRoom only if it is the room being left, so leaving an old room after entering
    /// a new one keeps the new room.
    /// </summary>
    public void LeaveRoom(GameRoom room)
    {
        if (currentRoom == room)
        {
            currentRoom = null;
        }
    }

    protected bool sameRoomAsPlayer()
    {
        // A brain with no room assigned counts as sharing the player's room.
        if (currentRoom == null)
        {
            return true;
        }
        return currentRoom.IsCurrentRoom();
    }

    public Transform GetSpineTransform()
    {
        if (spineTransform)
        {
            return spineTransform;
        }
        else
        {
            return transform;
        }
    }

    public virtual void ApplyDamage()
    {

    }

    public float GetVisionDistance()
    {
        float d = visionDistance;
        // When an EnchantController exists, its modifier's result replaces the base distance.
        if (EnchantController.instance)
        {
            d = EnchantController.instance.EnemyVisionDistanceModifier(visionDistance);
        }
        return d;
    }

    /// <summary>
    /// Undoes the two registrations made in init.
    /// </summary>
    private void OnDestroy()
    {
        if (brainList != null)
        {
            brainList.Remove(this);
        }
        AI_Master.Remove(this);
    }

    /// <summary>
    /// Global flag that init reads, so brains created during a pause start paused.
    /// </summary>
    public static bool brainsPaused;
    public static void Pause()
    {
        brainsPaused = true;
        for (int i = 0; i < brainList.Count; i++)
        {
            brainList[i].pause();
        }
    }

    public static void Resume()
    {
        brainsPaused = false;
        for (int i = 0; i < brainList.Count; i++)
        {
            brainList[i].resume();
        }
    }

    bool paused;
    float pauseAnimSpeed;
    /// <summary>
    /// The paused flag stops a second pause from overwriting the saved animator speed with 0.
    /// Without an Animator the brain is only flagged, and its enabled state stays as it was.
    /// </summary>
    void pause()
    {
        if (!paused)
        {
            paused = true;
            if (anim)
            {
                pauseAnimSpeed = anim.speed;
                anim.speed = 0;
                enabled = false;
            }
        }
    }

    /// <summary>
    /// Restores the saved animator speed and re-enables the component; does nothing unless pause
    /// ran first.
    /// </summary>
    void resume()
    {
        if (paused)
        {
            paused = false;
            if (anim)
            {
                anim.speed = pauseAnimSpeed;
                enabled = true;
            }
        }
    }

    public virtual void WakeSibling()
    {
    }

    public virtual void Anim_PlaySound(string id)
    {
        // Animation-event hook; an empty id plays nothing.
        if (id != "")
        {
            SoundEngine.Event(id, gameObject);
        }
    }
}
