/*
 * Runs a ranged enemy that patrols, hides when the player comes close and otherwise turns and
 * fires bullets, built on the wanderer brain. On each physics step while alive it refreshes player
 * visibility and offset, sets the walk animation, switches to Feared if its health dropped, then
 * dispatches on the state. After death it only fades its skinned meshes. Animation events close
 * each cycle: the end of a shot or of hiding sends it Idle with a wait timer (wTimer), and
 * chooseAction cannot pick Attack until that timer runs out.
 */
using UnityEngine;

public class AI_Bush : AI_Wanderer
{
    /// <summary>
    /// Hides below defendDistance but leaves Defend only beyond defendDistance + 2, so it does not
    /// flicker at the boundary.
    /// </summary>
    private float bufferDist = 2;
    public float defendDistance;
    public float shootTime = 2;
    public GameObject bulletPrefab;
    public float trackingSpeed = 1;
    public float tooFarDist = 20;

    private MeshRenderer mesh;
    private AI_Hunter hunter;
    private bool canSeePlayerThisFrame;
    private float pDist;
    private Vector3 pDiff;
    private float angle;
    /// <summary>
    /// Baseline for the fear check: it starts at max health and is reset whenever Feared begins, so
    /// each new hit triggers Feared again.
    /// </summary>
    private float initialHealth;
    private float wTimer;
    private CharacterKnockBack knock;
    private CharacterMovementControl movement;
    private MaterialPropertyBlock _propBlock;
    private ParticleSystem poof;
    private SkinnedMeshRenderer[] meshes;
    private bool canAim;

    private float decay;

    protected override void Start()
    {
        base.Start();

        mesh = GetComponentInChildren<MeshRenderer>();
        hunter = GetComponent<AI_Hunter>();
        control.SetDefaultRotationOffset(0);

        initialHealth = damageable.maxHealth;
        anim = GetComponentInChildren<Animator>();
        knock = GetComponent<CharacterKnockBack>();
        movement = GetComponent<CharacterMovementControl>();
        _propBlock = new MaterialPropertyBlock();
        meshes = GetComponentsInChildren<SkinnedMeshRenderer>();

        poof = GetComponentInChildren<ParticleSystem>();
    }

    private void FixedUpdate()
    {
        if (IsAlive())
        {
            // In combat visibility ignores the field of view; out of combat the fov limit applies.
            if(combatEngagement.IsInCombat())
            {
                canSeePlayerThisFrame = CanSeePlayer(false);
            }
            else
            {
                canSeePlayerThisFrame = CanSeePlayer(fov, false);
            }
            
            pDiff = PlayerGlobal.instance.transform.position - transform.position;
            pDist = pDiff.magnitude;

            //Animation Stuff
            Vector3 _vel = body.velocity;
            _vel.y = 0;
            // The walk animation plays when horizontal speed is above 2.
            if (_vel.magnitude > 2f)
            {
                anim.SetBool("walk", true);
            }
            else
            {
                anim.SetBool("walk", false);
            }

            checkForStun();

            if (stateTimer > 0) stateTimer -= Time.fixedDeltaTime;
            if (wTimer > 0) wTimer -= Time.fixedDeltaTime;

            switch (GetState())
            {
                case AIState.Idle:
                    updatePatrol();
                    break;
                case AIState.Defend:
                    updateDefend();
                    break;
                case AIState.Attack:
                    updateAttack();
                    break;
                case AIState.Chase:
                    updateChase();
                    break;
                case AIState.Feared:
                    updateWander();
                    break;
            }

            // Outside Feared, a player closer than defendDistance forces Defend from any state on
            // every step.
            if (GetState() != AIState.Feared) checkDefence();
        }
        else
        {
            updateDead();
        }
    }

    public override bool SetState(AIState newState)
    {
        bool _result = base.SetState(newState);
        if (_result)
        {
            // Kinematic is turned off on every transition and only Defend sets it back on, so a
            // hidden bush stays put.
            body.isKinematic = false;
            Debug.Log("SetState: " + newState);
            switch (newState)
            {
                case AIState.Attack:
                    canAim = true;
                    SoundEngine.Event("SeedlingAim", gameObject);
                    anim.SetTrigger("shoot");
                    // Aiming starts from the current yaw, so tracking eases from the bush's
                    // present facing.
                    angle = transform.rotation.eulerAngles.y;
                    break;
                case AIState.Defend:
                    body.isKinematic = true;
                    anim.SetBool("hide", true);
                    SoundEngine.Event("SeedlingHide", gameObject);
                    break;
                case AIState.Feared:
                    stateTimer = 5;
                    initialHealth = damageable.GetCurrentHealth();
                    anim.SetBool("fear", true);
                    break;
            }
        }

        return _result;
    }

    private void updatePatrol()
    {
        if (wanderIdle) updateWander();

        // The player is engaged only once the post-action wait has run out.
        if (wTimer <= 0 && canSeePlayerThisFrame)
        {
            combatEngagement.Engage();
            endWandering();
            chooseAction();
        }
    }

    private void endDefend()
    {
        anim.SetBool("hide", false);
    }

    private void updateDefend()
    {
        // Leaving only clears the hide flag; the state stays Defend until Anim_EndDefence goes
        // Idle. Until then invulnerability is renewed for 0.1 s on every step.
        if (!canSeePlayerThisFrame || pDist > defendDistance + bufferDist)
        {
            endDefend();
            return;
        }

        damageable.SetInvul(0.1f);
    }

    private void updateAttack()
    {
        if(canAim)
        {
            // Yaw eases toward the player's bearing by trackingSpeed × step; with speed 1 and a
            // 0.02 s step, 2% of the remaining angle per step.
            angle = Mathf.LerpAngle(angle, Mathf.Atan2(pDiff.normalized.x, pDiff.normalized.z) * Mathf.Rad2Deg, Time.fixedDeltaTime * trackingSpeed);

            transform.rotation = Quaternion.Euler(0, angle, 0);
            movement.AbsorbCurrentAngle();
        }
    }

    private void updateChase()
    {
        if(canSeePlayerThisFrame && pDist <= tooFarDist)
        {
            chooseAction();
        }
        else
        {
            // Without sight, or when beyond tooFarDist, it paths to the hunter's last known player
            // position.
            pathfinder.MoveToPoint(hunter.GetLastKnownPlayerPosition(), 2f);
        }
    }

    private void updateDead()
    {
        if(decay < 2)
        {
            // decay rises from 0 to 2 over 2.4 s and is pushed to each mesh through a property
            // block rather than a material change.
            decay += Time.fixedDeltaTime / 1.2f;

            for(int a = 0; a < meshes.Length; a++)
            {
                meshes[a].GetPropertyBlock(_propBlock);
                _propBlock.SetFloat("_Decay", decay);
                meshes[a].SetPropertyBlock(_propBlock);
            }
        }
    }

    private void chooseAction()
    {
        if(canSeePlayerThisFrame)
        {
            Debug.Log("SCRUB:- sees player");
            pathfinder.StopMovement();
            // With defendDistance 5 and tooFarDist 20: at 3 units Defend, at 25 Chase, at 12
            // Attack, or Idle if wTimer is still running.
            if(pDist < defendDistance)
            {
                SetState(AIState.Defend);
            }
            else if(pDist > tooFarDist)
            {
                SetState(AIState.Chase);
            }
            else
            {
                if (wTimer > 0)
                {
                    SetState(AIState.Idle);
                }
                else
                {
                    SetState(AIState.Attack);
                }
            }
        }
        else
        {
            SetState(AIState.Chase);
        }
    }

    private void checkDefence()
    {
        if (pDist < defendDistance) SetState(AIState.Defend);
    }

    public void Shoot()
    {
        SoundEngine.Event("SeedlingFire", gameObject);
        GameObject _m = Instantiate(bulletPrefab, transform.position + transform.forward + Vector3.up, Quaternion.identity);
        _m.GetComponent<Bullet>().Shoot(transform.forward, 1f);

        // Each shot knocks the bush back at 20 units/s for 0.5 s.
        knock.ApplyExternalVelocity(-transform.forward * 20f, .5f, null);
    }

    private void goIdle(float t)
    {
        SetState(AIState.Idle);
        // The timer is set after the state change, so the wait begins only once Idle is entered.
        wTimer = t;
    }

    private void checkForStun()
    {
        // Any health below the baseline counts, however small the drop.
        if(damageable.GetCurrentHealth() < initialHealth)
        {
            SetState(AIState.Feared);
        }
    }

    public void Anim_EndDefence()
    {
        // Restores the Enemy layer; Anim_FullyHidden moves the bush to Corpses while it is hidden.
        gameObject.layer = LayerMask.NameToLayer("Enemy");
        goIdle(1f);
        resetWander();
    }

    public void Anim_FullyHidden()
    {
        gameObject.layer = LayerMask.NameToLayer("Corpses");
        poof.Emit(18);
    }

    public void Anim_Shoot()
    {
        Shoot();
    }

    public void Anim_EndShoot()
    {
        // A 4 s wait after each shot before the next Attack can be chosen.
        goIdle(4f);
    }

    public void Anim_AimEnd()
    {
        canAim = false;
    }

    public void Anim_Popup()
    {
        poof.Emit(12);
    }

    public void OnDeath()
    {
        Debug.Log("Died");
        body.isKinematic = false;
        body.constraints = RigidbodyConstraints.None;
        // On death it is unfrozen and flung away from the player at 50 units/s.
        body.velocity = (transform.position - PlayerGlobal.instance.transform.position).normalized * 50f;
    }

}
