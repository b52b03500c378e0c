/*
 * Drives a boss fight as a state machine built on AI_Brain. FixedUpdate counts down shared timers
 * and runs the per-state logic, Update eases the look-IK weight and moves the body for jumps, hops
 * and the laser float, and LateUpdate caches hand and laser positions for the next frame. SetState
 * configures each state on entry, and animation events (the Anim_ methods) finish attacks and
 * usually return to DecideAttack through decideNextAttack. The phase flags select which attack
 * pattern decideAttack follows. The roll and the spaghetti transition hand control to other
 * objects by deactivating this one.
 */
using UnityEngine;
using System.Collections.Generic;
using Blextensions;
using RootMotion.FinalIK;

public class LodBoss2 : AI_Brain
{
	
	public Transform leftHand;
	public Transform rightHand;
	Vector3 leftHandPos;
	Vector3 rightHandPos;
	public GameObject slamImpactPrefab;
	
	/// <summary>
	/// Reused buffer for RaycastNonAlloc in updateDrop; only the hit count is read.
	/// </summary>
	RaycastHit[] hitData = new RaycastHit[50]; 
	
	//Melee states.
	Vector3 pDiff;
	Vector3 pDiffN;
	/// <summary>
	/// Melee attempts left before a special move; the melee tries decrement it and decideAttack
	/// refills it per phase.
	/// </summary>
	int meleeCounter = 1;
	public LodCamera trackingCam;
	
	/// <summary>
	/// Update moves lookIk.masterWeight toward ikTarget, lerping up at ikLerpSpeed and falling
	/// linearly at 2 per second.
	/// </summary>
	float ikLerpSpeed;
	float ikTarget;
	
	CharacterMovementControl movement;
	AILookAtIK lookIk;
	
	/// <summary>
	/// Bullknockers spawned during the current laser; clearBulls only forgets them and does not
	/// destroy them.
	/// </summary>
	List<Bullknocker> bullList = new List<Bullknocker>();
	
	public GameObject rollerLord;
	public Transform roomCentre;
	/// <summary>
	/// Radius around roomCentre used by jumpLimiter; zero or below turns the clamp off.
	/// </summary>
	public float roomCentreJumpLimiter;
	RedeemerLaser theLaser;
	
	//For jump move. 
	Vector3 jumpStart;
	Vector3 jumpEnd;
	public AnimationCurve jumpCurve;
	/// <summary>
	/// SetState(Jump) starts this at -0.25. Vector3.Lerp clamps t, so for the first quarter second
	/// the horizontal position stays at jumpStart.
	/// </summary>
	float jumpTween;
	
	//Minion spawns, light up spawners. 
	SkinnedMeshRenderer[] renderList;
	MaterialPropertyBlock _propBlock;
	
	/// <summary>
	/// Shared glow level; setGlow clamps it to 0..1, and updateGlow and updateHopping decay it.
	/// </summary>
	float glow;
	
	public GameObject lodSpaghetti;
	BaseKey fightActiveKey;
	float timeBetweenBulls = 1f;
	DamageableLordOfDoors dmg;
	public bool thronePhase;
	public bool potPhase;
	public bool forestPhase;
	public bool yetiPhase;
	
	public BaseKey introMusicPlayed;
	public SoundEventTrigger soundEvent; 
	public LodSounds soundObject;
	public ChromaticPulse chromaPulse;
	Vector3 startPos;
	/// <summary>
	/// Gates the Idle-to-DecideAttack transition and the blocker and stairs sequence.
	/// </summary>
	bool fightStarted;
	public bool forceRespawn;
	bool debugButton;
	/// <summary>
	/// Caches components, hides the bull spawn markers and sets the melee budget for the phase.
	/// potPhase is checked after thronePhase, so if both are set the value 1 wins. The fight starts
	/// at once unless forceRespawn or thronePhase is set; those wait for DoActivateTrigger.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		startPos = transform.position;
		startBlocker();
		
		fightActiveKey = GetComponent<BaseKey>();
		movement = GetComponent<CharacterMovementControl>();
		lookIk = GetComponent<AILookAtIK>();
		theLaser = GetComponentInChildren<RedeemerLaser>();
		stateTimer = 1f;	
		for (int i = 0; i < bullKnockerSpawns.Length; i++){
			bullKnockerSpawns[i].gameObject.SetActive(false);
		}
		
		_propBlock = new MaterialPropertyBlock();
		
		renderList = GetComponentsInChildren<SkinnedMeshRenderer>();
		setGlow(0f);
			
		if(thronePhase)
		{
			meleeCounter = 2;
		}
		if(potPhase)
		{
			meleeCounter = 1;
		}
		
		if(!forceRespawn && !thronePhase)
		{
			fightStarted = true;
		}
		
		dmg = GetComponent<DamageableLordOfDoors>();
		
		if(soundEvent)
		{
			soundEvent.Trigger();
		}
	}
	
	/// <summary>
	/// Starts a fight that Start left waiting. The intro sound plays only while introMusicPlayed is
	/// still locked.
	/// </summary>
	public void DoActivateTrigger()
	{
		if(trackingCam)
		{
			trackingCam.gameObject.SetActive(true);
		}
		
		fightStarted = true;
		
		if(forceRespawn)
		{
			setRespawn();
		}
		
		if(fightActiveKey)
		{
			fightActiveKey.Unlock();
		}
		
		if(introMusicPlayed && introMusicPlayed.IsLocked())
		{
			Anim_PlaySound("LastLordBossStart");
		}
	}
	
	/// <summary>
	/// Forces the boss-fight spawn both for the running session and in the save data.
	/// </summary>
	void setRespawn()
	{
		LevelSpawn.currentSpawnID = "hod_lodfight_spawn";
		Debug.Log("currentSpawnID FORCED: " + LevelSpawn.currentSpawnID);
		GameSave.GetSaveData().SetSpawnPoint("lvl_HallOfDoors_BOSSFIGHT", "hod_lodfight_spawn");
	}
	
	/// <summary>
	/// Fades glow at 4 per second, so a glow of 1 reaches 0 in 0.25 s. An overshoot below zero is
	/// clamped by setGlow, and later calls skip.
	/// </summary>
	void updateGlow()
	{
		if(glow > 0f)
		{
			glow -= (Time.deltaTime / 0.25f);
			setGlow(glow);
		}	
	}
	
	/// <summary>
	/// Reads each renderer's existing property block before writing _Glow, so other per-renderer
	/// properties are kept.
	/// </summary>
	void setGlow(float g)
	{
		if(g > 1f) g = 1f;
		if(g < 0f) g = 0f;
		
		for (int i = 0; i < renderList.Length; i++){
			renderList[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_Glow", g);
			renderList[i].SetPropertyBlock(_propBlock);
		}
	}
	
	void resetCamera()
	{
		// Called on every SetState, so any state-specific tracking power is set after it.
		trackingCam.SetCameraTrackingPower(0.25f, 2f);
	}
	
	void FixedUpdate()
	{	
		// Points from the player to the boss on the horizontal plane. pDiffN, its unit vector, is
		// reused by attack choice, backswing and slam-side logic.
		pDiff = transform.position - PlayerGlobal.instance.transform.position;
		pDiff.y= 0;

		pDiffN = pDiff.normalized;
		
		if(rollCooldown > 0f) rollCooldown -= Time.fixedDeltaTime; 
		if(silenceCooldown > 0f) silenceCooldown -= Time.fixedDeltaTime; 
		if(dropFallbackTimer > 0f) dropFallbackTimer -= Time.fixedDeltaTime; 
		
		updateTuningSpeedLock();
		
		// Set to 1.5 by Anim_Silent_Clap. When it runs out, JumpSlam is requested from whatever
		// state is current, and SetState refuses the request only in TeleportOut.
		if(afterClap > 0f)
		{
			afterClap -= Time.fixedDeltaTime;
			if(afterClap <= 0f)
			{
				SetState(AIState.JumpSlam);
			}
		}
		
		if(stateTimer > 0f) stateTimer -= Time.fixedDeltaTime;
		
		switch(GetState())
		{
			case AIState.Idle:
				if(stateTimer <= 0f && fightStarted){
					SetState(AIState.DecideAttack);
				}
				break;
			// The wait here is what gives decideNextAttack(t) its delay.
			case AIState.DecideAttack:
				if(stateTimer <= 0f){
					decideOnNextAttack();
				}
				break;
			case AIState.Melee:
				updateJumpPunches();
				break;
			case AIState.PrepDash:
			
				break;
			case AIState.Attack:
				
				break;
			// The laser follows the position cached in LateUpdate. In thronePhase, bullThroneTimer
			// (0.75 s) starts the laser from here rather than through Anim_EndFingerGuns.
			case AIState.SpawnMinion:
					
					if(theLaser) theLaser.transform.position = laserPos;
					if(stateTimer <= 0f){
						trackingCam.SetCameraTrackingPower(0.1f, 2f);
					}	
					
					if(thronePhase && bullThroneTimer > 0f)
					{
						bullThroneTimer -= Time.fixedDeltaTime;
						if(bullThroneTimer <= 0f)
						{
							Anim_StartLaser();
						}
					}
				break;
			case AIState.Laser:
					// Needs the 6 s laser timer to expire and fireBullIndex to have reached
					// bullList.Count. It then does the same teardown as StopLaser and jumps at the
					// player.
					if(stateTimer <= 0f && fireBullIndex >= bullList.Count)
					{
						clearBulls();
						fireBulls = false;
						if(theLaser) theLaser.StopAll();
						anim.SetTrigger("end_laser");
						anim.SetBool("land_slam", false);
						trackingCam.ResetZoom();
						setIkOn(false);
						SetState(AIState.Jump);
					}
					if(theLaser) theLaser.transform.position = laserPos;
				break;
			case AIState.Jump:
				
				break;
			case AIState.Dash:
				// updateDrop pushes the body down and ends the state on ground contact or when the
				// 4 s dropFallbackTimer runs out.
				updateDrop();
				airAimPosNormal = (transform.position - PlayerGlobal.instance.transform.position).normalized;
				movement.UpdateRotation(Time.fixedDeltaTime * 5f, airAimPosNormal, 180f);
				
				break;
			case AIState.Slam:
				
				break;
			case AIState.Shoot:
				if(stateTimer <= 0f){
					decideNextAttack();
				}
				break;
			case AIState.JumpSlam:
				
				break;
			case AIState.Scream:
				
				break;
			
			case AIState.Teleport:
				// Swaps in lodSpaghetti at the boss's pose and disables this object. Teleport
				// zeroes stateTimer, so this runs on the first tick after entering.
				if(stateTimer <= 0f){
					lodSpaghetti.transform.position = transform.position;
					lodSpaghetti.transform.rotation = transform.rotation;
					lodSpaghetti.SetActive(true);
					gameObject.SetActive(false);
					Anim_PlaySound("Lord_SpaghettiLord");
				}
				break;
				
			case AIState.Transform:
				// landSlam sets stateTimer to 1 before entering Transform, giving a one-second
				// pause before TeleportOut.
				if(stateTimer <= 0f){					
					SetState(AIState.TeleportOut);
				}
				break;
		}
	}
	
	void Update()
	{
		updateBlocker();
		
		// With a weight of 0, a target of 1 and a speed of 6, each frame covers 6*dt of the
		// remaining gap. Dropping from 1 to 0 takes 0.5 s and snaps exactly to the target.
		if(lookIk.masterWeight < ikTarget)
		{
			lookIk.masterWeight = Mathf.Lerp(lookIk.masterWeight, ikTarget, Time.deltaTime * ikLerpSpeed);
		}
		else
		{
			lookIk.masterWeight -= (Time.deltaTime * 2f);
			if(lookIk.masterWeight < ikTarget)
			{
				lookIk.masterWeight = ikTarget;
			}
		}
		
		updateGlow();
		
		switch(GetState())
		{	
			case AIState.Laser:
				updateLaser();
				break;
			
			case AIState.Jump:
				// Lerps horizontally from jumpStart to jumpEnd over one second, with a height of
				// jumpCurve times 12. Velocity is zeroed afterwards, so only the tween moves the
				// body.
				transform.position = Vector3.Lerp(jumpStart, jumpEnd, jumpTween) + (Vector3.up * (jumpCurve.Evaluate(jumpTween) * 12f));
				jumpTween += (Time.deltaTime / 1f);
				
				updateDrop();
				body.velocity = Vector3.zero;
				break;
				
			case AIState.JumpSlam:
				updateHopping();
				break;
				
			case AIState.SpawnMinion:
				updateLaser();
				break;
		
		}
	}
	
	/// <summary>
	/// Runs after animation, so the slam events in the next frame spawn effects at the posed hand
	/// positions. Only leftHand is null-checked.
	/// </summary>
	void LateUpdate()
	{
		if(leftHand)
		{
			leftHandPos = leftHand.position;
			rightHandPos = rightHand.position;
		}
		updateLateLaser();
	}
	
	/// <summary>
	/// Once in TeleportOut, only Teleport is accepted. resetCamera runs even when the base refuses
	/// the change, but the per-state setup runs only on success.
	/// </summary>
	public override bool SetState(AIState newState)
	{
		if(GetState() == AIState.TeleportOut && newState != AIState.Teleport)
		{
			return false;
		}
		
		bool value = base.SetState(newState);
		resetCamera();
		
		if(value)
		{
			Debug.Log("SETSTATE: " + newState + " From: " + oldState);
			switch(newState)
			{
				case AIState.Idle:
					stateTimer = 0.5f;
					ikTarget = 1f;
					ikLerpSpeed = 6f;
					break;
				case AIState.DecideAttack:
					ikTarget = 1f;
					ikLerpSpeed = 6f;
					break;
				case AIState.Melee:
					ikTarget = 0f;
					ikLerpSpeed = 4f;
					anim.SetTrigger("melee_chain");
					movement.AbsorbCurrentAngle();
					break;
				case AIState.PrepDash:
					setIkOn(false);
					inAir = false;
					anim.SetTrigger("prep_roll");
					break;
				case AIState.Attack:
					anim.SetTrigger("backswing");
					// Each backswing uses one of the backswings that decideAttack grants, so
					// checkBackSwing stops once the count reaches zero.
					backswingCount--;
					break;
				case AIState.SpawnMinion:
					if(thronePhase)
					{
						bullThroneTimer = 0.75f;
					}
					stateTimer = 1.25f;
					fireBulls = false;
					ikTarget = 1f;
					ikLerpSpeed = 4f;
					// updateLaser floats the boss from here toward laserShootPos over 1.5 s.
					laserMoveStartPos = transform.position;
					laserMoveTween = 0f;
					trackingCam.SetCameraTrackingPower(0.7f, 2f);
					trackingCam.ZoomOut();
					anim.SetTrigger("float_spawn");
					Anim_PlaySound("Lord_RisingFingerGuns");
					if(thronePhase)
					{
						anim.SetTrigger("float_idle");	
					}
					// Reshuffles the spawn order so each bull laser uses a new sequence.
					decideRandomBullOrder();
					break;
				case AIState.Laser:
					ikTarget = 0f;
					ikLerpSpeed = 4f;
					stateTimer = 6f;
					trackingCam.SetCameraTrackingPower(0.1f, 2f);
					break;
				case AIState.Jump:
					dropFallbackTimer = 4f;
					resetCamera();
					jumpTween = -0.25f;
					jumpStart = transform.position;
					// This jump skips the ground checks and targets the player position, clamped
					// by jumpLimiter.
					jumpEnd = getJumpEndPos(false);
					break;
				case AIState.Dash:
					dropFallbackTimer = 4f;
					break;
				case AIState.Slam:
					// Only counted down in FixedUpdate; no read of this value is shown.
					silenceCooldown = 8f;
					anim.SetTrigger("silent");
					setIkOn(true);
					break;
				case AIState.Shoot:
					setIkOn(true);
					stateTimer = 5f;
					anim.SetTrigger("snap");
					break;
				case AIState.JumpSlam:
					hopCount = 0;
					anim.SetTrigger("hop");
					anim.SetBool("hop_fall", false);
					setIkOn(false);
					break;
				case AIState.Scream:
					setIkOn(false);
					anim.SetTrigger("aoe_clap");
					break;
					
				case AIState.TeleportOut:
					doTeleportOut();
				break;	
				
				case AIState.Teleport:
					stateTimer = 0f;
					break;	
			}
		}
		
		return value;
	}
	
	/// <summary>
	/// Sets every bool and trigger parameter to false before firing snap_teleport, so earlier state
	/// requests don't compete with it.
	/// </summary>
	void doTeleportOut()
	{
		foreach(AnimatorControllerParameter param in anim.parameters)
		{
			if(param.type == AnimatorControllerParameterType.Bool || param.type == AnimatorControllerParameterType.Trigger)
			{
				anim.SetBool(param.name, false);
			}
		}
		anim.SetTrigger("snap_teleport");		
	}
	
	/// <summary>
	/// If the object is re-enabled while still in TeleportOut, the teleport animation is requested
	/// again.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		if(GetState() == AIState.TeleportOut)
		{
			doTeleportOut();
		}
	}
	
	/// <summary>
	/// Clamps in 3D. With a radius of 10, a point 15 units from roomCentre is moved to 10 units
	/// along the same direction.
	/// </summary>
	Vector3 jumpLimiter(Vector3 p)
	{
		if(roomCentreJumpLimiter <= 0f)
		{
			return p;
		}
		Vector3 diff = (p - roomCentre.position);
		if(diff.magnitude > roomCentreJumpLimiter)
		{
			return roomCentre.position + (diff.normalized * roomCentreJumpLimiter);
		}
		return p;
	}
	
	void OnDrawGizmos()
	{
		if(roomCentreJumpLimiter > 0f && roomCentre != null)
		{
			Gizmos.DrawWireSphere(roomCentre.position, roomCentreJumpLimiter);
		}
	}
	
	/// <summary>
	/// With checks on, samples at 20, 40, 60 and 80 percent of the way to the player, casting 4
	/// units down from 1 unit above each sample. It stops at the first sample without ground, so
	/// the result never reaches the player. If the first sample misses, the result is the current
	/// position. For example, with the player 20 units away and ground ending 10 units out, the
	/// result is the 8-unit point.
	/// </summary>
	Vector3 getJumpEndPos(bool doAirChecks = true)
	{
		Debug.Log("LOD Jump: " + doAirChecks);
		if(doAirChecks == false)
		{
			return jumpLimiter(PlayerGlobal.instance.transform.position);
		}
		Vector3 start = transform.position;
		Vector3 target = PlayerGlobal.instance.transform.position;
		Vector3 diff = target - start;
		target.y = start.y;
		
		Vector3 targetEnd;
		float t = 0f;
		Vector3 finalEnd = transform.position;
		for (int i = 1; i < 5; i++)
		{
			t = (float)i / 5f;
			targetEnd = start + (diff * t);
			
			if(Physics.Raycast(targetEnd + Vector3.up, Vector3.down, 4f, Globals.instance.solidLayers) == false)
			{
				break;
			}
			else
			{
				finalEnd = targetEnd;
			}
		}
		
		return jumpLimiter(finalEnd);
	}

	void setIkOn(bool value)
	{
		if(value)
		{
			ikTarget = 1f;
			ikLerpSpeed = 6f;
		}else
		{
			ikTarget = 0f;
			ikLerpSpeed = 4f;
		}
	}
	
	/// <summary>
	/// Within 10 units, a backswing takes priority over the normal attack choice.
	/// </summary>
	void decideOnNextAttack()
	{
		
		if(pDiff.magnitude < 10f && checkBackSwing())
		{
			return;
		}
		
		decideAttack();
	}
	
	

	
	//Laser.
	Vector3 laserMoveStartPos;
	float laserMoveTween;
	public AnimationCurve laserMoveCurve;
	public Transform laserShootPos;
	public Transform laserTransform;
	public AnimationCurve laserMoveYCurve;
	Vector3 laserPos;
	

	void updateLaser()
	{
		updateFireBulls();
		body.velocity = Vector3.zero;
		transform.position = Vector3.Lerp(laserMoveStartPos, laserShootPos.position + Vector3.up * laserMoveYCurve.Evaluate(laserMoveTween) * 2f, laserMoveCurve.Evaluate(laserMoveTween));
		
		
		if(laserMoveTween < 1f){
			laserMoveTween += (Time.deltaTime / 1.5f);
			if(laserMoveTween >= 1f){
				laserMoveTween = 1f;
			}
		}
		
		transform.forward = Vector3.Lerp(transform.forward, ((-pDiffN + laserShootPos.forward) * 0.5f).normalized, Time.deltaTime * 10f);
		
		movement.AbsorbCurrentAngle();
	}

		
	void updateLateLaser()
	{
		laserPos = laserTransform.position;
	}
	
	/// <summary>
	/// Hits anything within 1 unit below the pivot. Each call adds 2 units per second of downward
	/// velocity, and the call lands on a hit or once the fallback timer set on Jump or Dash
	/// expires.
	/// </summary>
	void updateDrop()
	{
		int AlarmHits = Physics.RaycastNonAlloc(transform.position + (Vector3.up), Vector3.down, hitData, 2f, Globals.instance.solidLayers);
		
		body.velocity += (Vector3.down * 2f);
		if (AlarmHits > 0 || dropFallbackTimer <= 0f) 
		{
			landSlam();
		}
	}
	
	/// <summary>
	/// After NextPhase has been called in the throne phase, a landing leads to Transform and then
	/// TeleportOut; otherwise the next attack is chosen after 1.5 s.
	/// </summary>
	void landSlam()
	{
		Debug.Log("Land slam");

		anim.SetTrigger("land_slam");
		if(nextPhaseCalled)
		{
			stateTimer = 1f;
			SetState(AIState.Transform);
		}
		else
		{
			decideNextAttack(1.5f);
		}
	}
	
	void decideNextAttack(float t = 0f)
	{
		stateTimer = t;
		SetState(AIState.DecideAttack);
	}
	
	/// <summary>
	/// pDiffN points from the player to the boss, so dDot above zero means the player is behind.
	/// The swing fires when the player is behind or roughly beside (dDot &gt; -0.1). clockwise is
	/// true when the player is on the boss's right, where dCW &lt; 0.
	/// </summary>
	bool checkBackSwing()
	{
			if(backswingCount <= 0)
			{
				return false;
			}
			float dDot = Vector3.Dot(transform.forward, pDiffN);
			float dCW = Vector3.Dot(transform.right, pDiffN);		
			
			Debug.Log("DOT: " + dDot + " cw: " + dCW);
			Debug.Log("DOT bool: " + (dDot < 0f) + " cw: " + (dCW < 0f));
			anim.SetBool("clockwise", dCW < 0f);
			return (dDot > -0.1f && SetState(AIState.Attack));
	}
	
	int backswingCount;
	int specialMoveCounter;
	int bullLaserCount;
	/// <summary>
	/// Phase flags are checked in the order throne, pot, forest, yeti, and the first one set wins.
	/// In the throne phase an empty melee budget is simply refilled to 2 while the state stays in
	/// DecideAttack, so the next tick melees again. With no phase set, each exhausted melee budget
	/// advances specialMoveCounter: 1 gives Shoot, 2 gives Slam, and 3 gives SpawnMinion followed
	/// by a reset.
	/// </summary>
	void decideAttack()
	{
		if(thronePhase)
		{
			if(!tryMeleeThronePhase())
			{
				specialMoveCounter = 0;
				meleeCounter = 2;
			}
			return;
		}
		if(potPhase)
		{
			if(!tryMeleeThronePhase())
			{
				backswingCount = 3;
				meleeCounter = 3;
				SetState(AIState.Shoot);
			}
			return;
		}
		if(forestPhase)
		{
			if(!tryMeleeThronePhase())
			{
				backswingCount = 3;
				meleeCounter = 1;
				SetState(AIState.JumpSlam);
			}
			return;
		}
		if(yetiPhase)
		{
			if(!tryMelee())
			{
				backswingCount = 3;
				meleeCounter = 1;
				SetState(AIState.PrepDash);
			}
			return;
		}
		
		if(!tryMelee())
		{
			specialMoveCounter++;
			backswingCount = 3;
			meleeCounter = 1;
			// After one bull laser, the next time the counter reaches 3 both counters are reset,
			// and this turn falls through to Shoot (counter 0). The following cycle runs Shoot,
			// Slam and then SpawnMinion again, so bull lasers come every other cycle.
			if(bullLaserCount == 1 && specialMoveCounter == 3)
			{
				bullLaserCount = 0;
				specialMoveCounter = 0;
				Debug.Log("BullLaserSkip");
			}
			if(specialMoveCounter <= 1){
				SetState(AIState.Shoot);
			}else{
				if(specialMoveCounter == 2){
					SetState(AIState.Slam);
					// Set after the Slam so the next decision skips melee and goes straight to
					// SpawnMinion.
					meleeCounter = 0;
				}else{
					if(specialMoveCounter == 3){
						bullLaserCount++;
						SetState(AIState.SpawnMinion);
						specialMoveCounter = 0;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The budget is spent before SetState is tried, so a refused state change still uses up an
	/// attempt. Beyond 15 units the boss rolls (PrepDash). Random.Range(0, 100) returns 0..99, so
	/// with aoeChance at 0 the scream still has a 1-in-100 chance, and at 50 the chance is 51 in
	/// 100. The scream is excluded in the yeti, forest and pot phases.
	/// </summary>
	bool tryMelee()
	{
		if(meleeCounter > 0){
			meleeCounter--;
			if(dmg.GetCurrentHealthPercent() < 0.5f)
			{
				aoeChance = 50f;
			}
			
			if(pDiff.magnitude > 15f){
				return SetState(AIState.PrepDash);
			}else{
				if(Random.Range(0, 100) <= aoeChance && !yetiPhase && !forestPhase && !potPhase)
				{
					return SetState(AIState.Scream);
				}else
				{
					return SetState(AIState.Melee);
				}
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Melee-only variant with no distance or scream checks.
	/// </summary>
	bool tryMeleeThronePhase()
	{
		if(meleeCounter > 0){
			meleeCounter--;
			return SetState(AIState.Melee);
		}
		return false;
	}
	
	
	
	//==Hopping==
	public AnimationCurve hopCurve;
	public AnimationCurve hopTurnCurve;
	public float hopTimeInAir;
	public float hopHeight;
	float hopTween;
	int hopCount = 0;
	bool isHopping;
	Vector3 hopStart;
	Vector3 hopTarget;
	Quaternion startHopRot;
	Quaternion hopRotTarget;
	/// <summary>
	/// Runs in Update during JumpSlam; a hop is active between Anim_HopStart and its landing.
	/// hopCount goes 0, 1, 2, giving three hops that each end with shootBullet; EndRollDoOneHop
	/// preloads 3, so that sequence ends after a single hop. The hop_fall trigger is set on every
	/// frame past the halfway point.
	/// </summary>
	void updateHopping()
	{
		if(isHopping)
		{
			if(hopTween < 1f)
			{
				glow = hopTween;
				setGlow(glow);
				
				hopTween += (Time.deltaTime / hopTimeInAir);
				// Vector3.Lerp clamps the overshoot on the last frame, while the height still
				// comes from jumpCurve.
				transform.position = Vector3.Lerp(hopStart, hopTarget, hopTween) + (Vector3.up * (jumpCurve.Evaluate(hopTween) * hopHeight));
				transform.rotation = Quaternion.Lerp(startHopRot, hopRotTarget, hopTurnCurve.Evaluate(hopTween));
				
				movement.AbsorbCurrentAngle();
				
				if(hopTween > 0.5f)
				{
					anim.SetTrigger("hop_fall");
				}
				
				if(hopTween >= 1f)
				{
					if(hopCount < 2)
					{
						hopTween = 0f;
						hopCount++;
						anim.SetTrigger("hop_repeat");
						isHopping = false;
						shootBullet();
					}
					else
					{
						anim.SetTrigger("hop_end");
						decideNextAttack(1f);
						isHopping = false;
						shootBullet();
					}
				}
				
			}
		}else{
			if(glow > 0f)
			{
				glow -= (Time.deltaTime / 0.2f);
				setGlow(glow);
			}
		}
	}

	/// <summary>
	/// The landing event snaps to the exact target and uses the two-hand impact (value 2).
	/// </summary>
	public void Anim_HopSlam()
	{
		isHopping = false;
		Anim_SlamImpact(2);
		transform.position = hopTarget;
		Anim_PlaySound("Lord_FrogJumpLand");
	}
	public void Anim_HopStart()
	{
		isHopping = true;
		hopTween = 0f;
		// The target is the player position clamped to the room, at the room-centre floor height.
		// Atan2(x, z) turns the hop direction into a yaw about Y.
		hopTarget = jumpLimiter(PlayerGlobal.instance.transform.position);
		hopTarget.y = roomCentre.position.y;
		hopStart = transform.position;
		
		startHopRot = transform.rotation;
		
		//:: Set rotation.
		temp = (hopTarget - hopStart).normalized;
		float yaw = Mathf.Atan2(temp.x, temp.z) * Mathf.Rad2Deg;
		hopRotTarget = Quaternion.Euler(0f, yaw, 0f);
		
		
		Anim_PlaySound("Lord_FrogJump");
	}
	
	/// <summary>
	/// SetState resets hopCount to 0, so the value 3 has to be assigned after it to make this a
	/// single, final hop.
	/// </summary>
	public void EndRollDoOneHop()
	{
		SetState(AIState.JumpSlam);
		anim.SetBool("hop", false);
		anim.SetBool("hop_fall", false);
		Anim_HopStart();
		anim.Play("EndRollBounce");
		hopCount = 3;
	}
	
	public MegaSphere aoeClapSphere;
	public void Anim_StartAoECharge()
	{
		aoeClapSphere.Begin();
	}
	
	/// <summary>
	/// Fires the charged sphere and schedules the next attack after 1.5 s.
	/// </summary>
	public void Anim_AoEClap()
	{
		aoeClapSphere.Trigger();
		decideNextAttack(1.5f);	
		setIkOn(true);
	}
	
	
	
	public ShortcutDoor[] doorList;
	ShortcutDoor openDoor;
	int doorIndex;

	/// <summary>
	/// Opens the next door, flashes the screen faintly white and pulses the chromatic effect before
	/// entering Defend.
	/// </summary>
	public void Anim_FingerSnap()
	{
		Debug.Log("SNAP");
		openNextDoor();
		ScreenFade.instance.SetColor(new Color(1f, 1f, 1f, 0.1f), false);
		ScreenFade.instance.FadeIn(0.2f, true, null);
		if(chromaPulse)
		{
			chromaPulse.Pulse(1f, 3.5f, 0.1f);
		}
		SetState(AIState.Defend);
	}
	
	/// <summary>
	/// Each door in doorList opens once, in order; after the last one, calls do nothing.
	/// </summary>
	void openNextDoor()
	{
		if(doorIndex < doorList.Length)
		{
			doorList[doorIndex].gameObject.SetActive(true);
			doorList[doorIndex].Trigger();
			openDoor = doorList[doorIndex];
			doorIndex++;
		}
	}
	
	public void Anim_StartSpaghetti()
	{
		SetState(AIState.Teleport);
	}
	
	
	public GameObject bullKnockerPrefab;
	public Transform[] bullKnockerSpawns;
	
	bool fireBulls;
	public float spreadMaxBullets = 1f;
	int fireBullIndex = 0;
	/// <summary>
	/// Spawns at the shuffled positions. Once every spawn point has been used, further calls spawn
	/// nothing, but updateFireBulls still counts them in fireBullIndex.
	/// </summary>
	void spawnBull()
	{
		Debug.Log("BULL SPAWN: " + bullIndex + " max: " +  bullKnockerSpawns.Length);
		if(bullIndex < bullKnockerSpawns.Length)
		{
			GameObject temp = Instantiate(bullKnockerPrefab, randBullPosList[bullIndex].position, randBullPosList[bullIndex].rotation);
			if(temp)
			{
				Bullknocker b = temp.GetComponent<Bullknocker>();
				bullList.Add(b);
				b.Trigger();
			}
			bullIndex++;
		}
	}
	
	int bullIndex;
	
	Transform[] randBullPosList;
	
	/// <summary>
	/// Fisher-Yates shuffle in place; the int Random.Range has an exclusive upper bound, so k falls
	/// in 0..n. The same array is returned.
	/// </summary>
	Transform[] shuffle(Transform[] list) {
         int n = list.Length;
         while (n > 0) {
             n--;
             int k = Random.Range(0, n + 1);
             Transform temp = list[k];
             list[k] = list[n];
             list[n] = temp;
         }
		 return list;
	 }
	
	/// <summary>
	/// Allocates once, then copies the spawns in again each time, so every shuffle starts from the
	/// authored order.
	/// </summary>
	void decideRandomBullOrder()
	{
		if(randBullPosList == null)
		{
			randBullPosList = new Transform[bullKnockerSpawns.Length];
		}
		for (int i = 0; i < randBullPosList.Length; i++)
		{
			randBullPosList[i] = bullKnockerSpawns[i];
		}
		randBullPosList = shuffle(randBullPosList);
	}
	
	public void Anim_FingerGun_SpawnBull()
	{

	}
	
	
	float bullTimer;
	/// <summary>
	/// Called from Update through updateLaser, so it counts in frame time. A spawn happens whenever
	/// bullTimer is at or below zero, after which the timer is re-armed with timeBetweenBulls.
	/// </summary>
	void updateFireBulls()
	{
		if(fireBulls)
		{
			if(bullTimer <= 0f)
			{
				bullTimer = timeBetweenBulls;
				spawnBull();
				fireBullIndex++;
				
			}
			bullTimer -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Re-arming bullTimer here delays the first spawn of the next laser by timeBetweenBulls.
	/// </summary>
	void clearBulls()
	{
		bullList.Clear();
		bullIndex = 0;
		fireBullIndex = 0;
		bullTimer = timeBetweenBulls;
		fireBulls = false;
	}


	
	public LodShooterDoorUpdater shooterDoorControl;
	public void Anim_SpawnShooterDoor()
	{
		shooterDoorControl.Anim_SpawnShooterDoor();
		stateTimer = 1f;
	}
	
	/// <summary>
	/// In thronePhase the finger-gun animation starts the laser directly; in other phases, no other
	/// starter is shown in this class.
	/// </summary>
	public void Anim_EndFingerGuns()
	{
		if(thronePhase){
			Anim_StartLaser();
		}
	}
	
	/// <summary>
	/// Same teardown as the laser timeout in FixedUpdate, ending in a jump at the player.
	/// </summary>
	public void StopLaser()
	{
		Debug.Log("TRY STOP LASER");
		clearBulls();
		fireBulls = false;
		if(theLaser) theLaser.StopAll();
		anim.SetTrigger("end_laser");
		anim.SetBool("land_slam", false);
		trackingCam.ResetZoom();
		setIkOn(false);
		SetState(AIState.Jump);
	}
	
	bool nextPhaseCalled;
	/// <summary>
	/// Restores player speed and releases any silence effect first. With a death cutscene, this
	/// object is disabled and the cutscene is triggered. A thronePhase boss enters the bull laser
	/// only on the first call; other phases go straight to TeleportOut.
	/// </summary>
	public void NextPhase()
	{
		if(PlayerGlobal.instance)
		{
			PlayerGlobal.instance.speedMultiplier = 1f;
		}
		
		if(silenceEffect != null)
		{
			silenceEffect.Unlock();
			silenceEffect = null;
		}
		
		Debug.Log("NEXT PHASE");
		if(deathCutscene)
		{
			Anim_PlaySound("Lord_Death");
			
			Debug.Log("LOD DEAD");
			ScreenFade.instance.SetColor(Color.white);
			ScreenFade.instance.FadeIn(2f, true, null);
			gameObject.SetActive(false);
			deathCutscene.gameObject.SetActive(true);
			deathCutscene.Trigger();
			shooterDoorControl.StopAll();
			aoeClapSphere.ResetAll();
			aoeClapSphere.gameObject.SetActive(false);
			
			if(PlayerGlobal.instance && PlayerGlobal.instance.IsAlive())
			{
				PlayerGlobal.instance.HealToFull();
			}
		
			// The achievement unlocks only when the count key is zero or below.
			if(GameSave.GetSaveData().GetCountKey("slash_counter_non_umb") <= 0)
			{
				AchievementControl.UnlockAchievement("ach_umbrella");
			}
		}
		if(thronePhase)
		{
			if(nextPhaseCalled == false)
			{
				nextPhaseCalled = true;
				SoundEngine.SetState("LordsGauntletPhase", "Phase1End", false);
				SetState(AIState.SpawnMinion);
			}
		}else
		{
			SetState(AIState.TeleportOut);
		}
	}
	
	public GameObject blocker;
	public GameObject stairs;
	Vector3 stairPos;
	float stairTime;
	void startBlocker()
	{
		if(stairs)
		{
			stairPos = stairs.transform.position;
		}
	}
	/// <summary>
	/// Once the fight starts, the blocker is enabled and the stairs sink 30 units over one second;
	/// during that second the player's safe position is pinned to the boss's starting point.
	/// </summary>
	void updateBlocker()
	{
		if(fightStarted)
		{
			if(blocker)
			{
				 blocker.gameObject.SetActive(true);
			}
			
			if(stairs && stairTime < 1f)
			{
				
				
				PlayerGlobal.instance.SetSafePos(startPos);
				stairTime += Time.deltaTime;
				stairs.transform.position = Vector3.Lerp(stairPos, (stairPos + (Vector3.down * 30f)), stairTime);
			}
		}
	}
	
	
	/// <summary>
	/// Fires spreadMaxBullets bullets in a fan starting at -spreadAngle/2, each step adding
	/// spreadAngle/count. For example, 60 degrees and 3 bullets give -30, -10 and 10. Bullets spawn
	/// 2.5 units above the room floor.
	/// </summary>
	void shootBullet()
	{
        //Shoot bullet at player.
        Vector3 spawnPos = transform.position;

        spawnPos.y = roomCentre.position.y + 2.5f;

        Debug.Log("Shoot");

        Vector3 toPlayer = PlayerGlobal.instance.transform.position - spawnPos;
		float a = -( spreadAngle * 0.5f);
		float toAdd = spreadAngle / (float)spreadMaxBullets;
		for (int i = 0; i < spreadMaxBullets; i++) 
		{
	        GameObject temp2 = Instantiate(bulletPrefab, spawnPos, Quaternion.identity);
			Anim_PlaySound("MageAttack");
	        Bullet b = temp2.GetComponent<Bullet>();
	        if (b) 
			{
				b.Shoot(Quaternion.Euler(0f, a, 0f) * toPlayer.normalized, 2f);
	        }
			a += toAdd;
		}
	}
	
	public float spreadAngle;
	public GameObject bulletPrefab;
    public Cutscene deathCutscene;
	
	//Audio.
	public override void Anim_PlaySound(string id)
	{
		if(soundObject)
		{
			soundObject.PlaySound(id);
		}else
		{
			SoundEngine.Event(id, gameObject);
		}
	}
	
	
	//MELEESOLVER.
	public void Anim_SlamImpact(int value)
	{
		inAir = false;
		
		canAim = 0f;
		ScreenShake.ShakeXY(8f, 20f, 14, 0f, null);
		if(value == 0)
		{
			slamPos = leftHandPos;
			slamPos.y = transform.position.y;
			GameObject go = Instantiate(slamImpactPrefab, slamPos , Quaternion.Euler(-90f, 0f, 0f));
			go.transform.localScale = Vector3.one * 0.8f;
		}
		else if(value == 2)
		{
			slamPos = (leftHandPos + rightHandPos) * 0.5f;
			slamPos.y = transform.position.y;
			GameObject go = Instantiate(slamImpactPrefab, slamPos , Quaternion.Euler(-90f, 0f, 0f));
		}else
		{
			slamPos = rightHandPos;
			slamPos.y = transform.position.y;
			GameObject go = Instantiate(slamImpactPrefab, slamPos , Quaternion.Euler(-90f, 0f, 0f));
			go.transform.localScale = Vector3.one * 0.8f;
		}
		
		Anim_PlaySound("Lord_Slam");
		
		float r = Vector3.Dot(transform.right, pDiffN);
		if(r > 0.5f){
			anim.SetFloat("side", -1f);
		}else{
			if(r < -0.5f){
				anim.SetFloat("side", 1f);
			}else{
				anim.SetFloat("side", 0f);
			}
		}
	}
	
	bool inAir;
	Vector3 slamPos;
	float canAim;
	
	Vector3 airAimPos;
	Vector3 airAimPosNormal;
	/// <summary>
	/// airAimPosNormal points from the ground-checked target toward the boss, so updateJumpPunches
	/// homes on a spot 1 unit short of the target.
	/// </summary>
	public void Anim_Jump(int value)
	{	
		ikLerpSpeed = 4f;
		ikTarget = 0f;
		inAir = true;
		airAimPos = getJumpEndPos(true);
		airAimPosNormal = (transform.position - airAimPos).normalized;
		if(value == 1)
		{
			Anim_PlaySound("Lord_PrepSlam1");
		}else
		{
			if(value == 2)
			{
				Anim_PlaySound("Lord_PrepSlam2");
			}else
			{
				if(value == 3)
				{
					Anim_PlaySound("Lord_PrepSlam3");
				}
			}
		}
	}
	
	/// <summary>
	/// Exponential approach at rate 2 in the throne phase and 3 otherwise.
	/// </summary>
	void updateJumpPunches()
	{
		if(inAir)
		{
			if(thronePhase)
			{
				transform.position = Vector3.Lerp(transform.position, airAimPos + airAimPosNormal, Time.fixedDeltaTime * 2f);
			}else
			{
				transform.position = Vector3.Lerp(transform.position, airAimPos + airAimPosNormal, Time.fixedDeltaTime * 3f);
			}
			
			movement.UpdateRotation(Time.fixedDeltaTime * 5f, airAimPosNormal, 180f);
		}
	}
	
	public void Anim_EndMeleeChain()
	{
		ikLerpSpeed = 4f;
		ikTarget = 1f;
		if(GetState() != AIState.SpawnMinion)
		{
			decideNextAttack(0f);
		}
	}
	
	float rollCooldown;
	/// <summary>
	/// The one-second cooldown and the Dash check keep a repeated event from swapping twice. The
	/// rolling body takes over at this pose and inherits any active silence effect.
	/// </summary>
	public void Anim_RollPrepped()
	{
		if(rollCooldown <= 0f && GetState() != AIState.Dash)
		{
			SetState(AIState.Dash);
			rollCooldown = 1f;
			gameObject.SetActive(false);
			rollerLord.transform.position = transform.position;
			rollerLord.transform.rotation = transform.rotation;
			rollerLord.SetActive(true);
			Anim_PlaySound("Lord_BettyRollPrep");
			
			if(silenceEffect)
			{
				LodRoller lr = rollerLord.GetComponent<LodRoller>();
				if(lr)
				{
					lr.TrackSilence(silenceEffect);
				}
			}
			
			Debug.Log("ROLL: Begin");
		}
	}
	
	/// <summary>
	/// Stops motion, plays the landing clip, sets a half-weight slow IK blend and starts a full
	/// glow that updateGlow fades.
	/// </summary>
	public void EndRoll(Vector3 v)
	{
		body.velocity = Vector3.zero;
		anim.Play("LOD_BOSS_Land_Slam");
		Anim_PlaySound("Lord_BettyRollEndLand");
		temp = (PlayerGlobal.instance.transform.position - transform.position).normalized;
		movement.AbsorbCurrentAngle();
		ikTarget = 0.5f;
		ikLerpSpeed = 1f;
		ScreenShake.ShakeXY(4f, 20f, 16, 0f, null);
		glow = 1f;
		updateGlow();
	}
	
	public void Anim_LandSlamImpact()
	{
		Debug.Log("Anim_LandSlamImpact");
		Anim_PlaySound("Lord_Slam");
		inAir = false;
		ScreenShake.ShakeXY(8f, 20f, 14, 0f, null);
		body.velocity = Vector3.zero;
		slamPos = (leftHandPos + rightHandPos) * 0.5f;
		slamPos.y = transform.position.y;
	    GameObject temp2 = Instantiate(slamImpactPrefab, slamPos , Quaternion.Euler(-90f, 0f, 0f));
	}
	
	public void Anim_DropFromEndRoll()
	{
	}
	
	public void Anim_Backswing_End()
	{
		ikLerpSpeed = 4f;
		ikTarget = 1f;
		decideNextAttack(0f);
	}
	
	
	Vector3 temp;
	
	
	public void Anim_StartLaser()
	{
		if(theLaser)
		{
			theLaser.StartShoot();
		}
		fireBulls = true;
		SetState(AIState.Laser);
	}
	
	float afterClap;
	
	public GameObject silenceEffectPrefab;
	/// <summary>
	/// Slows the player to 25 percent for 3.5 s and spawns a silence effect. The afterClap
	/// countdown of 1.5 s then forces JumpSlam.
	/// </summary>
	public void Anim_Silent_Clap()
	{
		ScreenFade.instance.fadeColor = mainColor;
		ScreenFade.instance.fadeColor.a = 0.4f;
		ScreenFade.instance.FadeIn(1f, true, null);
		PlayerGlobal.instance.speedMultiplier = 0.25f;
		tuningSpeedLockTimer = 3.5f;
		
		
			GameObject g = Instantiate(silenceEffectPrefab, transform.position, Quaternion.identity);
			if(g)
			{
				
				silenceEffect = g.GetComponent<SilenceEffect>();
				if(silenceEffect)
				{
					silenceEffect.color  =mainColor;
				}
			}
		
		Anim_PlaySound("ServantTuningForkSlam");
		
		afterClap = 1.5f;
	}
	Color mainColor = new Color(1f, 1f, 1f, 1f);
	
	SilenceEffect silenceEffect;
	float tuningSpeedLockTimer;
	/// <summary>
	/// After the lock timer runs out, player speed recovers by 1 per 0.75 s, so going from 0.25
	/// back to 1 takes about 0.56 s. The silence effect is released once speed is back above 0.8.
	/// If the effect unlocks on its own first, speed is restored to 1 at once.
	/// </summary>
	void updateTuningSpeedLock()
	{
		if(tuningSpeedLockTimer > 0f)
		{
			tuningSpeedLockTimer -= Time.fixedDeltaTime;
		}else{
			if(PlayerGlobal.instance.speedMultiplier < 1f)
			{
				PlayerGlobal.instance.speedMultiplier += Time.fixedDeltaTime / 0.75f;
				if(PlayerGlobal.instance.speedMultiplier > 1f)
				{
					PlayerGlobal.instance.speedMultiplier = 1f;
				}
			}
		}
		if(silenceEffect != null)
		{
			if(silenceEffect.IsLocked() == false){
				Debug.Log("Silent release LOD");
				silenceEffect = null;
				PlayerGlobal.instance.speedMultiplier = 1f;
				tuningSpeedLockTimer = 0f;
			}
		}
		
		if(silenceEffect != null && PlayerGlobal.instance.speedMultiplier >= 0.8f)
		{
			silenceEffect.Unlock();
			silenceEffect = null;
		}
		
	}
	
	float silenceCooldown;
	float aoeChance;
	float dropFallbackTimer;
	float bullThroneTimer;
}
