/*
 * Runs a boss enemy as a state machine built on AI_Brain. Update waits for enterTrigger to unlock,
 * then ticks the cooldowns each frame and acts on the current AIState, while SetState applies each
 * state's entry effects. Health sets one of three phases, and the decideAttack family uses the
 * phase and the distance to the player to choose punches, jumps, chasing, the laser or missile
 * volleys. Many transitions come from the animation-event methods (Anim_*), so the animator clips
 * and this class must agree on the order of events. On death, OnDeath freezes the fight, then
 * updateDead fades the glow, spawns the corpse prefab and destroys this object.
 */
using UnityEngine;

public class Redeemer : AI_Brain
{

    /// <summary>
    /// Started and stopped together by Anim_StartThrusters and Anim_StopThrusters.
    /// </summary>
    public RedeemerThruster[] coreThrusters;
    /// <summary>
    /// A hand deals damage only while its canDamage is set: Anim_SwipeStart sets it for the active
    /// hand, and Anim_SwipeEnd and OnDeath clear it.
    /// </summary>
    public MovingHitbox leftHand;
    public MovingHitbox rightHand;
    /// <summary>
    /// Spawned at a hand position, rotated 90 degrees about X, on each slam event.
    /// </summary>
    public GameObject impactSlamPrefab;
    AILookAtIK ikLook;

    /// <summary>
    /// Anim_Jump fills jumpStart and jumpEnd, and moveWhileJumping interpolates between them.
    /// </summary>
    Vector3 jumpStart;
    Vector3 jumpEnd;
    /// <summary>
    /// Jump progress, running from 0 at Anim_Jump up to 1, when moveWhileJumping stops moving the
    /// boss.
    /// </summary>
    float jumpTween;
    /// <summary>
    /// Anim_Jump overwrites this on every jump with the distance divided by 25, at least 2 seconds:
    /// 75 units gives 3 s, and 30 units gives 1.2 s, which is raised to 2 s.
    /// </summary>
    public float jumpTime;
    public AnimationCurve jumpCurve;
    /// <summary>
    /// The value that jumpCooldown resets to after chasing or landing; phase one sets 4 and phases
    /// two and three set 2.
    /// </summary>
    float maxJumpCooldown = 4f;

    public ParticleSystem sparkParticles;
    public ParticleSystem punchDustParticles;
    RedeemerPartControl partControl;

    /// <summary>
    /// Indexed directly: 0 and 1 are front, 2 and 3 gargoyle, 4 back, so at least five entries are
    /// required.
    /// </summary>
    public ParticleSystem[] steamParticles;

    /// <summary>
    /// Set on entering PrepTransform and cleared on Teleport. While set, Anim_Jump aims at
    /// partControl.targetRoot1 and Anim_Land goes to Teleport instead of Land.
    /// </summary>
    bool prepLaser;
    /// <summary>
    /// While true, chase does not rotate the boss. Footstep events set it, foot-up events clear it,
    /// and every successful SetState sets it again.
    /// </summary>
    bool footDown = false;
    bool swiping = false;
    /// <summary>
    /// true means the right hand; it chooses the spark position, the damaging hand and the slam
    /// spawn point.
    /// </summary>
    bool currentHand = false;
    /// <summary>
    /// Every collider under this object, switched together by Anim_EnableHitbox and
    /// Anim_DisableHitbox.
    /// </summary>
    Collider[] colliders;
    Vector3 startForward;
    RedeemerLaser theLaser;

    float jumpCooldown;
    /// <summary>
    /// Set to 30 s in phase two or 28 s in phase three when the laser is chosen; it blocks the
    /// laser until Update counts it back to zero.
    /// </summary>
    float laserCooldown;
    public Transform roomCentre;
    public ParticleSystem particleDripper;

    public GameObject missilePrefab;

    PulsePusher pulser;

    public GameObject redeemerCorpsePrefab;
    public MeshRenderer[] insidePlanes;
    /// <summary>
    /// Initial glow strength for the inside planes; updateDead scales it down to zero.
    /// </summary>
    float shineGlow = 2f;
    /// <summary>
    /// A single block reused for every renderer. Each renderer reads its own block first so that
    /// other properties are kept.
    /// </summary>
    MaterialPropertyBlock _propBlock;
    public BaseKey enterTrigger;
    /// <summary>
    /// The first BaseKey on this GameObject, unlocked once on death.
    /// </summary>
    BaseKey killKey;
    bool startedFight = false;
    DamageableCharacter dmgChar;
    /// <summary>
    /// Runs from 1 down to -1 in updateDead, so the death fade lasts about two seconds before the
    /// corpse appears.
    /// </summary>
    float shineGlowTween = 1f;
    public RedeemerSoul theSoul;
    public float flashFadeTime = 0.1f;
    public CameraFocusObject camFocus;
    public GameObject core;

    /// <summary>
    /// When true, Update does nothing and SetState rejects every change, leaving the boss posed.
    /// </summary>
    public bool cutsceneOnly;

    Phase currentPhase;

    /// <summary>
    /// If this key is already unlocked, startFight skips the boss music event.
    /// </summary>
    public BaseKey lockMusicThisTime;
    bool playMusic = false;

    /// <summary>
    /// Minimum gap between volleys. shootMissiles sets it, and it counts down only while missiles
    /// are not firing.
    /// </summary>
    float canFireMissilesTimer = 0f;
    public float missileCooldown = 12f;
    public Color flashColor;
    /// <summary>
    /// Smoothed yaw in degrees during jumps, seeded from the current facing when the jump states
    /// begin.
    /// </summary>
    float trackAngle;
    float punchCooldown;
    /// <summary>
    /// Full volley size in phase three; other phases fire half, using integer division (24 gives
    /// 12, 25 gives 12).
    /// </summary>
    public int maxMissileCount = 24;
    public float timeBetweenMissiles = 0.15f;

    public RedeemerMissilePool missilePool;

    // Called before the first frame
    protected override void Start () 
    {
        base.Start();
        // Keeps the animator's current state if this object is disabled and re-enabled.
        anim.keepAnimatorControllerStateOnDisable = true;
        colliders = GetComponentsInChildren<Collider>();
        ikLook = GetComponent<AILookAtIK>();
        partControl = GetComponent<RedeemerPartControl>();
        theLaser = GetComponentInChildren<RedeemerLaser>();
        pulser = GetComponentInChildren<PulsePusher>();
        dmgChar = GetComponent<DamageableCharacter>();
        killKey = GetComponent<BaseKey>();
        _propBlock = new MaterialPropertyBlock();
        // Pushes the starting glow to each inside plane through the shared property block.
        for (int i = 0; i < insidePlanes.Length; i++)
        {
            insidePlanes[i].GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_ShineGlow", shineGlow);
            insidePlanes[i].SetPropertyBlock(_propBlock);
        }

        PlayerGlobal.GetCamera().clearStencilAfterLightingPass = true;
        // Delays the first possible jump by four seconds.
        jumpCooldown = 4f;
    }

    Phase calcPhase()
    {
        // Thresholds are strict: above 0.7 is phase one, above 0.3 is phase two, and anything else
        // is phase three. At exactly 0.7 the result is Two, and at 0.3 it is Three.
        float hpPercent = damageable.GetCurrentHealthPercent();

        Phase newPhase = Phase.One;

        // ascending difficulty here
        if (hpPercent > 0.7f)
        {
            newPhase = Phase.One;
        }
        else if (hpPercent > 0.3f)
        {
            newPhase = Phase.Two;
        }
        else
        {
            newPhase = Phase.Three;
        }

        // SetPhase runs only on a transition, not on every decision.
        if (newPhase != currentPhase)
        {
            SetPhase(newPhase);
        }
        return newPhase;
    }

    void OnDisable()
    {
        Debug.Log("DISABLE REDEEMER");
    }



    // Update is called once per frame
    void Update() 
    {
        if (cutsceneOnly)
            return;
        #region StartFight

        // Until enterTrigger unlocks, the method returns here, so no cooldown or state logic runs.
        // The unlock turns on camera focus a single time.
        if (!startedFight)
        {
            if (enterTrigger.IsUnlocked())
            {
                camFocus.enabled = true;
                startedFight = true;
            }
            return;
        }
        #endregion

        if (IsAlive())
        {
            // Camera focus rises by 0.1 per second and is capped at 0.5, which takes five seconds
            // from zero.
            if (camFocus.strength < 0.5f)
                camFocus.strength += Time.deltaTime * 0.1f;
            if (camFocus.strength > 0.5f)
                camFocus.strength = 0.5f;

            if (particleDripper)
            {
                var emission = particleDripper.emission;
                var hp = damageable.GetCurrentHealthPercent();
                // The rate is (0.8 − health) × 35, so dripping starts below 80% health. At 50%
                // health it is 10.5 per second.
                emission.rateOverTime = (1f - hp - 0.2f) * 35;
            }
            // Delay between shootMissiles and the first missile; when it crosses zero,
            // updateShootMissiles starts firing.
            if (rocketCountdown > 0f)
            {
                rocketCountdown -= Time.deltaTime;
                if (rocketCountdown <= 0f)
                {
                    shooting = true;
                }
            }
            updateShootMissiles();
        }

        // All timers count down in seconds and stop at or just below zero.
        if (stateTimer > 0f)
            stateTimer -= Time.deltaTime;

        if (punchCooldown > 0f)
            punchCooldown -= Time.deltaTime;

        if (jumpCooldown > 0f)
            jumpCooldown -= Time.deltaTime;
        if (laserCooldown > 0f)
            laserCooldown -= Time.deltaTime;

		switch (GetState())
		{
            case AIState.Shoot:
                // do nothing
            break;
            case AIState.Idle:
                SetState(AIState.Chase);
            break;
            case AIState.Chase:
                // Chasing only turns the boss. A new attack decision is made every frame in this
                // state.
                chase();
                decideAttack();
            break;
            case AIState.Jump:
                // Jumps keep facing the player's live position while flying toward the position
                // recorded at takeoff.
                moveWhileJumping(PlayerGlobal.instance.transform.position);
            break;
            case AIState.Land:
                if (stateTimer <= 0f)
                {
                    SetState(AIState.Chase);
                }
            break;
            case AIState.Attack:
                if (swiping)
                {
                    setFootDown(true);
                    if (currentHand)
                    {
                        emitSparks(rightHand.transform.position, 5, 45f);
                    } else
                    {
                        emitSparks(leftHand.transform.position, 5, -45f);
                    }
                }
            break;
            case AIState.Transform:
                // The laser jump travels the whole path (maxPercent 1) but faces the room centre.
                moveWhileJumping(roomCentre.position, 1);
            break;
            case AIState.Teleport:
            if (stateTimer <= 0f)
            {
                SetState(AIState.Shoot);
            }
            break;
            case AIState.Laser:
                partControl.TrackPlayer();
                // The beam ends with half a second left, before the wrap-up at zero.
                if (stateTimer <= 0.5f)
                {
                    theLaser.EndShoot();
                }
            if (stateTimer <= 0f)
            {
                // Wrap-up: rejoin the parts, play laser_end, move to TeleportEnd, stop the pulse
                // and restart the jump cooldown.
                theLaser.EndShoot();
                partControl.RevertToNormal();
                anim.SetTrigger("laser_end");
                SetState(AIState.TeleportEnd);
                pulser.SetPulse(false);
                jumpCooldown = maxJumpCooldown;
            }
            break;
            case AIState.Dead:
                // just let the animation play out
                updateDead();
            break;
        }

    }

    void startFight()
    {
        // playMusic ensures the music logic runs only on the first entry into Chase.
        if (playMusic == false)
        {
            playMusic = true;
            if (lockMusicThisTime != null && lockMusicThisTime.IsUnlocked())
                return;

            // The no-intro boss music plays only if the save records that the cutscene was
            // watched.
            if (GameSave.GetSaveData().IsKeyUnlocked("redeemer_cutscene_watched"))
                SoundEngine.Event("RedeemerBossStart_NoIntro", gameObject);
        }
    }

    public override bool SetState(AIState newState)
    {
        if (cutsceneOnly)
            return false;
        // While missiles are firing, a requested jump becomes a chase.
        if (newState == AIState.PrepJump)
        {
            if (shooting)
            {
                newState = AIState.Chase;
            }
        }
        // Entry effects run only when the base class accepts the change.
        bool retVal = base.SetState(newState);

        if (retVal)
        {
            // Every accepted change leaves at least one second before a jump.
            if (jumpCooldown < 1f)
                jumpCooldown = 1f;
            setFootDown(true);
			switch (newState)
			{
                case AIState.Chase:
                startFight();
                anim.SetBool("walk", true);
                // Entering Chase restarts the full jump cooldown.
                jumpCooldown = maxJumpCooldown;
                break;
                case AIState.PrepJump:
                anim.SetTrigger("jump");
                produceSteam_Front();
                break;
                case AIState.Attack:
                doPunch();
                break;
                case AIState.Land:
                // The landing pause lasts one second, after which Update returns to Chase.
                stateTimer = 1f;
                break;
                case AIState.PrepTransform:
                anim.SetTrigger("jump");
                // The laser sequence starts with a jump; prepLaser redirects Anim_Jump and
                // Anim_Land.
                prepLaser = true;
                break;
                case AIState.Teleport:
                prepLaser = false;
                // One second after the teleport starts, Update moves to Shoot.
                stateTimer = 1f;
                break;
                case AIState.DecideAttack:
                decideAttack();
                break;
                case AIState.Shoot:
                anim.SetBool("walk", false);
                // Shoot only triggers the laser animation. Anim_Anchor, called from that
                // animation, enters Laser.
                anim.SetTrigger("laser");
                break;
                case AIState.Laser:
                theLaser.StartShoot();
                // In phase three, a missile volley starts together with the beam.
                if (currentPhase == Phase.Three)
                    shootMissiles();
                // Eight seconds in total. The beam stops at 0.5 s remaining, and the state ends at
                // zero.
                stateTimer = 8f; // laser length
                break;
                case AIState.Transform:
                // trackAngle starts from the current yaw so that turning during the jump begins
                // from the present facing.
                startForward = transform.forward;
                trackAngle = transform.rotation.eulerAngles.y;
                break;
                case AIState.Jump:
                startForward = transform.forward;
                trackAngle = transform.rotation.eulerAngles.y;
                break;
            }
        }
        return retVal;
    }

    void updateDead()
    {
        if (shineGlowTween > -1f)
        {
            // The value drops by 1 per second. Glow is shineGlow × tween, clamped at zero: with
            // shineGlow 2 and tween 0.5 the glow is 1 and the crack amount 0.8. During the second
            // half the glow stays at zero.
            shineGlowTween -= Time.deltaTime / 1f;
            Debug.Log("shineGlow: " + shineGlow);
            float value = shineGlow * shineGlowTween;
            if (value < 0f)
                value = 0f;

            dmgChar.SetCrackAmount(value-0.2f);
            dmgChar.ResetBaseMaterial();
            for (int i = 0; i < insidePlanes.Length; i++)
            {
                insidePlanes[i].GetPropertyBlock(_propBlock);
                _propBlock.SetFloat("_ShineGlow", value);
                insidePlanes[i].SetPropertyBlock(_propBlock);
            }            
        }
        else
        {
            // The corpse keeps this pose and is parented under the current room's contents if
            // there is a room; this object is then destroyed.
            var newCorpse = Instantiate(redeemerCorpsePrefab, transform.position, transform.rotation);
            if (GameRoom.currentRoom)
                newCorpse.transform.SetParent(GameRoom.currentRoom.contents.transform);
            Destroy(gameObject);
        }
    }

    void decideAttack()
    {
        // Only the length is used, so the direction of the subtraction does not matter. calcPhase
        // also refreshes currentPhase here.
        Vector3 localPos = transform.position - PlayerGlobal.instance.transform.position;
        float distance = localPos.magnitude;
        var phase = calcPhase();
        switch (phase)
        {
            case Phase.One:
                decideAttackPhaseOne(distance);
            break;
            case Phase.Two:
                decideAttackPhaseTwo(distance);
            break;
            case Phase.Three:
                decideAttackPhaseThree(distance);
            break;
        }
    }

    void SetPhase(Phase newPhase)
    {
        currentPhase = newPhase;
        if (newPhase == Phase.Three)
        {
            produceSteam();
        }
    }

    void decideAttackPhaseOne(float distance)
    {
        // Phase one has no laser or missiles. Below 12 units it punches if the cooldown allows,
        // beyond 18 it jumps if allowed, and otherwise it chases, so between 12 and 18 it always
        // chases.
        maxJumpCooldown = 4f;
        if (distance < 12f && punchCooldown <= 0f)
        {
            SetState(AIState.Attack);
        }
        else if (distance > 18f && jumpCooldown <= 0f)
        {
            SetState(AIState.PrepJump);
        }
        else
        {
            SetState(AIState.Chase);
        }
    }

    void decideAttackPhaseTwo(float distance)
    {
        maxJumpCooldown = 2f;
        // The laser takes priority once its cooldown has passed and no volley is firing. Otherwise
        // a volley starts when allowed, and the same distance rules as phase one apply.
        if (laserCooldown <= 0f && !shooting)
        {
            // Do Laser
            laserCooldown = 30f;
            SetState(AIState.PrepTransform);
        }
        else
        {
            // Fire missiles
            if (canFireMissilesTimer <= 0)
                shootMissiles();

            if (distance < 12f && punchCooldown <= 0f)
            {
                SetState(AIState.Attack);
            }
            else if (distance > 18f && jumpCooldown <= 0f)
            {
                SetState(AIState.PrepJump);
            }
            else
            {
                SetState(AIState.Chase);
            }
        }

    }
    void decideAttackPhaseThree(float distance)
    {
        // Same as phase two except for a 28 s laser cooldown. Phase three also fires full volleys,
        // plus a volley with each laser.
        maxJumpCooldown = 2f;
        if (laserCooldown <= 0f && !shooting)
        {
            // Do Laser
            laserCooldown = 28f;
            SetState(AIState.PrepTransform);
        }
        else
        { 
            // Fire missiles
            if (canFireMissilesTimer <= 0)
                shootMissiles();
            if (distance < 12f && punchCooldown <= 0f)
            {
                SetState(AIState.Attack);
            }
            else if (distance > 18f && jumpCooldown <= 0f)
            {
                SetState(AIState.PrepJump);
            }
            else
            {
                SetState(AIState.Chase);
            }
        }
    }

    public void OnDeath()
    {
		// The Dead check makes this run once even if it is called again.
		if (GetState() != AIState.Dead)
		{
            SetState(AIState.Dead);
            partControl.Rejoin();
            missilePool.KillMissiles();
            if (killKey)
                killKey.Unlock();
            stateTimer = 3f;
            // Every bool and trigger parameter is set to false before Idle and the dead flag are
            // forced, so no queued action plays over the death.
            foreach (var param in anim.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Bool || param.type == AnimatorControllerParameterType.Trigger)
                {
                    anim.SetBool(param.name, false);
                }
            }
            anim.enabled = true;
            anim.Play("Idle");
            anim.SetBool("dead", true);
            particleDripper.Stop();
            theLaser.StopAll();
            Destroy(theLaser.gameObject);
            Destroy(core);
            rightHand.canDamage = leftHand.canDamage = false;
            // Flashes the screen with flashColor, fading over flashFadeTime.
            ScreenFade.instance.SetColor(flashColor, false);
            ScreenFade.instance.FadeIn(flashFadeTime, true);
            pulser.SetPulse(false);
            camFocus.Kill(10f);
            // Grants 100 soul only when an inventory exists.
            if (Inventory.instance)
                Inventory.GainSoul(100);
        }
    }

    public void StopLaser()
    {
        // Shortens the laser to its final half second so that Update's beam-off and wrap-up steps
        // run; a timer already below 0.5 is left alone.
        if (GetState() == AIState.Laser && stateTimer > 0.5f)
        {
            stateTimer = 0.5f;
        }
    }

    void moveWhileJumping(Vector3 lookTargetPos, float maxPercent = 0.85f)
    {
        if (jumpTween < 1f)
        {
            produceSteam_Front();
            // Progress advances by deltaTime / jumpTime. The position follows jumpCurve scaled by
            // maxPercent, so the default 0.85 with a curve ending at 1 lands 15% short. For a
            // 20-unit jump, that is 17 units.
            jumpTween += Time.deltaTime / jumpTime;
            transform.position = Vector3.Lerp(jumpStart, jumpEnd, jumpCurve.Evaluate(jumpTween) * maxPercent);
            Vector3 localPos = lookTargetPos - transform.position;
            localPos.Normalize();
            // Atan2(x, z) gives the yaw, with 0 facing +Z.
            float newAngle = Mathf.Atan2(localPos.x, localPos.z) * Mathf.Rad2Deg;
            trackAngle = Mathf.LerpAngle(trackAngle, newAngle, Time.deltaTime * 2f);
            // The blend weight grows with jumpTween, so the rotation settles on trackAngle as the
            // jump ends.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, trackAngle, 0f), jumpTween);
            // The drop trigger fires once, on the frame the progress reaches 1; after that this
            // method does nothing.
            if (jumpTween >= 1f)
            {
                anim.SetTrigger("drop");
            }
        }
    }

    void setHand(bool right)
    {
        currentHand = right;
        anim.SetBool("side", currentHand);
    }

    bool playerOnRight()
    {
        Vector3 localPlayerPos = PlayerGlobal.instance.transform.position - transform.position;
        localPlayerPos.y = 0f;
        return Vector3.Dot(localPlayerPos.normalized, transform.right) > 0f;
    }

    void doPunch()
    {
        // Three seconds before another punch can be chosen.
        punchCooldown = 3f;
        Debug.Log("Do Punch");
        Vector3 localPlayerPos = PlayerGlobal.instance.transform.position - transform.position;
        localPlayerPos.y = 0f;
        float dot = Vector3.Dot(localPlayerPos.normalized, transform.right);
        // Uses the right hand when the player is on the boss's right side, measured flat.
        setHand(dot > 0f);
        // Every third punch is a left-hand spin: count runs 0→1 swipe, 1→2 swipe, then at 2 it
        // spins and resets to 0.
        if (count == 2)
        {
            count = 0;
            setHand(false);
            anim.SetTrigger("spin");
        }
        else
        {
            count++;
            anim.SetBool("in_front", true);
            anim.SetTrigger("punch_swipe");
        }
    }
    int count = 0;

    void chase()
    {
        if (PlayerGlobal.instance == null)
            return;

        Vector3 localPos = PlayerGlobal.instance.transform.position - transform.position;
        localPos.y = 0f;

        // Turns slowly toward the player (deltaTime × 0.5 blend) and only while a foot is lifted;
        // this method never moves the position.
        if (!footDown)
        {
            localPos.Normalize();
            float newAngle = Mathf.Atan2(localPos.x, localPos.z) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, newAngle, 0f), Time.deltaTime * 0.5f);
        }
    }
    
    int frameCount = 0;
    void emitSparks(Vector3 p, int count, float angleOffset = 0f)
    {
        if (sparkParticles)
        {
            // The emitter sits at the boss's height, yawed outward from the boss centre plus
            // angleOffset and tilted −30 degrees.
            p.y = transform.position.y;
            sparkParticles.transform.position = p;
            float newAngle = Mathf.Atan2(p.x - transform.position.x, p.z - transform.position.z) * Mathf.Rad2Deg;
            sparkParticles.transform.localRotation = Quaternion.Euler(-30f, newAngle + angleOffset, 0);
            // The first call after Anim_SwipeEnd resets frameCount only places the emitter.
            // Emission starts on the next call, so particles come from the placed position.
            if (frameCount < 1)
            {
                frameCount++;
            }
            else
            {
                var em = sparkParticles.emission;
                em.enabled = true;

                em = punchDustParticles.emission;
                em.enabled = true;
            }
        }
    }

    void produceSteam()
    {
    }

    void produceSteam_Back()
    {
        steamParticles[4].Play();
    }

    void produceSteam_Front(int side = 0)
    {
        // A negative side plays emitter 0, a positive side plays emitter 1, and 0 plays both. An
        // emitter that is already playing is not restarted.
        if (side <= 0 && !steamParticles[0].isPlaying) steamParticles[0].Play();
        if (side >= 0 && !steamParticles[1].isPlaying) steamParticles[1].Play();
    }

    void produceSteam_Gargoyle(int side = 0)
    {
		// Same side rule as the front steam, but it restarts even if already playing.
		if (side <= 0) steamParticles[2].Play();
		if (side >= 0) steamParticles[3].Play();
    }

    public void SteamAll()
    {
        produceSteam_Gargoyle(0);
        produceSteam_Gargoyle(1);
        produceSteam_Front(0);
        produceSteam_Front(1);
        produceSteam_Back();
    }

    void shootMissiles()
    {
        // Starts the rocket pose. Missiles begin after the 2 s countdown, the count is reset and
        // the cooldown is armed at once.
        anim.SetBool("rocket", true);
        rocketCountdown = 2f;
        missileCount = 0;
        canFireMissilesTimer = missileCooldown;
    }

    float rocketCountdown = 0f;
    bool shooting = false;
    int missileCount = 0;
    float missileTimer = 0f;

    public Transform leftMissileLauncher;
    public Transform rightMissileLauncher;
    bool side = false;

    void updateShootMissiles()
    {
        if (shooting)
        {
            // The count rises before the check, so a limit of 12 fires exactly 12 missiles, the
            // last one on the frame shooting turns off.
            if (missileTimer <= 0f)
            {
                missileCount++;
                int maxCount = maxMissileCount;
                if (currentPhase != Phase.Three)
                {
                    maxCount = maxMissileCount / 2;
                }
                if (missileCount >= maxCount)
                {
                    shooting = false;
                    anim.SetBool("rocket", false);
                }
                // Adding to the timer keeps any overshoot, so the average spacing stays at
                // timeBetweenMissiles.
                missileTimer += timeBetweenMissiles;
                SoundEngine.Event("RedeemerMissileFire", gameObject);
                GameNode newNode;
                ScreenShake.ShakeXY(0f, 16f, 8);


                // Targets are searched within 24 units of the player at the boss's height,
                // alternating GrabNode and GrabClosestNode. If no node is found, the point itself
                // is used.
                Vector3 tempPos = PlayerGlobal.instance.transform.position;
                tempPos.y = transform.position.y;
                if (side)
                {
                    newNode = GameNode.GrabNode(tempPos, 24f, false);
                }
                else
                {
                    newNode = GameNode.GrabClosestNode(tempPos, 24f);
                }

                // side flips before the launch, so closest-node shots leave from the left launcher
                // and GrabNode shots from the right.
                side = !side;
                Vector3 newTargetPos;
                if (newNode != null)
                {
                    newTargetPos = newNode.GetPosition();
                } else
                {
                    newTargetPos = tempPos;
                }

                missilePool.SpawnMissile(side ? leftMissileLauncher.transform.position : rightMissileLauncher.transform.position, newTargetPos);
            }
            else
            {
                missileTimer -= Time.deltaTime;
            }

        }
        else
        {
            // Counts only while not firing, including the 2 s countdown before a volley, so the
            // gap is measured from shootMissiles and not from the last missile.
            if (canFireMissilesTimer > 0f)
                canFireMissilesTimer -= Time.deltaTime;
        }
    }

    public void Anim_Footstep()
    {
        SoundEngine.Event("RedeemerStep", gameObject);
        ScreenShake.ShakeXY(4f, 8f, 6);
        // Footfalls and foot-ups bracket the moments when chase is allowed to turn the boss.
        setFootDown(true);
    }

    public void Anim_FootUp()
    {
        SoundEngine.Event("RedeemerPreStep", gameObject);
        setFootDown(false);
    }

    void setFootDown(bool fd)
    {
        footDown = fd;
        Debug.Log("Foot Down: "+footDown);
    }

    public void Anim_PunchImpact(int value)
    {
        // An event value of 1 plays the drill sound; any other value plays the scrape. The slam
        // always spawns at the current hand.
        if (value == 1)
        {
            SoundEngine.Event("RedeemerDrill", gameObject);
        }
        else
        {
            SoundEngine.Event("Redeemer180Scrape", gameObject);
        }
        SoundEngine.Event("RedeemerSlam", gameObject);
        ScreenShake.ShakeXY(10f, 30f, 16);
        if (currentHand)
        {
            Instantiate(impactSlamPrefab, rightHand.transform.position, Quaternion.Euler(90, 0, 0));
        }
        else
        {
            Instantiate(impactSlamPrefab, leftHand.transform.position, Quaternion.Euler(90, 0, 0));
        }
    }

    public void Anim_Anchor()
    {
        ScreenShake.ShakeXY(15f, 40f, 20);
        Instantiate(impactSlamPrefab, leftHand.transform.position, Quaternion.Euler(90, 0, 0));
        Instantiate(impactSlamPrefab, rightHand.transform.position, Quaternion.Euler(90, 0, 0));
        // Splits the parts for the laser and enters Laser, which starts the beam and an 8 s timer.
        partControl.SeparateAndAim();
        anim.SetBool("walk", false);
        pulser.SetPulse(true);
        SetState(AIState.Laser);
    }

    public void Anim_UnAnchor()
    {
        decideAttack();
    }

    public void Anim_DoublePunchImpact()
    {
        SoundEngine.Event("RedeemerSlam", gameObject);
        ScreenShake.ShakeXY(15f, 40f, 20);
        Instantiate(impactSlamPrefab, leftHand.transform.position, Quaternion.Euler(90, 0, 0));
        Instantiate(impactSlamPrefab, rightHand.transform.position, Quaternion.Euler(90, 0, 0));
        // A double punch returns straight to Chase rather than deciding a new attack.
        SetState(AIState.Chase);
    }

    public void Anim_Land()
    {
        pulser.SetPulse(false);
        SoundEngine.Event("RedeemerLand", gameObject);
        ScreenShake.ShakeXY(15f, 40f, 20);
        Instantiate(impactSlamPrefab, leftHand.transform.position, Quaternion.Euler(90, 0, 0));
        Instantiate(impactSlamPrefab, rightHand.transform.position, Quaternion.Euler(90, 0, 0));
        // prepLaser chooses Teleport, which leads to Shoot and the laser; otherwise the boss
        // pauses for one second in Land.
        jumpCooldown = maxJumpCooldown;
        if (prepLaser)
            SetState(AIState.Teleport);
        else
            SetState(AIState.Land);
    }

    public void Anim_SwipeStart(int value)
    {
        sparkParticles.Play();
        // Only the hand chosen in doPunch becomes damaging.
        swiping = true;
        if (currentHand)
        {
            rightHand.canDamage = true;
        } else
        {
            leftHand.canDamage = true;
        }
    }

    public void Anim_SwipeEnd()
    {
        sparkParticles.Stop();
        var em = sparkParticles.emission;
        em.enabled = false;

        em = punchDustParticles.emission;
        em.enabled = false;
        // Resetting frameCount makes the next swipe skip emission for one frame. Both hands stop
        // damaging before the next decision.
        frameCount = 0;
        swiping = false;
        leftHand.canDamage = false;
        rightHand.canDamage = false;
        SetState(AIState.DecideAttack);
        // Steam comes from the side of the hand that swung: 1 for right, −1 for left.
        produceSteam_Gargoyle(currentHand ? 1 : -1);
    }

    public void Anim_StartThrusters()
    {
        SoundEngine.Event("RedeemerTakeOff", gameObject);
        for (int i = 0; i < coreThrusters.Length; i++)
        {
            coreThrusters[i].StartThruster();
        }
    }

    public void Anim_StopThrusters()
    {
        SoundEngine.Event("RedeemerDrop", gameObject);
        for (int i = 0; i < coreThrusters.Length; i++)
        {
            coreThrusters[i].StopThruster();
        }
    }

    public void Anim_Thud()
    {
        ScreenShake.ShakeXY(5f, 12, 12);
    }

    public void Anim_Jump(int value)
    {
        // The takeoff point is recorded here. A normal jump targets the player's flat position,
        // and the laser jump targets partControl.targetRoot1.
        jumpStart = transform.position;
        jumpTween = 0f;
        pulser.SetPulse(true);
        if (!prepLaser)
        {
            jumpEnd = PlayerGlobal.instance.transform.position;
            jumpEnd.y = transform.position.y;
            SetState(AIState.Jump);
        }
        else
        {
            jumpEnd = partControl.targetRoot1.position;
            SetState(AIState.Transform);
        }
        // Flight time scales at 25 units per second, with a 2 s minimum.
        jumpTime = (jumpEnd - jumpStart).magnitude / 25f;
        if (jumpTime < 2f)
            jumpTime = 2f;
    }

    public void Anim_EnableHitbox()
    {
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = true;
    }

    public void Anim_DisableHitbox()
    {
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = false;
    }

    public void GetHit()
    {
        if (particleDripper)
        {
            // Each hit emits a burst of 6 drip particles.
            particleDripper.Emit(6);
        }
    }

}
