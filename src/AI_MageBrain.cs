/*
 * Runs a floating enemy that shrinks out of view, parks off-map, reappears on a ring around the
 * player, then fires a fan of bullets while circling, and repeats. SetState sets up each phase
 * (layer, sound, animator trigger, timers), and Update advances the active phase each frame.
 * Animation callbacks (StartAttackAnimation, Anim_FinishedTeleportIn, Anim_FinishedTeleportOut)
 * move it from one phase to the next. scaleTime is shared by the vanish and appear tweens and
 * drives the X/Z scale and the light range. Hits go through GetHit into either a brief Interrupt
 * or a bouncing Feared state, and both end in a new teleport.
 */
using UnityEngine;

public class AI_MageBrain : AI_Brain
{
    public Transform shootBone;
    public GameObject bulletPrefab;

    /// <summary>
    /// Seconds the mage keeps circling after it fires before it vanishes again;
    /// StartAttackAnimation copies this value into attackTimer.
    /// </summary>
    public float timeBetweenTeleports = 1.0f;
    /// <summary>
    /// Radius of the ring of candidate positions that pickTeleportPos tries around the player, and
    /// the base of the push-away threshold in orbit.
    /// </summary>
    public float attackRange = 3.5f;
    /// <summary>
    /// Bullet count per volley; the shooting loop compares against it as a float, so a value like
    /// 2.5 still fires three bullets (i = 0, 1, 2).
    /// </summary>
    public float spreadMaxBullets = 1.0f;

	private CharacterMovementControl movement;
    private AILookAtIK lookIk;

    private bool dashing;
    private float attackTimer;
    private float angle;
    private float lostTimer;
    /// <summary>
    /// Tween value from 0 to 1 shared by the teleport-out and teleport-in states; it becomes the X
    /// and Z scale and a multiplier on the light range.
    /// </summary>
    private float scaleTime;

    private Light lightSource;
    private float startLightRange;
    private float deathTween;
    public ParticleSystem[] particleSystems;

    private MaterialPropertyBlock _propBlock;

    private DamageableCharacter dmgComponent;

    public GameObject bowlPrefab;
    /// <summary>
    /// When set, the Attack state fires the shoot3 animator trigger instead of shoot.
    /// </summary>
    public bool shootThree;

    /// <summary>
    /// Selects the reaction to a hit: true gives a knockback into Feared, false a short Interrupt
    /// that leads into a teleport.
    /// </summary>
    public bool dontTeleportOnHit;

    private RangedActivationCheck rAct;
    public GameObject deathSpawn;
    /// <summary>
    /// Total degrees the volley fans across around the aim direction.
    /// </summary>
    public float spreadAngle;

    /// <summary>
    /// When set, each teleport candidate needs solid geometry within a downward ray below it before
    /// it is accepted.
    /// </summary>
    public bool onlySpawnOverSolidGround;


    protected override void Start()
    {
        base.Start();
        _propBlock = new MaterialPropertyBlock();
        rAct = GetComponent<RangedActivationCheck>();
		movement = GetComponent<CharacterMovementControl>();
        lookIk = GetComponentInChildren<AILookAtIK>();
        lightSource = GetComponentInChildren<Light>();
        if (lightSource)
        {
            startLightRange = lightSource.range;
        }
        dmgComponent = GetComponent<DamageableCharacter>();
        // Gravity is off and automatic rotation is off, because Update turns the body toward the
        // player itself.
        movement.SetRotationSpeed(5);
        movement.SetGravity(0);
        movement.SetShouldUpdateRotation(false);
        
        anim.keepAnimatorControllerStateOnDisable = true;
    }

    /// <summary>
    /// Called when another member of the group spots the player; only an idle mage joins in, and it
    /// disables range culling and goes straight to Attack.
    /// </summary>
    public override void WakeSibling()
    {
        base.WakeSibling();
        if (GetState() == AIState.Idle)
        {
            EngageCombat();
            cullAtRange = false;
            SetState(AIState.Attack);
        }
    }

    /// <summary>
    /// Moves sideways around pos: the flat direction to pos, rotated 90 degrees about Y, gives a
    /// tangent, and when closer than attackRange - 4 the opposite direction is added so it also
    /// backs away. Speed is 3 along the tangent alone, or about 4.24 with the push added, since the
    /// two unit vectors are perpendicular.
    /// </summary>
    private void orbit(Vector3 pos)
    {
        Vector3 d = pos - transform.position;
        Vector3 l = Vector3.zero;
        // The vertical offset is dropped so height differences affect neither the distance nor the
        // direction.
        d.y = 0;
        float dist = d.magnitude;
        d.Normalize();

        if (dist < attackRange - 4)
        {
            l = -d;
        }

        d = Quaternion.Euler(0, 90, 0) * d + l;
        movement.SetVelocity(d * 3);
    }
    

    void Update()
    {


        // stateTimer counts down here and is read by the Teleport, Interrupt and Feared branches;
        // it can end slightly below zero.
        if (stateTimer > 0)
        {
            stateTimer -= Time.deltaTime;
        }

        // Nothing below runs without a player, because every state reads the player's position.
        if (PlayerGlobal.instance == null)
        {

            return;
        }

        if (IsAlive())
        {
            // While alive, the rotation controller is fed the direction pointing from the player
            // toward the mage each frame.
            Vector3 p2 = PlayerGlobal.instance.transform.position;
            Vector3 diff = transform.position - p2;
            movement.UpdateRotation(1, diff.normalized, 180);
        }

        switch (state)
        {

            case AIState.Idle:
                updateIdle();
                break;
            case AIState.TeleportOut:
                // scaleTime starts at 1 on entry and drops at 2 per second, so the shrink takes
                // half a second; from the halfway point on, each frame refreshes invulnerability.
                if (scaleTime > 0)
                {
                    if (scaleTime <= 0.5f)
                    {
                        damageable.SetInvul(1);
                    }
                    scaleTime -= Time.deltaTime * 2;
                    // At zero the particles stop; leaving this state depends on
                    // Anim_FinishedTeleportOut, not on the tween.
                    if (scaleTime <= 0)
                    {
                        playParticles(false);
                        scaleTime = 0;
                    }
                    // Only X and Z shrink, so the mage narrows to a sliver instead of scaling
                    // uniformly.
                    transform.localScale = new Vector3(scaleTime, 1, scaleTime);
                    if (lightSource)
                    {
                        lightSource.range = startLightRange * scaleTime;
                    }

                }
                break;


            case AIState.TeleportIn:
                // Mirror of the shrink: scaleTime climbs from 0 to 1 in half a second and is
                // clamped at 1; Anim_FinishedTeleportIn ends the state.
                if (scaleTime < 1)
                {
                    scaleTime += Time.deltaTime * 2;
                    if (scaleTime >= 1)
                    {
                        scaleTime = 1;
                    }
                    transform.localScale = new Vector3(scaleTime, 1, scaleTime);

                    if (lightSource)
                    {
                        lightSource.range = startLightRange * scaleTime;
                    }
                }
                break;

            case AIState.Teleport:
                // Waits out the 0.1 s set on entry while parked off-map, then places the mage near
                // the player's last grounded position.
                if (stateTimer <= 0)
                {
                    pickTeleportPos(PlayerGlobal.instance.GetLastOnGroundPosition());
                    SetState(AIState.TeleportIn);
                }
                break;


            case AIState.Attack:
                // StartAttackAnimation sets attackTimer when the shot fires, and when the
                // countdown reaches zero the next vanish starts. Before the shot the timer is zero
                // and the mage only circles.
                if (attackTimer > 0)
                {
                    orbit(PlayerGlobal.instance.transform.position);
                    attackTimer -= Time.deltaTime;
                    if (attackTimer <= 0)
                    {
                        SetState(AIState.TeleportOut);
                    }
                }
                else
                {
                    orbit(PlayerGlobal.instance.transform.position);
                    aimAttack(0.9f);
                }
                break;

            case AIState.Interrupt:
                // Interrupt lasts 0.1 s; after that the hit flag clears and the mage vanishes.
                // While the timer is still non-negative, SetState refuses every state except Dead.
                if (stateTimer <= 0)
                {
                    anim.SetBool("hit", false);
                    SetState(AIState.TeleportOut);
                }
                break;

            case AIState.Dead:
                // updateDead drives the dissolve and the final destroy; scaleTime and deathTween
                // only rise toward their caps here.
                updateDead();
                if (scaleTime < 1)
                {
                    scaleTime += Time.deltaTime * 2;
                    if (scaleTime >= 1)
                    {
                        scaleTime = 1;
                    }

                }

                if (deathTween < 1)
                {
                    deathTween += Time.deltaTime / 2.0f;
                }
                break;

            case AIState.Feared:
                // Feared lasts 2 s of sliding along bounceVector at 6 units per second, with
                // OnCollisionEnter reflecting the direction. When it ends, the animator flags
                // clear and the mage vanishes.
                if (stateTimer <= 0)
                {
                    anim.SetBool("hit", false);
                    anim.SetBool("spiral", false);
                    SetState(AIState.TeleportOut);
                }
                movement.SetVelocity(bounceVector.normalized * 6);
                break;
        }
    }



    float decay;
    /// <summary>
    /// Returns whether the state changed. It refuses everything once Dead, and refuses anything but
    /// Dead while an Interrupt timer is still running. Any non-Idle request disables the
    /// RangedActivationCheck before the base call, even if the base then rejects the change. On
    /// success, each state's one-time setup runs here; its per-frame behaviour lives in Update.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        if (GetState() == AIState.Interrupt && stateTimer >= 0 && newState != AIState.Dead)
        {
            return false;
        }

        if (GetState() == AIState.Dead)
        {
            return false;
        }

        if (newState != AIState.Idle && rAct != null)
        {
            rAct.enabled = false;
        }

        Debug.Log("CHANGE STATE: " + newState);

        if (base.SetState(newState))
        {
            switch (newState)
            {
                case AIState.TeleportOut:
                    // While vanishing the mage sits on the Corpses layer, and it returns to Enemy
                    // when it reappears; scaleTime resets to 1 so the shrink tween starts over.
                    gameObject.layer = LayerMask.NameToLayer("Corpses");
                    SoundEngine.Event("MageDisappear", gameObject);
                    scaleTime = 1;
                    anim.SetTrigger("teleport_out");
                    break;
                case AIState.TeleportIn:
                    gameObject.layer = LayerMask.NameToLayer("Enemy");
                    playParticles(true);
                    SoundEngine.Event("MageAppear", gameObject);
                    scaleTime = 0;
                    anim.Play("Teleport_in");
                    break;
                case AIState.Attack:
                    stateTimer = 1;
                    // No bullets are spawned here; StartAttackAnimation spawns them and also
                    // starts attackTimer.
                    if (shootThree)
                    {
                        anim.SetTrigger("shoot3");
                    }
                    else
                    {
                        anim.SetTrigger("shoot");
                    }
                    SoundEngine.Event("MageCharge", gameObject);
                    break;
                case AIState.Idle:
                    DisengageCombat();
                    break;
                case AIState.Interrupt:
                    stateTimer = 0.1f;
                    break;
                case AIState.Teleport:
                    // Parks the mage far off-map for the 0.1 s Teleport delay before
                    // pickTeleportPos moves it.
                    transform.position = new Vector3(0, 0, -999);
                    stateTimer = 0.1f;
                    break;
                case AIState.Feared:
                    stateTimer = 2.0f;
                    anim.SetBool("spiral", true);
                    break;
            }
            return true;
        }
        return false;
    }

    private Vector3 bounceVector;
    /// <summary>
    /// The reflection only happens when the contact normal and bounceVector have a positive dot
    /// product; otherwise the direction stays unchanged.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (GetState() == AIState.Feared && Vector3.Dot(collision.contacts[0].normal, bounceVector) > 0)
        {
            bounceVector = Vector3.Reflect(bounceVector, collision.contacts[0].normal);
        }
    }

    /// <summary>
    /// Starts or stops every particle system in the inspector list, so the teleport effect runs
    /// only while the mage is visible.
    /// </summary>
    void playParticles(bool p)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            if (p)
            {
                particleSystems[i].Play();
            }
            else
            {
                particleSystems[i].Stop();
            }
        }
    }

    void startAttack()
    {
        if (PlayerGlobal.instance.IsAlive())
        {
            SetState(AIState.Attack);
        }
        else
        {
            SetState(AIState.Idle);
        }
    }

    /// <summary>
    /// Resets attackTimer to timeBetweenTeleports before firing, which starts the circling
    /// countdown in the Attack branch of Update.
    /// </summary>
    public override void StartAttackAnimation()
    {
        attackTimer = timeBetweenTeleports;
        shootBullet();
    }

    public override void EndAttackAnimation()
    {
        movement.AbsorbCurrentAngle();
    }

    /// <summary>
    /// Fires bullets from shootBone in a horizontal fan around the direction to the player. Angles
    /// start at -spreadAngle/2 and grow by spreadAngle/(count - 1), with that divisor clamped to at
    /// least 1. Example: spreadAngle 30 with 3 bullets gives a step of 15 and angles -15, 0 and 15;
    /// with 1 bullet the single shot leaves at -spreadAngle/2.
    /// </summary>
    void shootBullet()
    {
        Debug.Log("Shoot");
        Vector3 direction = PlayerGlobal.instance.transform.position - shootBone.position;
        float angle = -spreadAngle * 0.5f;
        float angleStep = spreadAngle / Mathf.Max(1.0f, spreadMaxBullets - 1);
        for (int i = 0; i < spreadMaxBullets; i++)
        {
            // A spawned object without a Bullet component is left unlaunched, but the angle still
            // advances for the next one.
            GameObject g = Instantiate(bulletPrefab, shootBone.position, Quaternion.identity);
            SoundEngine.Event("MageAttack", g);
            Bullet b = g.GetComponent<Bullet>();
            if (b)
            {
                Quaternion q = Quaternion.Euler(0, angle, 0);
                Vector3 v = q * direction.normalized;
                b.Shoot(v, 2);
            }
            angle += angleStep;
        }

    }

    void aimAttack(float lerp = 0.1f)
    {
        Vector3 p2 = PlayerGlobal.instance.transform.position;
        Vector3 diff = transform.position - p2;
    }

    /// <summary>
    /// Tries points on a circle of radius attackRange around targetPos, starting at a random angle
    /// and stepping by step degrees (18 tries at the default 20). A point is accepted when a line
    /// one unit above the ground, from target to point, hits no solid layer. With
    /// onlySpawnOverSolidGround, a ray from one unit above the point to five units below it must
    /// also hit solid ground. If no point passes, the mage stays at the off-map spot set on
    /// entering Teleport.
    /// </summary>
    void pickTeleportPos(Vector3 targetPos, float step = 20)
    {
        float r = Random.Range(0.0f, 360.0f);
        Vector3 direction = Vector3.right;
        Vector3 p = Vector3.zero;
        for (float f = 0; f < 360; f += step)
        {
            direction = Quaternion.Euler(0, f + r, 0) * Vector3.right;
            p = targetPos + (direction * attackRange);
            if (!Physics.Linecast(targetPos + Vector3.up, p + Vector3.up, Globals.instance.solidLayers))
            {
                if (onlySpawnOverSolidGround)
                {
                    if (Physics.Linecast(p + Vector3.up, p + Vector3.down * 5, Globals.instance.solidLayers))
                    {
                        doTeleport(p);
                        break;
                    }
                }
                else
                {
                    doTeleport(p);
                    break;
                }

            }
        }

    }

    private void doTeleport(Vector3 newPos)
    {
        Debug.Log("Teleport");
        transform.position = newPos;
        aimAttack(1);
    }

    /// <summary>
    /// On first sight of the player, the whole sibling group is woken before this mage enters
    /// Attack.
    /// </summary>
    void updateIdle()
    {
        if (CanSeePlayer(fov, false))
        {
            if (siblingGroup)
            {
                siblingGroup.WakeSiblings();
            }
            EngageCombat();
            cullAtRange = false;
            SetState(AIState.Attack);
        }
    }

    public override void CommunicateTargetPosition(Vector3 p)
    {
        if (IsAlive())
        {
            Debug.Log("Mate told to start fight");
            base.CommunicateTargetPosition(p);

        }
    }


    public override void StartAttack()
    {
    }

    /// <summary>
    /// The scale is forced back to one because death can arrive partway through a teleport tween;
    /// SetState accepts Dead even during an Interrupt.
    /// </summary>
    public void OnDeath()
    {
        DisengageCombat();
        anim.Play("Death");
        anim.SetBool("spiral", false);
        SetState(AIState.Dead);
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// decay rises from 0 to 1 over one second. Each step dims the light and feeds _Decay to every
    /// mesh through the shared property block. At 1, the optional deathSpawn appears at the same
    /// pose and the object is destroyed.
    /// </summary>
    void updateDead()
    {
        if (decay < 1)
        {
            decay += Time.deltaTime / 1.0f;
            if(lightSource)
            {
                lightSource.range = startLightRange * (1 - decay);
            }

            for (int i = 0; i < dmgComponent.mesh.Length; i++)
            {
                if (dmgComponent.mesh[i] != null)
                {
                    // Reading the existing block first keeps any other properties already set on
                    // that renderer.
                    dmgComponent.mesh[i].GetPropertyBlock(_propBlock);
                    _propBlock.SetFloat("_Decay", decay);
                    dmgComponent.mesh[i].SetPropertyBlock(_propBlock);
                }
            }
            if (decay >= 1)
            {
                if (deathSpawn)
                {
                    Instantiate(deathSpawn, transform.position, transform.rotation);
                }
                Destroy(this.gameObject);
            }
        }

    }

    /// <summary>
    /// Clears attackTimer, which stops the circling countdown. With dontTeleportOnHit, the mage is
    /// knocked directly away from the player and becomes Feared unless it is mid-teleport.
    /// Otherwise it enters Interrupt unless it is vanishing or parked, and the hit flag is set.
    /// </summary>
    public void GetHit()
    {
        if (!engaged)
        {
            EngageCombat();
            cullAtRange = false;
        }

        attackTimer = 0;
        if (dontTeleportOnHit)
        {
            bounceVector = transform.position - PlayerGlobal.instance.transform.position;
            movement.SetVelocity(bounceVector.normalized * 3);
            if (GetState() != AIState.TeleportOut && GetState() != AIState.TeleportIn && GetState() != AIState.Teleport)
            {
                SetState(AIState.Feared);
            }

        }
        else
        {
            if (GetState() != AIState.TeleportOut && GetState() != AIState.Teleport)
            {
                SetState(AIState.Interrupt);
            }
            anim.SetBool("hit", true);
        }
        EngageCombat();
    }

    /// <summary>
    /// These animation callbacks close the teleport cycle: finishing the appear starts Attack, and
    /// finishing the vanish starts Teleport.
    /// </summary>
    public void Anim_FinishedTeleportIn()
    {
        SetState(AIState.Attack);
    }

    public void Anim_FinishedTeleportOut()
    {
        SetState(AIState.Teleport);
    }
}
