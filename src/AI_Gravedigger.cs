/*
 * Runs a boss that waits until the player comes within fightTriggerRadius, then drives a state
 * machine in FixedUpdate in which each state counts down stateTimer, steers movement, turning and
 * look-at IK, and picks the next state. SetState starts the animation triggers and timers for each
 * state on entry. The public methods are called from animation events (SlamAttack, EndSlash,
 * AnimEnd, ShovelJump_* and the Anim_* hooks), and they move the fight on when an animation
 * reaches a key frame. The shared fields diff, attackNum, slashCount and canRotate link these two
 * paths. Below 60% health the boss can leap to roomCentre and summon a burst of zombies, which
 * also dims the scene lighting, and below 30% it spawns a zombie every 4 seconds; spawned objects
 * are kept in a junk list that OnDeath destroys.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_Gravedigger : AI_Brain
{
	public Transform slamPoint;
	public Transform slamPoint2;
	public Transform slashPoint;
	public GameObject slamImpactPrefab;
	public GameObject shockwavePrefab;
	/// <summary>
	/// Look-at IK whose weight is ikValue, applied every fixed step once the fight starts.
	/// </summary>
	private AILookAtIK ikControl;
	/// <summary>
	/// Per-second rate at which ikValue climbs toward 0.5 in Idle and Chase, or falls in dropIk.
	/// </summary>
	private float ikSpeed = 1.0F;
	private float ikValue;
	/// <summary>
	/// Eased into the 0.15–0.2 band while chasing and raised toward 1 while dashing.
	/// </summary>
	private float runSpeed;
	public SlashRing swordSlash;
	public SlashRing overheadSlash;
	public SlashRing jumpSlash;
	public GameObject graveBlockerPrefab;
	public float fightTriggerRadius = 25.0F;
	public bool friendly;
	public BaseKey fightActiveKey;
	public BaseKey musicStartedKey;
	private PulsePusher pulser;
	public Transform roomCentre;
	private CharacterMoveRootAnim rootMover;
	/// <summary>
	/// Zombies and broken graves created during the fight, destroyed together by clearJunk on
	/// death.
	/// </summary>
	private List<GameObject> junkList;
	public GameObject arenaBounds;
	/// <summary>
	/// Set once, when the player first enters fightTriggerRadius, and never cleared here; it gates
	/// the cleanup in OnDisable and OnDestroy.
	/// </summary>
	private bool fightStart;
	/// <summary>
	/// Offset from the player to the boss, refreshed at the top of each FixedUpdate;
	/// animation-event methods read the value from the last fixed step.
	/// </summary>
	private Vector3 diff;
	/// <summary>
	/// Cycles the close-range attacks: 0 gives Slam, 1 gives Attack and 2 gives PrepJump. At 3 the
	/// counter is reset to 0 and then incremented to 1, so that call picks no attack.
	/// </summary>
	private int attackNum;
	/// <summary>
	/// 1 lets the slam, jump and slash states turn toward the player; Anim_SetCanRotate(0) sets it
	/// to 0 for the locked part of a swing.
	/// </summary>
	private int canRotate = 1;

    /// <summary>
    /// initZombie must run here, because it fetches the PulsePusher that startZombiePhase and
    /// lightingUpdate use.
    /// </summary>
    protected override void Start()
    {
		base.Start();
		ikControl = GetComponent<AILookAtIK>();
		control.SetDefaultRotationOffset(180);
		junkList = new List<GameObject>();
		initZombie();
		rootMover = GetComponent<CharacterMoveRootAnim>();
	}

	/// <summary>
	/// Plays the music cue only while the key is still locked, then unlocks it so the cue cannot
	/// repeat.
	/// </summary>
	void checkMusicStarted(){
		if(musicStartedKey && musicStartedKey.IsLocked()){
			SoundEngine.Event("Gravedigger_MusicStartNoIntro", transform.gameObject);
			musicStartedKey.Unlock();
		}
	}

	/// <summary>
	/// Undoes the corpse-dissolve flag that the fight turned on, but only if the fight actually
	/// started.
	/// </summary>
	void OnDestroy(){
		if(fightStart){
			RagdollControl.dissolveCorpses = false;
		}
	}

	/// <summary>
	/// Along with the dissolve flag, disabling the boss mid-fight also hides the arena walls that
	/// the fight start enabled.
	/// </summary>
	protected override void OnDisable(){
		base.OnDisable();
		if(fightStart){
			RagdollControl.dissolveCorpses = false;
			if(arenaBounds){
				arenaBounds.SetActive(false);
			}
		}	
	}

	void LateUpdate(){
		lightingUpdate();
	}

    void FixedUpdate()
    {
		if(friendly){
			return;
		}
    	// diff is computed before the trigger check so the dormant boss can measure the player's
    	// distance.
    	diff = transform.position - PlayerGlobal.instance.transform.position;
    	// Until triggered, only the distance check runs. On trigger the key, arena, dissolve flag,
    	// light snapshot and music are set up once, and the return delays the state machine by one
    	// step.
    	if(!fightStart){
    		//wait until triggered
    		if( (diff).magnitude < fightTriggerRadius){
    			if(fightActiveKey){
    				fightActiveKey.Unlock();
    			}
    			fightStart = true;
    			if(arenaBounds){
    				arenaBounds.SetActive(true);
    			}
    			RagdollControl.dissolveCorpses = true;
				initLights();
				checkMusicStarted();
    		}
    		return;
    	}
		// stateTimer only counts down while positive; states treat any value at or below 0 as
		// expired.
		if(stateTimer >0F){
			stateTimer -= Time.fixedDeltaTime;
		}
		ikControl.LookAt(PlayerGlobal.instance.transform.position, ikValue);
		if(slashActive){
			updateSlash();
		}
		// Runs every step but does nothing unless DoSlashDamage has opened a hit window.
		checkSlashDamage();
		if(isSpawningZombies){
			zombieSpawnPhase();
		}
		if(zombieCooldown > 0F){
			zombieCooldown -= Time.fixedDeltaTime;
		}
		casuallySpawnZombies();
        switch (GetState()){
            case AIState.Idle:
            	// Idle keeps raising the IK weight and tries to attack every step; decideAttack
            	// switches to Chase when the player is farther than 10 units.
            	if(ikValue < 0.5F){
					ikValue += Time.fixedDeltaTime * ikSpeed;
				}
            	decideAttack();
                break;
			case AIState.Chase:
				//change run speed
				if(runSpeed < 0.15F){
					runSpeed += Time.fixedDeltaTime * 0.5F;
				}else if(runSpeed > 0.2F){
					runSpeed -= Time.fixedDeltaTime * 0.5F;
				}
				if(ikValue < 0.5F){
					ikValue += Time.fixedDeltaTime * ikSpeed;
				}
				control.maxSpeed = 0.2F;
				pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2);
			    // Inside 8 units this always passes decideAttack's 10-unit test, so the chase
			    // turns into an attack.
			    if( (diff).magnitude < 8F){
			    	decideAttack();
			    }
			    if(stateTimer <= 0F){
			    	if( (diff).magnitude >16F && dashCounter < 2){
			    		SetState(AIState.Dash);
			    	}else{
						dashCounter = 0;
			    		//decide between shovel jump or sword slam
			    		if(jumpShovelCounter >0){
			    			jumpShovelCounter = 0;
							SetState(AIState.SwordSlam);
			    		}else{
			    			jumpShovelCounter ++;
			    			//shovel jump / teleport
			    			SetState(AIState.Teleport);
			    		}
			    	}
			    }
				break;
			case AIState.ChaseToAttack:
				if(runSpeed < 1F){
					runSpeed += Time.fixedDeltaTime * 0.5F;
				}
				control.maxSpeed = 1F;
				dropIk();
				pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2.0F);
				if(pathfinder.DistanceToDestination() < 20.0F){
					SetState(AIState.Dash);
				}
				break;
			// No transition out of Dash is made in this switch; the animation-event methods below
			// set the next state.
			case AIState.Dash:
				if(runSpeed < 1F){
					runSpeed += Time.fixedDeltaTime * 0.5F;
				}
				control.maxSpeed = 1F;
				dropIk();
				pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2.0F);
				break;
			case AIState.DecideAttack:
				dropIk();
				if(stateTimer <= 0F){
					decideAttack();
				}
				break;
			// Stands still until the 3-second timer set on entry runs out, then waits in
			// DecideAttack.
			case AIState.Attack:
				dropIk();
				pathfinder.StopMovement();
				if(stateTimer <= 0F){
					SetState(AIState.DecideAttack);
				}
				break;
			case AIState.JumpSlam:
				dropIk();
				if(canRotate > 0){
					control.UpdateRotation(0.1F, diff.normalized, 180.0F);
				}
				break;
			case AIState.Slam:
				dropIk();
				if(canRotate > 0){
					control.UpdateRotation(0.1F, diff.normalized, 180.0F);
				}
				break;
			case AIState.SwordSlam:
				dropIk();
				if(canRotate > 0){
					// SwordSlam turns at half the rate of the other slam states.
					control.UpdateRotation(0.05F, diff.normalized, 180.0F);
				}
				break;
			// While the shovel is airborne, the boss moves a fixed fraction of its remaining
			// offset toward trackPoint each step. For example, from 10 units away at rate 0.02 it
			// moves 0.2 units. The summon leap uses 0.08 to reach roomCentre faster, and movement
			// stops within 0.2 units.
			case AIState.Teleport:
				if(shovelInAir){
					float rate = 0.02F;
					if(willSpawnMinion){
						rate = 0.08F;
					}
					// The target keeps updating until ShovelJump_StopAim clears shovelTrack; after
					// that the drift continues toward the last point.
					if(shovelTrack){
						if(willSpawnMinion){
							trackPoint = roomCentre.position;
							control.UpdateRotation(0.1F, Vector3.forward, 180.0F);
						}else{
							trackPoint = PlayerGlobal.instance.transform.position;
							control.UpdateRotation(0.1F, diff.normalized, 180.0F);
						}
					}
					Vector3 driftDir = transform.position - trackPoint;
					if(driftDir.magnitude > 0.2F){
						transform.position -= driftDir * rate;
					}
					
				}
				break;
			case AIState.Transform:
				dropIk();
				if(stateTimer <= 0F){
					SetState(AIState.DecideAttack);
				}else if(stateTimer <= 2.7F && (diff).magnitude < 6F && slashCount < 2){
					SetState(AIState.Attack);
				}
				break;
			case AIState.Defend:
				// The block started by TryBlock lasts the 1 second set on entry.
				if(stateTimer <= 0F){
					decideAttack();
				}
				break;
			case AIState.SpawnMinion:
				if(stateTimer <= 0F){
					SetState(AIState.DecideAttack);
				}
				break;
        }
    }

    /// <summary>
    /// Lowers the IK weight by one step's worth while it is above 0.
    /// </summary>
    void dropIk(){
    	if(ikValue > 0F){
			ikValue -= Time.fixedDeltaTime * ikSpeed;
		}
    }

	/// <summary>
	/// The base class decides whether the change is allowed; only allowed changes start the
	/// per-state animations and timers.
	/// </summary>
	public override bool SetState(AIState newState)
    {
    	float dot = 0F;
        bool valid = base.SetState(newState);
        // This runs before the valid check, so the IK weight is zeroed whenever oldState is Idle
        // or Chase, whatever base returned.
        if(oldState == AIState.Idle || oldState == AIState.Chase){
			ikControl.SetWeight(0);
		}
        if(valid){
        	Debug.Log("Setstate Gravedigger: "+newState);
            switch (GetState())
            {
                case AIState.Dash:
                	// Counts dashes since Chase last reset the counter; Chase allows a dash only
                	// while the count is below 2.
                	dashCounter ++;
                	pathfinder.StopMovement();
                	anim.SetTrigger("runattack");
					break;
				case AIState.DecideAttack:
					pathfinder.StopMovement();
					// Resets the slash count, so Attack counts slashes within a single chain.
					slashCount = 0;
					break;
				case AIState.PrepJump:
					anim.SetTrigger("jump");
					break;
				case AIState.Slam:
					anim.SetFloat("speed", 0);
					pathfinder.StopMovement();
					anim.SetTrigger("slam");
					stateTimer = 2.0F;
					break;
				case AIState.SwordSlam:
					anim.SetFloat("speed", 0);
					pathfinder.StopMovement();
					anim.SetTrigger("slam");
					anim.SetBool("slamrepeat", true);
					stateTimer = 4.0F;
					break;
				case AIState.Attack:
					slashActive = true;
					slashCount ++;
					Debug.Log("slashCount:  "+slashCount);
					//check if we should do reverse slash
					dot = Vector3.Dot(diff.normalized, transform.right);
					Debug.Log("Dot: "+dot);
					if(slashCount <= 2 && dot > -0.2F){
						anim.SetTrigger("slash");
					}else{
						anim.SetTrigger("slash2");
					}
					stateTimer = 3.0F;
					break;
				case AIState.Chase:
					stateTimer = 1;
					break;
				case AIState.Teleport:
					anim.SetFloat("speed", 0);
					pathfinder.StopMovement();
					// This is the initial target only; FixedUpdate overwrites it while shovelTrack
					// is set.
					trackPoint = PlayerGlobal.instance.transform.position;
					anim.SetTrigger("shoveljump");
					break;
                case AIState.Defend:
					anim.SetFloat("speed", 0);
					pathfinder.StopMovement();
					anim.SetTrigger("block");
					stateTimer = 1.0F;
                    break;
                case AIState.SpawnMinion:
					startZombiePhase();
                    break;
            }
        }
		return valid;   
	}


    /// <summary>
    /// Within 10 units, a boss below 60% health with the zombie cooldown expired sets
    /// willSpawnMinion and leaps; AnimEnd later turns that into SpawnMinion. Otherwise it follows
    /// the attackNum cycle. attackNum advances in both cases, so a summon also moves the cycle on.
    /// Beyond 10 units the boss chases.
    /// </summary>
    void decideAttack()
    {
    	float percHealth = damageable.GetCurrentHealthPercent();
    	if( (diff).magnitude < 10F){
    		if(percHealth < 0.6F && zombieCooldown <= 0F){
	    		Debug.Log("willSpawnMinion");
	    		willSpawnMinion = true;
	    		SetState(AIState.Teleport);
	    	}else if(attackNum <= 0){
				SetState(AIState.Slam);
			}else{
				if(attackNum == 1){
					SetState(AIState.Attack);
				}else if(attackNum == 2){
					SetState(AIState.PrepJump);
				}else{
					attackNum = 0;
				}
			}
			attackNum ++;
    	}else{
    		SetState(AIState.Chase);
    	}
    }

    /// <summary>
    /// A value of 16 keeps the current state while still producing the impact; any other value
    /// sends the boss to DecideAttack with a 2-second pause, set after SetState.
    /// </summary>
    public void SlamAttack(int value){
    	anim.SetFloat("speed", 0);
    	SlamImpact();
    	if(GetState() == AIState.Dash){
    		// A very long turning time stops root-motion turning for the rest of the dash; AnimEnd
    		// restores 0.5.
    		rootMover.turningTime = 1000.0F;
    	}
		if(value != 16){
			SetState(AIState.DecideAttack);
			stateTimer = 2F;
    	}
    	pathfinder.StopMovement();
    }

    public void StartJump(){
		pathfinder.StopMovement();
		SetState(AIState.JumpSlam);
    }
    /// <summary>
    /// stateTimer is set after SetState, so the 1-second pause after landing holds.
    /// </summary>
    public void LandJump(){
    	//land
    	pathfinder.StopMovement();
		SetState(AIState.DecideAttack);
    	SlamImpact();
    	stateTimer = 1F;
    }

    /// <summary>
    /// Spawns the impact effect and a single forward shockwave at slamPoint, shakes the screen and
    /// shows the overhead slash ring.
    /// </summary>
    public void SlamImpact(){
    	Instantiate(slamImpactPrefab, slamPoint.position, Quaternion.Euler(-90,0,0));
    	ShockwaveBullet sw = Instantiate(shockwavePrefab, slamPoint.position + Vector3.up * 0.5F, Quaternion.Euler(-90,0,0)).GetComponent<ShockwaveBullet>();
    	Debug.Log("Shoot shockwave");
    	sw.Shoot(transform.forward, 1.0F);
    	ScreenShake.ShakeXY(4F, 20F, 8);
    	ShowOverheadSlash();
    }

    /// <summary>
    /// Stops slash tracking and locks rotation; a value of 16 skips the swing sound.
    /// </summary>
    public void SlashActive(int value){
    	slashActive = false;
    	if(value != 16){
    		SoundEngine.Event("GravediggerSwing", transform.gameObject);
    	}
    	Anim_SetCanRotate(0);
    }


	/// <summary>
	/// dir 1 selects one swing direction; the ring also opens a damage window through
	/// DoSlashDamage.
	/// </summary>
	public void ShowSlash(int dir){
		if(swordSlash){
			swordSlash.SetDirection(dir == 1);
			swordSlash.Trigger(1F, "SwordSwing");
			DoSlashDamage();
		}
	}

	/// <summary>
	/// Visual only: unlike ShowSlash and ShowJumpSlash, it opens no damage window.
	/// </summary>
	public void ShowOverheadSlash(){
		if(overheadSlash){
			overheadSlash.SetDirection(true);
			overheadSlash.Trigger(1F, "SwordSwing");
		}
	}

	public void ShowJumpSlash(){
		if(jumpSlash){
			jumpSlash.SetDirection(false);
			jumpSlash.Trigger(1F, "SwordSwing");
			DoSlashDamage();
		}
	}

	/// <summary>
	/// While true, FixedUpdate keeps turning the boss toward the player through updateSlash.
	/// </summary>
	bool slashActive = false;

	/// <summary>
	/// Counts repeated slashes; it is reset only when it reaches 3 and forces a pause.
	/// </summary>
	private int chainSlashes = 0;

	void updateSlash(){
		if(canRotate > 0){
			control.UpdateRotation(0.1F, diff.normalized, 180.0F);
		}
	}


	/// <summary>
	/// At 3 chained repeats, the boss pauses for 1 second in DecideAttack. Otherwise it slashes
	/// again if the player is within 10 units, or else backs off to DecideAttack.
	/// </summary>
	void checkRepeatSlash(){
		if(chainSlashes >= 3){
			chainSlashes = 0;
			SetState(AIState.DecideAttack);
			stateTimer = 1.0F;
			return;
		}
    	if( (diff).magnitude < 10F){
			chainSlashes ++;
			repeatSlash();
    	}else{
    		decideAttackSlowly();
    	}
	}

	void decideAttackSlowly()
    {
		SetState(AIState.DecideAttack);
		stateTimer = 1.0F;
    }

    int slashCount = 0;
    /// <summary>
    /// Entering Attack through SetState counts the slash there; if the boss is already attacking,
    /// the count is bumped here instead.
    /// </summary>
    void repeatSlash()
    {
		if(GetState() != AIState.Attack){
			SetState(AIState.Attack);
		}else{
			slashCount ++;
		}
		slashActive = true;
		anim.SetTrigger("slash");
    }


    /// <summary>
    /// The repeat check is skipped during the jump states, so a jump slash does not chain into
    /// ground slashes.
    /// </summary>
    public void EndSlash(){
    	pathfinder.StopMovement();
    	slashActive = false;
    	//end of attack check if we should slash some more
    	if(GetState() != AIState.JumpSlam && GetState() != AIState.PrepJump){
    		checkRepeatSlash();
    	}
    	Anim_SetCanRotate(1);
    }

    /// <summary>
    /// Clears the slam repeat flag and restores normal turning. A pending summon becomes
    /// SpawnMinion; otherwise the next decision comes after 0.1 seconds.
    /// </summary>
    public void AnimEnd(){
    	//end of animation
    	pathfinder.StopMovement();
    	anim.SetBool("slamrepeat", false);
    	rootMover.turningTime = 0.5F;
    	if(willSpawnMinion){
    		willSpawnMinion = false;
			SetState(AIState.SpawnMinion);
		}else{
			SetState(AIState.DecideAttack);
    		stateTimer = 0.1F;
    	}
    }

    private int dashCounter = 0;
    private int jumpShovelCounter = 0;

	private float hitCheckTimer;
    /// <summary>
    /// Opens a 0.05-second hit window. With 0.02-second steps the timer goes 0.05, 0.03, 0.01,
    /// -0.01, giving three sphere casts.
    /// </summary>
    public void DoSlashDamage(){
    	hitCheckTimer = 0.05F;
    }
    void checkSlashDamage(){
    	float range = 4.5F;
    	// diff is negative along forward when the player is in front, so casting only happens
    	// unless the player is well behind. The window also stops counting down while the player
    	// is behind.
    	if(Vector3.Dot(diff.normalized, transform.forward) < 0.2F){
			if(hitCheckTimer > 0F){
				hitCheckTimer -= Time.fixedDeltaTime;
				// Sphere of radius 4.5 swept 0.1 units; each Player-tagged collider hit that has a
				// Damageable takes 1 damage with 0.5 poise damage.
				RaycastHit[] hits = Physics.SphereCastAll(slashPoint.position, range, transform.forward, 0.1F);
				for(int i=0; i<hits.Length; i++){
					RaycastHit h = hits[i];
					if(h.collider.gameObject != gameObject && h.collider.gameObject.CompareTag("Player")){
						Damageable dmg = h.collider.gameObject.GetComponent<Damageable>();
						if(dmg){
							dmg.ReceiveDamage(1F, 0.5F, transform.position, h.point, Damageable.DamageType.Standard, 2.0F);
						}
					}
				}
			}
		}
    }

    void OnDrawGizmos(){
		if(hitCheckTimer > 0F){
			Gizmos.DrawWireSphere(slashPoint.position, 4.5F);
		}
		Gizmos.DrawWireSphere(transform.position, fightTriggerRadius);
	}
	
	/// <summary>
	/// Snaps toward the player, re-enables the animator, clears the attack flags and unlocks the
	/// boss's own BaseKey. It then destroys all junk and restores the lighting.
	/// </summary>
	public void OnDeath(){
		Debug.Log("DIE CALLED");
		control.UpdateRotation(1F, diff.normalized, 180.0F);
		anim.enabled = true;
		anim.SetTrigger("die");
		anim.SetBool("slash", false);
		anim.SetBool("slash2", false);
		anim.SetBool("slam", false);
		anim.SetBool("runattack", false);
		anim.SetBool("jump", false);
		pathfinder.StopMovement();
		anim.SetFloat("speed", 0);
		SoundEngine.Event("GravediggerDeath", transform.gameObject);
		BaseKey key = GetComponent<BaseKey>();
		if(key){
			key.Unlock();
		}
		clearJunk();
		cancelAllSummonEffects();
	}

	bool shovelInAir = false;
	int layer;
	/// <summary>
	/// Saves the current layer so ShovelJump_Slam can restore it after the boss spends the jump on
	/// the EnemyBlocker layer.
	/// </summary>
	public void ShovelJump_InAir(){
		shovelInAir = true;
		shovelTrack = true;
		layer = gameObject.layer;
		gameObject.layer = LayerMask.NameToLayer("EnemyBlocker");
	}
	public void ShovelJump_Slam(){
		gameObject.layer = layer;
		shovelInAir = false;
		shovelTrack = false;
		Instantiate(slamImpactPrefab, slamPoint2.position, Quaternion.Euler(-90,0,0));
		// Eight shockwaves at 45-degree steps (45 through 360 degrees from forward), each starting
		// 2 units out from slamPoint2.
		for(float i=0;i<360;i+= 45F){
			Vector3 dir = Quaternion.Euler(0,i + 45F,0) * transform.forward; 
    		ShockwaveBullet sw = Instantiate(shockwavePrefab, slamPoint2.position + Vector3.up * 0.5F + dir * 2F, Quaternion.Euler(-90,0,0)).GetComponent<ShockwaveBullet>();
    		sw.Shoot(dir, 1.0F);
		}
		ScreenShake.ShakeXY(20F, 120F, 12);
		GameTools.WaitFrames(3);
	}

	Vector3 trackPoint;
	/// <summary>
	/// Freezes the leap target; the drift continues toward the last tracked point.
	/// </summary>
	public void ShovelJump_StopAim(){
		shovelTrack = false;
	}

	public GameObject zombiePrefab;
	public GameObject zombieNodes;
	GameNode[] zombiePoints;
	float zTimer = 0;
	int zCount = 0;
	bool isSpawningZombies = false;
	/// <summary>
	/// With 7 zombies spaced 0.65 seconds apart, the burst ends at about 4.55 seconds, inside
	/// SpawnMinion's 5-second timer.
	/// </summary>
	private float timeBetweenZombies = 0.65F;
	private int maxZombies = 7;


	bool shovelTrack = false;

	/// <summary>
	/// Called when a bullet homes on the boss. It blocks only from Idle or Chase. The grave is
	/// spawned 2 units toward the bullet, turned 90 degrees from the bullet's yaw, even if SetState
	/// rejected Defend.
	/// </summary>
	public void TryBlock(Bullet bullet){
		Debug.Log("Try BLock");
		if(GetState() == AIState.Idle || GetState() == AIState.Chase){
			SetState(AIState.Defend);
			Vector3 dir = bullet.transform.position - transform.position;
			dir.Normalize();
			float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
			GameObject obj = Instantiate(graveBlockerPrefab, transform.position + dir * 2F, Quaternion.Euler(0,angle + 90F,0));
			if(obj){
				obj.GetComponent<GraveBlocker>().SetMaster(this);
			}
		}
	}

	void initZombie(){
		//check that there is a node object
		if(zombieNodes != null){
			zombiePoints = zombieNodes.GetComponentsInChildren<GameNode>();
		}
		pulser = GetComponentInChildren<PulsePusher>();
	}

	/// <summary>
	/// Animation-event hooks that only play sounds.
	/// </summary>
	public void Anim_StartSlamSound(){
		SoundEngine.Event("GravediggerSlam", transform.gameObject);
	}
	public void Anim_StepRun(){
		SoundEngine.Event("GravediggerRunStep", transform.gameObject);
	}
	public void Anim_StepWalk(){
		SoundEngine.Event("GravediggerWalkStep", transform.gameObject);
	}
	public void Anim_PrepSlam(){
		SoundEngine.Event("GravediggerPrepSlam", transform.gameObject);
	}
	/// <summary>
	/// A value of 0 plays the spread-shot jump sound; any other value plays the normal jump prep.
	/// </summary>
	public void Anim_PrepJump(int value){
		if(value == 0){
			SoundEngine.Event("GravediggerSpreadShotJump", transform.gameObject);
		}else{
			SoundEngine.Event("GravediggerPrepJump", transform.gameObject);
		}
	}
	public void Anim_StartSwingJump(){
		SoundEngine.Event("GravediggerSwingJump", transform.gameObject);
	}


	/// <summary>
	/// Ignored during Dash; otherwise it clears the timer and picks the next attack at once.
	/// </summary>
	public void Anim_CheckFollowUpAttack(){
		if(GetState() == AIState.Dash){
			//dont do anything
		}else{
			stateTimer = 0F;
			decideChainAttack();
		}
	}

	/// <summary>
	/// Locking also sets a very long root-motion turning time; unlocking restores 0.5.
	/// </summary>
	public void Anim_SetCanRotate(int value){
		Debug.Log("SET CAN ROTATE: "+((value == 0) ? "FALSE":"TRUE"));
		if(value == 0){
			canRotate = 0;
			rootMover.turningTime = 1000.0f;
		}else{
			canRotate = 1;
			rootMover.turningTime = 0.5f;
		}
	}

	public void Anim_EndSlashCheckRepeat(){
		var newState = GetState();
	}

	/// <summary>
	/// Same cycle as decideAttack, but without the summon branch.
	/// </summary>
	void decideChainAttack()
    {
    	if( (diff).magnitude < 10F){
    		if(attackNum <= 0){
				SetState(AIState.Slam);
			}else{
				if(attackNum == 1){
					SetState(AIState.Attack);
				}else if(attackNum == 2){
					SetState(AIState.PrepJump);
				}else{
					attackNum = 0;
				}
			}
			attackNum ++;
    	}else{
    		SetState(AIState.Chase);
    	}
    }


	/// <summary>
	/// Set to 20 seconds by each summon; decideAttack can start another summon only once it reaches
	/// 0.
	/// </summary>
	float zombieCooldown = 0F;
	private bool willSpawnMinion = false;




	/// <summary>
	/// The zombie appears at the node GameNode.GrabFurthestNode returns and faces the boss
	/// horizontally. The screen shakes even when no node is found.
	/// </summary>
	void spawnZombie(){
		if(zombiePrefab){
			int spawnPoint = zombiePoints != null ? Random.Range(0, zombiePoints.Length) : 0;
			GameNode pointNode = GameNode.GrabFurthestNode(transform.position, 20);
			if(pointNode){
				pointNode.PlayParticles();
				Vector3 point = pointNode.GetPosition();
				Vector3 dir = transform.position - point;
				dir.y = 0;
				Debug.Log("SPAWNING ZOMBIE: "+point);
				GameObject obj = Instantiate(zombiePrefab, point, Quaternion.LookRotation(dir.normalized));
				AddJunk(obj);
				AI_Grunt grunt = obj.GetComponent<AI_Grunt>();
				if(grunt){
					grunt.ZombieSpawn();
				}
			}
			ScreenShake.Shake(3F, 60);
		}
	}

	/// <summary>
	/// Destroyed entries compare equal to null in Unity. Once the list passes 100 entries, those
	/// are pruned so it does not grow with dead objects.
	/// </summary>
	public void AddJunk(GameObject obj){
		junkList.Add(obj);
		if(junkList.Count > 100){
			pruneJunk();
		}
	}

	void pruneJunk(){
		// Iterates backwards so that RemoveAt does not skip the next entry.
		for(int i=junkList.Count - 1; i>=0; i--){
			if(junkList[i] == null){
				junkList.RemoveAt(i);
			}
		}
	}
	void clearJunk(){
		Debug.Log("Clear Junk gravedigger");
		for(int i=0; i<junkList.Count; i++){
			if(junkList[i] != null){
				Destroy(junkList[i]);
			}
		}
		junkList.Clear();
	}

	/// <summary>
	/// Resets the burst counters, holds SpawnMinion for 5 seconds and clears the attack flags
	/// before the summon animation. It starts the 20-second cooldown and turns on the pulse that
	/// darkens the lighting.
	/// </summary>
	void startZombiePhase(){
		isSpawningZombies = true;
		zCount = 0;
		zTimer = 0;
		stateTimer = 5F;
		anim.SetBool("slash", false);
		anim.SetBool("slash2", false);
		anim.SetBool("slam", false);
		anim.SetBool("runattack", false);
		anim.SetBool("jump", false);
		pathfinder.StopMovement();
		anim.SetFloat("speed", 0);
		anim.SetTrigger("summon");
		SoundEngine.Event("GravediggerSummoning", transform.gameObject);
		zombieCooldown = 20F;
		ScreenShake.Shake(3F, 60);
		pulser.SetPulse(true);
	}

	/// <summary>
	/// Spawns one zombie every 0.65 seconds; after the 7th it ends the burst and stops the pulse.
	/// </summary>
	void zombieSpawnPhase(){
		zTimer += Time.fixedDeltaTime;
		if(zTimer >= timeBetweenZombies){
			spawnZombie();
			zCount ++;
			zTimer = 0;
			if(zCount >= maxZombies){
				isSpawningZombies = false;
				pulser.SetPulse(false);
			}
		}
	}
	
	private float timeBetweenZombiesCasual = 4F;
	private float zTimerCasual = 0;
	/// <summary>
	/// Below 30% health this runs in every state, including during a burst, adding one zombie every
	/// 4 seconds.
	/// </summary>
	void casuallySpawnZombies(){
		if(damageable.GetCurrentHealthPercent() < 0.3F){
			zTimerCasual += Time.fixedDeltaTime;
			if(zTimerCasual >= timeBetweenZombiesCasual){
				spawnZombie();
				zTimerCasual = 0;
			}
		}
	}

	public void Anim_EndSummon(){
		SetState(AIState.DecideAttack);
		stateTimer = 0;
	}

	public Color endLight;

	public Light fightLight;
	private Color startAmbience;
	private Color startLight;
	private bool didInitLights = false;
	/// <summary>
	/// Rises from 0 to 1 over one second while the pulser is active and falls back when it stops.
	/// </summary>
	private float lightTween = 0;

	private float flickerTimer;
	public float flickerMaxTime;
	private float flickerIntensity;
	/// <summary>
	/// Snapshots the light colour and ambient colour at fight start so cancelAllSummonEffects can
	/// restore them.
	/// </summary>
	void initLights(){
		if(fightLight != null){
			didInitLights = true;
			startLight = fightLight.color;
			startAmbience = RenderSettings.ambientLight;
		}
	}

	void lightingUpdate(){
		if(didInitLights && pulser && fightLight != null){
			if(pulser.IsPulsing()){
				if(lightTween < 1F){
					lightTween += Time.deltaTime;
				}
				if(lightTween > 1F){
					lightTween = 1F;
				}
			}else{
				if(lightTween > 0F){
					lightTween -= Time.deltaTime;
				}
				if(lightTween < 0F){
					lightTween = 0F;
				}
			}
			RenderSettings.ambientLight = Color.Lerp(startAmbience, Color.black, lightTween);
			fightLight.color = Color.Lerp(startLight, endLight, lightTween);
			flicker();
			// At lightTween 0.5 with a flicker value of 2.0, the intensity is 1.5; at 0 it stays
			// at 1.
			fightLight.intensity =  Mathf.Lerp(1F, flickerIntensity, lightTween);
		}
	}

	/// <summary>
	/// Nulling the pulser and clearing didInitLights stops lightingUpdate for good after the
	/// originals are restored.
	/// </summary>
	void cancelAllSummonEffects(){
		if(pulser){
			pulser.SetPulse(false);
		}
		lightTween = 0F;
		didInitLights = false;
		pulser = null;
		RenderSettings.ambientLight = startAmbience;
		if(fightLight){
			fightLight.color = startLight;
			fightLight.intensity = 1F;
		}
	}

	/// <summary>
	/// Holds a random intensity between 0.8 and 2.5 for a random time of up to flickerMaxTime
	/// seconds.
	/// </summary>
	void flicker(){
		flickerTimer -= Time.deltaTime;
		if(flickerTimer <= 0F){
			flickerTimer = Random.Range(0F, flickerMaxTime);
			flickerIntensity = Random.Range(0.8F, 2.5F);
		}
	}
}
