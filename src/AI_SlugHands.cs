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
        ci = delay;
        mesh = GetComponentInChildren<Renderer>();
        spawnPos = transform.position;
        mesh.enabled = false;
        ck.enabled = false;
        go();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void go()
    {
        SetState(AIState.Jump);
        ck.SetBool("drop", false);
        dropFinished = true;
    }

    void FixedUpdate()
    {
        if (ci > 0)
        {
            ci -= Time.fixedDeltaTime;
        }
        switch (GetState())
        {
            case AIState.Idle:
                if (ci <= 0f)
                {
                    if (!groundSensor.IsOnGround())
                    {
                        ck.SetTrigger("drop");
                        ck.SetBool("climb", false);
                        ci = 2f;
                        SetState(AIState.Jump);
                        return;
                    }
                    
                }
                updateTrail();
                break;

            case AIState.Jump:
                if (ci <= 0f && dropFinished)
                {
                    mesh.enabled = true;
                    ck.enabled = true;
                    dropFinished = false;
                    transform.position = oldPos = spawnPos - transform.forward * maxDist * 0.5f;
                    ck.SetTrigger("climb");
                    SetState(AIState.Idle);
                }
                break;

        }
    }

    private void updateTrail()
    {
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
