/*
 * Runs a sword boss whose logic is split between a fixed-step state loop and animation events
 * named Anim_*. The loop handles sighting, walking toward the player and turning during wind-ups.
 * The events apply hits, fire bullets and choose the next move through decideAttack. Single
 * slashes alternate with a jump-back that leads into a double slash sending bullets and rings
 * outward. stateTimer is a shared countdown that gates the Attack, BackStep, Interrupt and PrepDash
 * states.
 */
using UnityEngine;

public class AI_Swan : AI_Brain {

    public GameObject slashBulletPrefab;
    public Transform[] shotSpawnPositionList;
    public SphereHitbox slashLeft;
    public SphereHitbox slashRight;
    public float slashRadius;
    AILookAtIK lookIk;
    public SlashRing slashRing;
    public SlashRing[] xRing;
    /// <summary>
    /// Flipped after each slash, so consecutive slashes use opposite sides.
    /// </summary>
    bool dir;
    /// <summary>
    /// Unit vector from the player to the boss, refreshed every fixed step; pDist keeps its length
    /// from before normalizing.
    /// </summary>
    Vector3 pDiff;
    float pDist;
    /// <summary>
    /// Counts single slashes since the last jump-back; once it reaches 1, the next decision is a
    /// dash.
    /// </summary>
    int slashCount;
    bool aimSlash;
    bool aimWalk;
    bool attacking;
    Damageable swanDamageable;
    bool slamAfterJumpBack;
    float endSlashTimer;

    protected override void Start ()
    {
        base.Start();
        lookIk = GetComponent<AILookAtIK>();
        swanDamageable = GetComponent<Damageable>();
    }

    void FixedUpdate ()
    {
        if (stateTimer > 0)
        {
            stateTimer -= Time.fixedDeltaTime;
        }

        if (endSlashTimer > 0f)
        {
            endSlashTimer -= Time.fixedDeltaTime;
        }
        pDiff = transform.position - PlayerGlobal.instance.transform.position;
        pDist = pDiff.magnitude;
        pDiff.Normalize();
        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov))
                {
                    SetState(AIState.Chase);
                }
                break;
            case AIState.Chase:
                // Within 8 units the boss picks an attack. Farther away it walks only after
                // Anim_StartWalk has set aimWalk.
                if (pDist < 8f)
                {
                    decideAttack();
                }
                else if (aimWalk)
                {
                    pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2f);
                }
                break;
            case AIState.PrepAttack:
                if (aimSlash)
                {
                    // Rotation follows pDiff at a low rate, and only while the wind-up allows
                    // aiming.
                    control.UpdateRotation(0.025f, pDiff, 180f);
                }
                break;
            case AIState.PrepSwordSlam:
                control.UpdateRotation(0.035f, pDiff, 180f);
                break;
            case AIState.Attack:
                if (stateTimer <= 0)
                {
                    decideAttack();
                }
                break;
            case AIState.BackStep:
                if (stateTimer <= 0)
                {
                    decideAttack();
                }
                if (aimSlash)
                {
                    control.UpdateRotation(0.1f, pDiff, 180f);
                }
                break;
            case AIState.Interrupt:
                if (stateTimer <= 0)
                {
                    Debug.Log("INTERRUPT OVER");
                    decideAttack();
                }
                break;
            case AIState.PrepDash:
                if (stateTimer <= 0f)
                {
                    doJumpBack(true);
                }
                break;
        }
    }

    /// <summary>
    /// Animator side effects run only on a real change, so setting the same state again never
    /// re-fires a trigger. Leaving Chase stops the walk animation and clears aimWalk.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        bool didChange = base.SetState(newState);
        if (didChange)
        {
            Debug.Log("State: " + newState);
            if (oldState == AIState.Chase)
            {
                anim.SetBool("walk", false);
                aimWalk = false;
            }
            switch(newState)
            {
                case AIState.Chase:
                    anim.SetBool("walk", true);
                    Debug.Log("WALK!!!!!!!!!!!!!");
                    break;
                case AIState.PrepAttack:
                    {
                        Debug.Log("PREP ATTACK");
                        // attacking blocks a second slash trigger until Anim_EndSlash clears it.
                        if (attacking == false)
                        {
                            anim.SetTrigger("slash");
                            attacking = true;
                            if (dir)
                            {
                                anim.SetFloat("side", 1f);
                            }
                            else
                            {
                                anim.SetFloat("side", -1f);
                            }
                            dir = !dir;
                        }
                    }
                    break;
                case AIState.PrepSwordSlam:
                    anim.SetTrigger("doubleslash");
                    break;
                case AIState.Attack:
                    // Attack fixes the current facing and stops pathing, so the swing happens in
                    // place.
                    control.AbsorbCurrentAngle();
                    pathfinder.StopMovement();
                    break;
                case AIState.BackStep:
                    pathfinder.StopMovement();
                    break;
            }
        }
        return didChange;
    }

    void decideAttack()
    {
        // Beyond 10 units the boss chases. Within 10, the first choice is a slash and the next is
        // PrepDash, which resets the count and with stateTimer at 0 jumps back on the next step with a
        // slam queued.
        if (pDist < 10)
        {
            if (slashCount < 1)
            {
                SetState(AIState.PrepAttack);
            }
            else
            {
                slashCount = 0;
                stateTimer = 0;
                SetState(AIState.PrepDash);
                anim.SetBool("walk", true);
            }
        }   
        else
        {
            SetState(AIState.Chase);
        }
    }

    void Update ()
    {
        lookIk.LookAt(PlayerGlobal.instance.transform.position, 1f);
    }

    /// <summary>
    /// d comes from the animation as 1 or 0. The boss turns sharply, fires the ring, holds Attack
    /// for 0.5 s and checks one hitbox; 0 is mapped to -1 so startHitCheck picks the left box
    /// instead of both.
    /// </summary>
    public void Anim_Slash(int d)
    {
        Debug.Log("BIG ROTATION");
        
        control.UpdateRotation(0.2f, pDiff.normalized, 180f);
        slashRing.SetDirection(d == 1);
        slashRing.Trigger();
        stateTimer = 0.5f;
        SetState(AIState.Attack);
        AimSlash(false);
        if (d == 0)
        {
            d = -1;
        }
        startHitCheck(d);
    }

    void doJumpBack(bool slam = false)
    {
        slamAfterJumpBack = slam;
        anim.SetTrigger("jumpback");
        SetState(AIState.BackStep);
        stateTimer = 2f;
    }

    public void Anim_PrepSlash ( int i)
    {
        AimSlash(true);
    }

    void AimSlash (bool a)
    {
        aimSlash = a;
        Debug.Log("AimSlash: " + aimSlash);
    }

    /// <summary>
    /// Fires a bullet from each spawn point, aimed outward from the boss's centre, triggers every x
    /// ring, checks both hitboxes and holds Attack for 1.6 s.
    /// </summary>
    public void Anim_DoubleBullet()
    {
        ScreenShake.ShakeXY(6f, 20f, 12, 0f);
        foreach(Transform t in shotSpawnPositionList)
        {
            Vector3 v = t.position - transform.position;
            shootBullet(t.position, v.normalized);
        }
        stateTimer = 1.6f;
        SetState(AIState.Attack);
        for (int i = 0; i < xRing.Length; i ++)
        {
            xRing[i].Trigger();
        }
        startHitCheck();
    }

    /// <summary>
    /// d of 1 checks the right box, -1 checks the left, and any other value checks both.
    /// </summary>
    void startHitCheck(int d = 0)
    {
        Debug.Log(" HIT CHECK TIMER");
        if (d == 1)
        {
            slashRight.Check(0.1f);
        }
        else if (d == -1)
        {
            slashLeft.Check(0.1f);
        }
        else
        {
            slashRight.Check(0.1f);
            slashLeft.Check(0.1f);
        }
    }

    void shootBullet (Vector3 p, Vector3 v)
    {
        Instantiate(slashBulletPrefab, p, transform.rotation).GetComponent<Bullet>().Shoot(v, 1f);
    }

    /// <summary>
    /// Counts the slash and decides again; attacking is cleared unless that decision returned to
    /// PrepAttack.
    /// </summary>
    public void Anim_EndSlash()
    {
        slashCount ++;
        decideAttack();
        if (GetState() != AIState.PrepAttack)
        {
            attacking = false;
        }
    }

    public void Anim_EndShock()
    {
        decideAttack();
    }

    public void Anim_Switch()
    {
    }

    public void Anim_StartJumpBack()
    {
        AimSlash(true);
    }

    /// <summary>
    /// After the jump-back, a queued slam moves to PrepSwordSlam, which triggers the double slash;
    /// otherwise the normal decision runs.
    /// </summary>
    public void Anim_EndJumpBack()
    {
        AimSlash(false);
        Debug.Log("END JUMP");
        if (slamAfterJumpBack)
        {
            SetState(AIState.PrepSwordSlam);
        }
        else
        {
            decideAttack();
        }
    }

    /// <summary>
    /// Walking toward the player starts only from this animation event, which fixes the current
    /// facing first.
    /// </summary>
    public void Anim_StartWalk ()
    {
        if (!aimWalk)
        {
            control.AbsorbCurrentAngle();
            aimWalk = true;
        }
    }

    /// <summary>
    /// Plays the stagger animation and holds Interrupt for 1 s, after which the loop decides again.
    /// </summary>
    public void Stagger ()
    {
        anim.SetTrigger("stagger");
        stateTimer = 1f;
        SetState(AIState.Interrupt);
        Debug.Log("STAGGER");
    }

    /// <summary>
    /// Only wakes an idle boss; the reported position is not used.
    /// </summary>
    public override void CommunicateTargetPosition(Vector3 p)
    {
        Debug.Log("CommunicateTargetPosition");
        if (GetState() == AIState.Idle)
        {
            SetState(AIState.Chase);
        }
    }
}
