/*
 * Controls a shielded melee enemy that chases the player, attacks in two-hit combos and throws
 * bombs after spending too long out of reach. FixedUpdate ticks its timers, updates the bomb
 * landing point and the player offset, runs any active weapon sweep, then dispatches on the state.
 * SetState does the setup for each state: animator flags, timers and spawning the bomb. Animation
 * events (Anim_*, Step, Attack) feed back into the state machine and sound, and decideAttack is
 * the common re-entry point after attacks, interruptions and throws. Breaking the shield forces a
 * short Interrupt that blocks all other transitions until its timer ends.
 */
using UnityEngine;

public class AI_Brute : AI_Brain
{
    public float minAttackRange = 4;
    public float maxAttackRange = 8;
    /// <summary>
    /// updateBombTracker clamps the bomb target's distance from the Brute into this band, 12 to 28
    /// units.
    /// </summary>
    private float bombMinRange = 12;
    private float bombMaxRange = 28;
    /// <summary>
    /// Scaled by transform.localScale.x in checkHitPlayer, so a Brute at scale 2 sweeps a 5-unit
    /// radius.
    /// </summary>
    private float hitRadius = 2.5f;

    private AILookAtIK lookIk;
    private CharacterMoveRootAnim movement;
    private float attackCooldown;
    /// <summary>
    /// Counts attacks since the last Chase; the second one plays attack2, resets the count and
    /// starts a cooldown.
    /// </summary>
    private int attackCounter;
    private RootMotion.FinalIK.BipedIK bipedIk;
    private bool useBodyIk;
    public SlashRing swingSlash;
    public SlashRing slamSlash;
    public Transform weaponBone;
    public Transform shieldBone;
    public GameObject brokenShieldPrefab;
    public GameObject slamImpactPrefab;
    /// <summary>
    /// Re-rolled between minAttackRange and maxAttackRange after every decideAttack.
    /// </summary>
    private float attackRange;
    private Vector3 weaponPos;
    private Vector3 slamPos;
    private Vector3 weaponTraj;
    private Vector3 bombThrowPos;
    /// <summary>
    /// Vector from the bomb target to the Brute; it is used for range clamping and for turning
    /// during a throw.
    /// </summary>
    private Vector3 bombCheck;
    private Vector3 pDiff;
    public Transform weaponHitbox;
    /// <summary>
    /// While positive, checkHitPlayer sweeps the weapon hitbox on each physics step.
    /// </summary>
    private float hitCheckTimer;

    private bool hasShield = true;

    private float sfxStep;
    private float sfxAttack;

    public GameObject throwBombPrefab;
    public Transform bombBone;
    private HurlPot bomb;
    private float throwCooldown;
    private float didThrowTimer;
    private bool didThrow;
    /// <summary>
    /// Builds up only while chasing out of range with the throw off cooldown; at maxRageTime the
    /// Brute switches to Throw.
    /// </summary>
    private float rageTimer;
    public float maxRageTime;

    protected override void Start()
    {
        base.Start();
        movement = GetComponent<CharacterMoveRootAnim>();
        movement.turningTime = .6f;
        bipedIk = GetComponent<RootMotion.FinalIK.BipedIK>();
    }

    private void updateAttackRange()
    {
        attackRange = Random.Range(minAttackRange, maxAttackRange);
    }

    private void ikBody(bool on)
    {
        // Moves the look-at body weight toward 0.4 or 0 by 5 × step of the gap; with a 0.02 s step
        // that is 10% per call.
        if (on) bipedIk.solvers.lookAt.bodyWeight = Mathf.Lerp(bipedIk.solvers.lookAt.bodyWeight, .4f, Time.fixedDeltaTime * 5);
        else bipedIk.solvers.lookAt.bodyWeight = Mathf.Lerp(bipedIk.solvers.lookAt.bodyWeight, 0, Time.fixedDeltaTime * 5);
    }

    private void LateUpdate()
    {
        // Sampled in LateUpdate, after animation, so the bone reflects the current pose; all three
        // vectors are flattened to the Brute's height.
        weaponPos = weaponBone.position;
        weaponPos.y = transform.position.y;
        weaponTraj = weaponPos - transform.position;

        slamPos = weaponBone.position;
        slamPos.y = transform.position.y;

        // weaponTraj becomes the flat direction from the root to the weapon, which orients the
        // slash rings in Anim_AttackImpact.
        weaponTraj.Normalize();
    }

    private void FixedUpdate()
    {
        if (attackCooldown > 0) attackCooldown -= Time.fixedDeltaTime;

        if (sfxStep > 0) sfxStep -= Time.fixedDeltaTime;
        if (sfxAttack > 0) sfxAttack -= Time.fixedDeltaTime;

        // Updated before the state switch so that Throw aims at this step's target.
        updateBombTracker();

        pDiff = PlayerGlobal.instance.transform.position - transform.position;

        if (stateTimer > 0) stateTimer -= Time.fixedDeltaTime;

        // Called in every state; it does work only while an animation event has armed
        // hitCheckTimer.
        checkHitPlayer();

        if (throwCooldown > 0) throwCooldown -= Time.fixedDeltaTime;

        switch(GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov)) SetState(AIState.Chase);
                break;
            case AIState.Wait:
                updateSideStep();
                // Wait strafes beside the player until the cooldown ends or a hit clears it.
                if (attackCooldown <= 0) decideAttack();
                break;
            case AIState.Chase:
                if(pDiff.magnitude > attackRange)
                {
                    if (rageTimer < maxRageTime)
                    {
                        // Rage does not build while the throw is on cooldown, so a recent throw
                        // delays the next one.
                        if (throwCooldown <= 0) rageTimer += Time.fixedDeltaTime;

                        if (PlayerGlobal.instance != null && PlayerGlobal.instance.IsAlive())
                        {
                            pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2f);
                        }
                    }
                    else
                    {
                        SetState(AIState.Throw);
                    }
                }
                else
                {
                    pathfinder.StopMovement();
                    // Inside attackRange the Brute stops moving and re-decides immediately.
                    decideAttack();
                }
                break;
            case AIState.Attack:
                // For the 0.15 s set on entering Attack the facing is held; after that the Brute
                // turns from the player offset at a rate of 5 × step.
                if (stateTimer <= 0) movement.UpdateRotation(Time.fixedDeltaTime * 5f, -pDiff.normalized, 180);
                break;
            case AIState.Interrupt:
                // Any bomb being held is released on every Interrupt step; once the 0.25 s stun
                // ends the Brute re-decides.
                if (bomb) bomb.Drop();
                if (stateTimer <= 0) decideAttack(); 
                break;
            case AIState.Throw:
                updateThrow();
                break;
        }

        ikBody(useBodyIk);
    }

    private void decideAttack()
    {
        // Restores full speed, because updateSideStep lowers it to 0.2.
        movement.SetMaxSpeed(1f);
        Debug.Log("Decide Attack RANGE: " + attackRange);
        // Integer Random.Range excludes the maximum, so _choice is 0 to 99.
        int _choice = Random.Range(0, 100);

        // Attacks when the player is within 1.25 × attackRange (range 6 gives 7.5 units). Straight
        // after the first hit of a combo, a roll above 60 (39 of the 100 values) commits to the
        // second hit even from farther away.
        if (pDiff.magnitude < attackRange * 1.25f || (attackCounter == 1 && _choice > 60))
        {
            if (attackCooldown > 0) SetState(AIState.Wait);
            else SetState(AIState.Attack);
        }
        else SetState(AIState.Chase);

        // The range is rolled after the decision, so the next chase and decision use the new
        // value.
        updateAttackRange();
    }

    private void updateBombTracker()
    {
        // With no player, the last known target is kept.
        if (PlayerGlobal.instance) bombThrowPos = PlayerGlobal.instance.transform.position;

        bombCheck = transform.position - bombThrowPos;
        // Example: a player 5 units away moves the target out to 12 along the same line; a player
        // 40 units away pulls it in to 28.
        if (bombCheck.magnitude < bombMinRange)
        {
            bombThrowPos = transform.position - bombCheck.normalized * bombMinRange;
        }
        else if (bombCheck.magnitude > bombMaxRange)
        {
            bombThrowPos = transform.position - bombCheck.normalized * bombMaxRange;
        }
    }

    public override bool SetState(AIState newState)
    {
        // While an Interrupt timer is running every request is refused, including those from
        // animation events.
        if (GetState() == AIState.Interrupt && stateTimer > 0) return false;

        bool _result = base.SetState(newState);
        if (_result)
        {
            Debug.Log("SetState( " + newState + " ) from: " + oldState);
            // Body IK is on after every accepted transition; only Attack turns it off.
            useBodyIk = true;
            switch (newState)
            {
                case AIState.Chase:
                    attackCounter = 0;
                    rageTimer = 0;
                    break;
                case AIState.Idle:
                    pathfinder.StopMovement();
                    break;
                case AIState.Attack:
                    stateTimer = .15f;
                    useBodyIk = false;
                    attackCounter++;
                    // Every second attack is the heavier attack2 and rolls a 3 to 6 s cooldown;
                    // the first attack leaves the cooldown unchanged.
                    if(attackCounter >= 2)
                    {
                        attackCounter = 0;
                        attackCooldown = Random.Range(3f, 6f);
                        anim.SetBool("attack2", true);

                        SoundEngine.Event("BrutePrepSecondAttack", gameObject);
                    }
                    else
                    {
                        anim.SetBool("attack", true);
                    }
                    break;
                case AIState.EndAttack:
                    anim.SetBool("attack", false);
                    anim.SetBool("attack2", false);
                    break;
                case AIState.Wait:
                    pathfinder.StopMovement();
                    break;
                case AIState.Interrupt:
                    // The combo and cooldown are cleared so that the decideAttack after the stun
                    // can attack straight away.
                    attackCounter = 0;
                    attackCooldown = 0;
                    stateTimer = .25f;
                    anim.SetTrigger("break");
                    break;
                case AIState.Throw:
                    // The bomb is spawned at once and pinned to bombBone by updateThrow until
                    // Anim_ThrowBomb releases it.
                    throwCooldown = Random.Range(2.5f, 3.5f);
                    stateTimer = 1.5f;
                    anim.SetTrigger("throw");
                    spawnBomb();
                    break;
            }
        }

        return _result;
    }

    private void updateSideStep()
    {
        Vector3 _dir = pDiff.normalized;
        // Rotating the player offset by -90° about Y gives a sideways strafe, done at 0.2 of max
        // speed.
        _dir = Quaternion.Euler(0, -90, 0) * _dir;

        movement.SetMaxSpeed(.2f);

        movement.TakeMovementInput(_dir, 1f);

        if(damageable.JustGotHit())
        {
            // Getting hit cancels the cooldown, so the Brute strikes back at the next
            // decideAttack.
            attackCooldown = 0;
        }
    }

    private void checkHitPlayer()
    {
        if(hitCheckTimer > 0)
        {
            hitCheckTimer -= Time.fixedDeltaTime;

            // The sweep length equals this step's travel (speed × step), so the hitbox covers the
            // ground it moved through. Every Player collider found takes 1 damage on each step the
            // timer stays positive.
            RaycastHit[] _spheres = Physics.SphereCastAll(weaponHitbox.position, hitRadius*transform.localScale.x, transform.forward, body.velocity.magnitude*Time.fixedDeltaTime);

            for (int h = 0; h < _spheres.Length; h++)
            {
                if (_spheres[h].collider.CompareTag("Player"))
                {
                    Damageable _hurtbox = _spheres[h].collider.gameObject.GetComponent<Damageable>();

                    if (_hurtbox)
                    {
                        _hurtbox.ReceiveDamage(1, .5f, transform.position, weaponHitbox.position, Damageable.DamageType.Standard, 2f);
                    }
                }
            }
        }
    }

    public void OnDeath()
    {
        Debug.Log("Died");
        // Releases a held bomb so it does not stay pinned to the dead Brute.
        if (bomb) bomb.Drop();
    }

    public void ShieldBroken()
    {
        // hasShield makes the break handling run only once, even if ShieldBroken is sent again.
        if(hasShield)
        {
            Debug.Log("Interupt");
            anim.SetFloat("shield", 0);
            anim.SetBool("attack", false);
            anim.SetBool("attack2", false);
            anim.SetFloat("speed", 0);
            SetState(AIState.Interrupt);

            if(brokenShieldPrefab)
            {
                GameObject _bs = Instantiate(brokenShieldPrefab, shieldBone.position, shieldBone.rotation);

                if(_bs)
                {
                    // The broken shield is parented to the current room's contents rather than
                    // left at the scene root.
                    _bs.transform.SetParent(GameRoom.GetCurrentContents());
                }
            }
            hasShield = false;
        }
    }

    public void Anim_EndAttack()
    {
        decideAttack();
    }

    public void Anim_AttackImpact(int value)
    {
        // EndAttack clears both attack flags before the slash is chosen.
        SetState(AIState.EndAttack);

        // Value 1 is the slam: it uses the slam ring and impact effect, zeroes stateTimer and
        // plays the slam sound through Attack(3); any other value plays only the swing ring.
        if (value == 1)
        {
            float _ang2 = Mathf.Atan2(weaponTraj.x, weaponTraj.z);

            slamSlash.transform.localRotation = Quaternion.Euler(-90, _ang2, 0);
            slamSlash.Trigger(1, "SwordSwing");

            if(slamImpactPrefab)
            {
                Instantiate(slamImpactPrefab, slamPos, Quaternion.identity);
            }
            stateTimer = 0;
            Attack(3);
        }
        else
        {
            float _ang1 = Mathf.Atan2(weaponTraj.x, weaponTraj.z);

            swingSlash.transform.localRotation = Quaternion.Euler(-90, _ang1, 0);
            swingSlash.Trigger(1, "SwordSwing");
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(slamPos, .1f);

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(weaponBone.position, .1f);
    }

    //Hit Check

    public void Anim_StartHitCheck()
    {
        // With a 0.02 s step, 0.01 s gives exactly one sweep in checkHitPlayer before the timer
        // goes negative.
        hitCheckTimer = .01f;
    }

    //SFX section

    public void Step(int down)
    {
        // A 0.05 s throttle, so step events that fire close together play only one sound.
        if (sfxStep <= 0)
        {
            sfxStep = .05f;

            if (down == 1)
            {
                SoundEngine.Event("BruteStep", gameObject);
            }
            else
            {
                SoundEngine.Event("BrutePreStep", gameObject);
            }
        }
    }

    public void Attack(int value)
    {
        if (sfxAttack <= 0)
        {
            sfxAttack = .05f;

            // Values other than 0, 2 and 3 play nothing.
            if (value == 0)
            {
                SoundEngine.Event("BrutePrepAttack", gameObject);
            }
            else if (value == 2)
            {
                SoundEngine.Event("BruteSwing", gameObject);
            }
            else if (value == 3)
            {
                SoundEngine.Event("BruteSlam", gameObject);
            }
        }
    }

    private void spawnBomb()
    {
        // Resets the throw flags so updateThrow holds and aims the new bomb until it is released.
        didThrow = false;
        didThrowTimer = 0;
        GameObject _m = Instantiate(throwBombPrefab, bombBone.position, Quaternion.identity);
        bomb = _m.GetComponent<HurlPot>();

        SoundEngine.Event("Brute_Throw", gameObject);
    }

    public void Anim_ThrowBomb()
    {
        if (bomb)
        {
            bomb.ThrowAt(bombThrowPos);
        }

        // decideAttack runs 1 s after the release, whether or not a bomb existed.
        didThrowTimer = 1;
        didThrow = true;
    }

    private void updateThrow()
    {
        if(!didThrow && bomb)
        {
            // Until the release the bomb follows the bone, and the Brute turns fully toward the
            // bombCheck direction on each step.
            bomb.transform.position = bombBone.position;

            movement.UpdateRotation(1f, bombCheck.normalized, 180);
            movement.AbsorbCurrentAngle();
        }

        if(didThrowTimer > 0)
        {
            didThrowTimer -= Time.fixedDeltaTime;
            if (didThrowTimer <= 0)
            {
                decideAttack();
            }
        }
    }

    public void GetHit()
    {
        // Damage wakes the Brute only from Idle; in other states it leaves the state unchanged.
        if (GetState() == AIState.Idle)
        {
            SetState(AIState.Chase);
        }
    }
}
