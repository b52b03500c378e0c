/*
 * Controls a hopping slime enemy. chase and updateWander aim it and fire the animator's hop
 * trigger, and the Anim_ methods report the hop, landing and attack phases back by setting
 * checkAttack, isHopping and the damage window. FixedUpdate detects landings, damps sliding, and
 * starts an attack when the player is within attackRange while checkAttack is set; every finished
 * hop also counts down toward a forced attack. On death, Split launches two child slimes away from
 * the player through Spawn, which puts each in Interrupt with root motion off until land sees the
 * ground and returns it to Patrol.
 */
using UnityEngine;

public class AI_Slime : AI_Brain
{
    /// <summary>
    /// The size only chooses the prefix of the sound event names.
    /// </summary>
    public enum SlimeSize { Large, Medium, Small };
    public SlimeSize size;
    Color baseColor = Color.black;
    float scale = 1;
    public GameObject subSlimePrefab;
    public Color dangerColor;

    /// <summary>
    /// Bounds for the number of hops between forced attacks; the integer Random.Range excludes
    /// maxHopSpike.
    /// </summary>
    public int minHopSpike, maxHopSpike;
    int hopSpikeCounter;

    // Size var upscale
    Vector3 vScale;
    /// <summary>
    /// Uniform scale read from the x axis; the grow-in multiplies it by scale.
    /// </summary>
    float mainScale;
    public int slimeAmount = 2;
    public Renderer shrapnelMesh;

    protected override void OnEnable()
    {
        // Captured only on the first enable, before base.OnEnable runs.
        if (!didEnable)
            mainScale = transform.localScale.x;
        base.OnEnable();
        if (!didEnable)
        {
            didEnable = true;
            isHopping = false;
            SetState(AIState.Patrol);
            // A random 0 to 1.5 s delay that chase counts down before it paths or hops.
            hopStartTimer = Random.Range(0f, 1.5f);

        }
    }
    bool didEnable = false;    
    Renderer meshRenderer;
    protected override void Start()
    {
        base.Start();

        spawnPoint = transform.position;
        meshRenderer = GetComponentInChildren<Renderer>();
        hopSpikeCounter = Random.Range(minHopSpike, maxHopSpike);
    }
    bool inAir = false, onGround = false;
    private void Update()
    {
        updateShrapnelColor();
        if (scale < 1)
        {
            // Eases toward full size. At 60 fps the factor is about 0.13, so 0.2 becomes about 0.3
            // on the next frame. Lerp clamps, so scale never passes 1.
            scale = Mathf.Lerp(scale, 1, Time.deltaTime * 8f);
            if (scale > 1)
                scale = 1;
            vScale.x = vScale.y = vScale.z = scale * mainScale;
            transform.localScale = vScale;
        }
    }
    private void FixedUpdate()
    {
        if (groundSensor.IsOnGround())
        {
            if (onGround == false)
            {
                // On the tick contact begins, angle is synced to the current yaw, so the next turn
                // lerps from where the body really faces.
                absorbAngle();
                onGround = true;
                land();
            }
            // Keeps 94% of horizontal speed per physics tick while grounded; vertical speed is
            // untouched.
            body.velocity = new Vector3(body.velocity.x * .94f, body.velocity.y, body.velocity.z * .94f);
        }
        else
            onGround = false;
        // Flattens the rotation to yaw only, every tick.
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);

        // checkAttack is false from Anim_StartHop until Anim_DidHop or Anim_EndAttack, so attacks
        // start only between hops. The distance ignores height.
        if (checkAttack)
        {
            Vector3 d = PlayerGlobal.instance.transform.position - transform.position; d.y = 0;
            if (d.magnitude < attackRange)
                SetState(AIState.Attack);
        }

        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov, false))
                    SetState(AIState.Chase);
                else
                    updateWander();
                break;
            case AIState.Patrol:
                // Patrol chases the player's live position.
                chase(PlayerGlobal.instance.transform.position);
                break;
        }

    }

    public override bool SetState(AIState newState)
    {
        bool success = base.SetState(newState);
        if (success)
        {
            switch (newState)
            {
                case AIState.Attack:
                    anim.SetBool("hop", false);
                    anim.SetTrigger("attack");
                    break;
                case AIState.Patrol:
                    {
                        isHopping = false;
                        break;
                    }
            }
        }
        return success;
    }
    public float maxWanderRange = 5;
    void updateWander()
    {
        // Picks a new point after every 4 s of wandering; the first pick comes after 4 s.
        if (wanderChangeTimer < 4)
        {
            wanderChangeTimer += Time.fixedDeltaTime;
            if (wanderChangeTimer >= 4)
            {
                wanderChangeTimer = 0;
                pickNewWanderPoint();
            }
        }
        chase(wanderPoint);
    }
    float wanderChangeTimer = 0;
    Vector3 wanderPoint;
    void pickNewWanderPoint()
    {
        wanderPoint.x = Random.Range(-1f, 1f);
        wanderPoint.z = Random.Range(-1f, 1f);
        wanderPoint.y = 0;
        // A random direction in the ground plane, at a random float distance from 0 to
        // maxWanderRange around spawnPoint.
        wanderPoint = spawnPoint + wanderPoint.normalized * Random.Range(0, maxWanderRange);
    }
    public float minHopWait, maxHopWait;
    float angle = 0, hopTimer, hopFixTimer, hopStartTimer;
    public float attackRange = 2;
    public float turnLerpSpeed = 10;
    bool damageThisFrame = false;
    EnemyWave enemyWave;
    bool checkAttack = false, isHopping = false;
    void chase(Vector3 p)
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this and the other
        // deltaTime counters here advance by fixedDeltaTime.
        if (hopStartTimer > 0)
        {
            hopStartTimer -= Time.deltaTime;
            return;
        }
        // The path is rebuilt on every call.
        pathfinder.CreatePathToPoint(p, 2f);
        Vector3 next = pathfinder.GetNextWayPoint();
        // Turning only happens while checkAttack is false. A zero-length offset falls back to
        // forward, so there is always a direction to face.
        if (!checkAttack)
        {
            Vector3 toNext1 = next - transform.position;
            if (toNext1.magnitude <= 0)
                toNext1 = transform.forward;
            Vector3 toNext = toNext1.normalized;
            float angleDest = Mathf.Atan2(toNext.x, toNext.z) * Mathf.Rad2Deg;
            angle = Mathf.LerpAngle(angle, angleDest, Time.deltaTime * turnLerpSpeed);
            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
        // Fallback: once hopFixTimer passes maxHopWait, a hop is triggered even while isHopping is
        // set, and the countdown is re-rolled. With waits of 0.5 to 1.5 s, for example, no hop
        // waits much past 1.5 s.
        if (hopFixTimer > maxHopWait)
        {
            hopTimer = Random.Range(minHopWait, maxHopWait);
            anim.SetTrigger("hop");
            hopFixTimer = 0;
        }
        else
            hopFixTimer += Time.deltaTime;
        // While not hopping, hopTimer counts down. At zero it triggers a hop, re-rolls, and resets
        // the fallback timer.
        if (!isHopping)
        {
            if (hopTimer <= 0)
            {
                hopFixTimer = 0;
                hopTimer = Random.Range(minHopWait, maxHopWait);
                anim.SetTrigger("hop");
                return;
            }
            hopTimer -= Time.fixedDeltaTime;
        }
    }
    /// <summary>
    /// Called after each hop. A counter of 3, for example, makes the third following hop force
    /// Attack and roll a new count.
    /// </summary>
    bool hopSpikeCheck()
    {
        hopSpikeCounter--;
        if (hopSpikeCounter <= 0)
        {
            hopSpikeCounter = Random.Range(minHopSpike, maxHopSpike);
            SetState(AIState.Attack);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Damages only during the window opened by Anim_AttackActive, and at most once per window:
    /// damageThisFrame is cleared only when that window closes.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (isAttacking == false)
            return;
        if (damageThisFrame)
            return;
        if (other.CompareTag("Player"))
        {
            DamageablePlayer dmg = other.gameObject.GetComponent<DamageablePlayer>();
            if (dmg)
            {
                damageThisFrame = true;
                dmg.ReceiveDamage(1, 1, transform.position, other.ClosestPoint(transform.position), Damageable.DamageType.Standard);
            }
        }
    }
    public void OnDeath()
    {
        Split();
    }
    private void absorbAngle()
    {
        // Syncs the angle that chase lerps from with the body's actual yaw.
        angle = transform.rotation.eulerAngles.y;
    }
    private void land()
    {
        // Only slimes launched by Spawn or PipeSpawn are inAir; landing restores root motion and
        // hands them back to Patrol.
        if (inAir)
        {
            anim.applyRootMotion = true;
            inAir = false;
            playSlimeSound("Land");
            anim.SetTrigger("slump");
            SetState(AIState.Patrol);
        }
    }
    /// <summary>
    /// Used for split children, with impactPos as the point to fly away from. The velocity is the
    /// normalized forward-plus-up vector (about 45 degrees up when forward is level) times 20 to
    /// 25, and the slime turns to face back toward impactPos.
    /// </summary>
    public void Spawn(Vector3 impactPos)
    {
        SetState(AIState.Interrupt);
        inAir = true;
        GetComponent<Animator>().applyRootMotion = false;
        Vector3 forward = (transform.position - impactPos).normalized;
        body = GetComponent<Rigidbody>();
        body.velocity = (forward + Vector3.up).normalized * Random.Range(20f, 25f);
        transform.forward = Quaternion.Euler(0, 180f, 0) * forward;
        DamageableCharacter ds = GetComponent<DamageableCharacter>();
        ds.ForceFlash(3, Damageable.DamageType.Standard);
        ds.SetInvul(.25f);
    }
    public void PipeSpawn(Vector3 velocity)
    {
        playSlimeSound("Spawn");
        SetState(AIState.Interrupt);
        inAir = true;
        GetComponent<Animator>().applyRootMotion = false;
        body = GetComponent<Rigidbody>();
        body.velocity = velocity;
        GetComponent<Damageable>().SetInvul(.25f);
        // Starts at 20% size; Update grows it back.
        scale = .2f;
        vScale.x = vScale.y = vScale.z = scale * mainScale;
        transform.localScale = vScale;
    }
    private void playSlimeSound(string value)
    {
        // The name is the size prefix plus value; for example, Medium with Land gives
        // SlimeMediumLand.
        string name = "";
        switch (size)
        {
            case SlimeSize.Large:
                name = "SlimeBig" + value;
                break;
            case SlimeSize.Medium:
                name = "SlimeMedium" + value;
                break;
            case SlimeSize.Small:
                name = "SlimeSmall" + value;
                break;
        }
        Debug.Log("Slime Sound: " + value);
        SoundEngine.Event(name, gameObject);
    }
    public override void SetWave(EnemyWave ew)
    {
        enemyWave = ew;
    }
    public void Split()
    {
        if (subSlimePrefab)
        {
            // Turns the player-to-slime direction 90 degrees in yaw, placing the children one unit
            // to either side.
            Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
            dir = Quaternion.Euler(0, 90, 0) * dir.normalized;

            // A point 2 units from the slime toward the player, so Spawn launches both children
            // away from the player.
            Vector3 force = transform.position - PlayerGlobal.instance.transform.position;
            force = transform.position - force.normalized * 2f;

            GameObject go = Instantiate(subSlimePrefab, transform.position + dir, transform.rotation);
            go.transform.SetParent(GameRoom.GetCurrentContents());
            AI_Slime slm = go.GetComponent<AI_Slime>();
            if (slm)
            {
                slm.Spawn(force);
                slm.SetWave(enemyWave);
                if (enemyWave)
                    enemyWave.AddBrain(slm);
            }
            else
                go.transform.rotation = Quaternion.identity;
            Animator splitAnim = go.GetComponent<Animator>();
            if (splitAnim)
                splitAnim.Play("split_right");
            // If the first child has no AI_Slime, the second is not spawned.
            if (slm == null)
                return;
            go = Instantiate(subSlimePrefab, transform.position - dir, transform.rotation);
            go.transform.SetParent(GameRoom.GetCurrentContents());
            slm = go.GetComponent<AI_Slime>();
            if (slm)
            {
                slm.Spawn(force);
                slm.SetWave(enemyWave);
                if (enemyWave)
                    enemyWave.AddBrain(slm);
            }
            splitAnim = go.GetComponent<Animator>();
            if (splitAnim)
                splitAnim.Play("split_left");
        }
    }
    public void Anim_EndAttack()
    {
        checkAttack = true;
        // A hopTimer of 0 makes the next chase tick outside a hop trigger a hop at once.
        hopTimer = 0;
        SetState(AIState.Patrol);
    }
    public void Anim_StartHop()
    {
        checkAttack = false;
    }
    public void Anim_DidHop()
    {
        playSlimeSound("Land");
        checkAttack = true; Anim_IsHopping(0);
        hopSpikeCheck();
    }
    float danger;
    public void Anim_Danger(float value)
    {
        danger = value;
    }
    bool isAttacking = false;
    float shrapnelGlow = 0;
    bool shrapnelShouldGlow = false;
    float shrapnelGlowMod = 1;
    public void Anim_AttackActive(int value)
    {
        // Opening the window ends the charge glow, and closing it clears the one-hit flag.
        // shrapnelGlowMod 2 doubles the target color while the glow fades.
        isAttacking = value != 0; shrapnelShouldGlow = false; shrapnelGlowMod = 2;
        if (isAttacking)
            shrapnelShouldGlow = false;
        if (isAttacking == false)
            damageThisFrame = false;
    }
    private void updateShrapnelColor()
    {
        // The glow rises over 0.5 s while charging and falls over 0.8 s otherwise. The color is
        // written only while the glow is above zero, so when it reaches zero the last color stays.
        if (shrapnelShouldGlow && shrapnelGlow < 1f)
        {
            shrapnelGlow += (Time.deltaTime) / .5f;
        }
        if (shrapnelGlow > 0f)
        {
            if (shrapnelShouldGlow == false)
            {
                shrapnelGlow -= (Time.deltaTime) / .8f;
            }
            if (shrapnelMesh)
                shrapnelMesh.material.SetColor("_EmissionColor", Color.Lerp(baseColor, dangerColor * 1.5f * shrapnelGlowMod, shrapnelGlow));
        }
    }
    public void Anim_IsHopping(int value)
    {
        isHopping = value != 0;
        if (isHopping)
        {
            playSlimeSound("Jump");
        }
    }
    public void Anim_BeginAttack()
    {
        shrapnelShouldGlow = true; shrapnelGlowMod = 1;
        playSlimeSound("Charge");
    }
    public void Anim_PlaySlimeSound(string str)
    {
        playSlimeSound(str);
    }
}
