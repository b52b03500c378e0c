/*
 * Walks an NPC through points in order with AI_Pathfinder, ramping the animator speed and running
 * each point's event when it is reached or when a Wait ends. Trigger starts movement and shows the
 * renderers. DoActivateTrigger does the same unless externalActivation is set. After the last
 * point, the NPC unlocks endKey, stops and deactivates itself unless stayActive is set; an endKey
 * already unlocked at Start deactivates it at once. FixedUpdate also drives the falling and
 * landing animator states from the ground sensor. WaitForTarget triggers a ButtonTarget and calls
 * Resume once that target stops reporting itself triggered.
 */
using UnityEngine;

public class NPCMovement : CharacterMovementControl
{
    [System.Serializable]
    public class WalkPoint
    {
        public Transform point;
        public UnityEngine.Events.UnityEvent eventToCall;
        /// <summary>
        /// Arrival radius: the point counts as reached once the NPC is closer than this many units.
        /// </summary>
        public float range = 2f;
    }
    
    public bool externalActivation;
    public WalkPoint[] points;
    public float npcAccel = 1f;
    public float npcRotationSpeed = 15f;

    private Animator anim;
    private AI_Pathfinder path;
    int currentPointIndex;
    float currentSpeedPercent;
    private AILookAtIK lookIk;
    Renderer[] renderList;
    BaseKey endKey;
    public bool startVisible;
    public bool lockBodyMovementUntilStart;
    Vector3 velocity;
    Vector3 diff;
    bool moving;
    bool wasInAir;
    /// <summary>
    /// Keeps "onground" false until one second after the NPC last touched the ground.
    /// </summary>
    float landTimer;
    public bool stayActive;
    /// <summary>
    /// Set by Wait; when it runs out, next() fires and the route moves on.
    /// </summary>
    float waitTimer;

    protected override void Start()
    {
        base.Start();
        path = GetComponent<AI_Pathfinder>();
        anim = GetComponent<Animator>();
        SetRotationSpeed(npcRotationSpeed);
        SetDefaultRotationOffset(0f);
        speedTurnThreshold = 0.05f;

        lookIk = GetComponent<AILookAtIK>();
        renderList = GetComponentsInChildren<Renderer>();
        endKey = GetComponent<BaseKey>();
        SetVisible(startVisible);
        anim.SetBool("onground", true);

        // Hides the NPC for good when its route was already completed.
        if (endKey && endKey.IsUnlocked(true))
        {
            gameObject.SetActive(false);
        }
        if (lockBodyMovementUntilStart && body)
        {
            // Frozen in place until StartMovement, which frees position and keeps only rotation
            // frozen.
            body.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    public void DoActivateTrigger()
    {
        if (externalActivation)
        {
            return;
        }

        StartMovement();
        SetVisible(true);
    }

    public void Trigger()
    {
        StartMovement();
        SetVisible(true);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        velocity = body.velocity;
        if (groundSensor.IsOnGround())
        {
            velocity.y = 0;
            if (wasInAir)
            {
                wasInAir = false;
                // The "land" trigger fires on the first grounded step, while the "onground" bool
                // waits for landTimer.
                anim.SetTrigger("land");
            }
        }
        else
        {
            anim.SetBool("onground", false);
            // Reset on every airborne step, so the one-second count only runs after touchdown.
            landTimer = 1;
            if (!wasInAir)
            {
                wasInAir = true;
                anim.SetTrigger("startfall");
            }
        }

        if (landTimer > 0)
        {
            landTimer -= Time.fixedDeltaTime;
            if (landTimer <= 0)
            {
                anim.SetBool("onground", true);
            }
        }

        if (waitTimer > 0)
        {
            waitTimer -= Time.fixedDeltaTime;
            if (waitTimer <= 0)
            {
                // A finished wait fires the current point's event and advances, just as arriving
                // there would, whether or not the NPC has reached it.
                next();
            }
        }

        if (moving && currentPointIndex < points.Length)
        {
            if (points[currentPointIndex].point != null)
            {
                if (currentSpeedPercent < maxSpeed)
                {
                    // Example: with npcAccel 1 and maxSpeed 0.6, the speed reaches 0.6 in about
                    // 0.6 seconds. When above maxSpeed it falls at 1 per second.
                    currentSpeedPercent += Time.fixedDeltaTime * npcAccel;
                }
                else if (currentSpeedPercent > maxSpeed)
                {
                    currentSpeedPercent -= Time.fixedDeltaTime;
                }
                anim.SetFloat("speed", currentSpeedPercent);
                path.MoveToPoint(points[currentPointIndex].point.position, 2f);
                if (Vector3.Distance(transform.position, points[currentPointIndex].point.position) < points[currentPointIndex].range)
                {
                    next();
                }
            }
            else
            {
                // A point with no transform is skipped at once, but its event still runs inside
                // next().
                next();
            }
        }

        // Resume clears trackTarget, so this runs only once per WaitForTarget call.
        if (trackTarget && !trackTarget.IsTriggered())
        {
            Resume();
        }
        
        if (!moving)
        {
            if (currentSpeedPercent > 0)
            {
                // Slows down at 1 per second after a stop; the last step can leave the value
                // slightly below zero.
                currentSpeedPercent -= Time.fixedDeltaTime * 1;
            }
            anim.SetFloat("speed", currentSpeedPercent);
        }
    }

    /// <summary>
    /// Fires the event of the point just finished, then advances; passing the last point ends the
    /// route.
    /// </summary>
    void next()
    {
        if (points[currentPointIndex].eventToCall != null)
        {
            points[currentPointIndex].eventToCall.Invoke();
        }
        currentPointIndex++;
        if (currentPointIndex >= points.Length)
        {
            if (endKey)
            {
                endKey.Unlock();
            }
            StopMovement();
            if (!stayActive)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void StopMovement()
    {
        moving = false;
        currentSpeedPercent = 0;
        path.StopMovement();
        anim.SetFloat("speed", 0);
        body.velocity = Vector3.zero;
    }

    public void Wait(float t)
    {
        waitTimer = t;
    }
    
    /// <summary>
    /// Only stores the value, which the speed ramp in FixedUpdate then uses as its cap.
    /// </summary>
    public override void SetMaxSpeed(float v)
    {
        maxSpeed = v;
    }

    public void SetVisible(bool value)
    {
        if (renderList == null)
        {
            // Filled here if SetVisible runs before Start, for example when Trigger is called
            // first.
            renderList = GetComponentsInChildren<Renderer>();
        }
        for (int i = 0; i < renderList.Length; i++)
        {
            // Skips renderers that have been destroyed since the list was gathered.
            if (renderList[i] != null)
            {
                renderList[i].enabled = value;
            }
        }
    }

    public void StartMovement()
    {
        moving = true;
        if (lockBodyMovementUntilStart && body)
        {
            body.constraints = RigidbodyConstraints.FreezeRotation;
        }
    }
    public void Test()
    {
    }
    ButtonTarget trackTarget;
    public void WaitForTarget(ButtonTarget target)
    {
        // Triggers the target straight away, then tracks it so that FixedUpdate resumes once it is
        // no longer triggered.
        target.Trigger();
        trackTarget = target;
    }

    public void Resume()
    {
        trackTarget = null;
        StartMovement();
    }

    public void StopPlayer()
    {
        PlayerGlobal.instance.PauseInput_Cutscene();
    }

    public void PlayerFaceNPC()
    {
        if (PlayerGlobal.instance == null)
        {
            return;
        }
        PlayerGlobal.instance.LookAt(transform.position, 1f);
    }
}
