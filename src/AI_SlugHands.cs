/*
 * Enemy that appears behind its spawn point, plays a climb animation and leaves trail objects as
 * it moves. When it loses ground contact, it plays a drop animation. It then waits for both a 2
 * second timer and the Anim_DropComplete event before it reappears at the same place and climbs
 * again.
 */
using UnityEngine;

public class AI_SlugHands : AI_Brain
{
    public float delay = 0.1f;
    public GameObject trailPrefab;

    private float trailTimer;
    private GroundSensor groundSensor;
    private Renderer mesh;
    private Vector3 spawnPos;
    private Vector3 oldPos;
    public float maxDist;
    private bool dropFinished;

    protected override void Start()
    {
        base.Start();
        groundSensor = GetComponentInChildren<GroundSensor>();
        stateTimer = delay;
        mesh = GetComponentInChildren<Renderer>();
        spawnPos = transform.position;
        // Mesh and Animator stay off until the first appearance, which go() allows after delay
        // seconds by marking the drop as already finished.
        mesh.enabled = false;
        anim.enabled = false;
        go();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void go()
    {
        SetState(AIState.Jump);
        anim.SetBool("drop", false);
        dropFinished = true;
    }

    void FixedUpdate()
    {
        if (stateTimer > 0)
        {
            stateTimer -= Time.fixedDeltaTime;
        }
        switch (GetState())
        {
            case AIState.Idle:
                if (stateTimer <= 0f)
                {
                    if (!groundSensor.IsOnGround())
                    {
                        anim.SetTrigger("drop");
                        anim.SetBool("climb", false);
                        stateTimer = 2f;
                        SetState(AIState.Jump);
                        return;
                    }
                    
                }
                updateTrail();
                break;

            case AIState.Jump:
                if (stateTimer <= 0f && dropFinished)
                {
                    mesh.enabled = true;
                    anim.enabled = true;
                    dropFinished = false;
                    // The slug reappears half maxDist behind the spawn point along its facing.
                    // oldPos is reset so the trail measures from here.
                    transform.position = oldPos = spawnPos - transform.forward * maxDist * 0.5f;
                    anim.SetTrigger("climb");
                    SetState(AIState.Idle);
                }
                break;

        }
    }

    private void updateTrail()
    {
        // Each time it has moved maxDist from the last trail point, one trail object is spawned
        // one unit ahead of it.
        if ((transform.position - oldPos).magnitude >= maxDist)
        {
            trailTimer = 0f;
            if (trailPrefab)
            {
                Instantiate(trailPrefab, transform.position + transform.forward, Quaternion.identity);
            }

            oldPos = transform.position;
        }
    }

    public void Anim_DropComplete()
    {
        dropFinished = true;
    }
}
