using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

// Add this to a highlevel manager
public class PlayerGlobal : MonoBehaviour
{
	// Must be on first object spawned
	public static PlayerGlobal instance;

	/*
	temp save data
	*/

	Camera mainCam;

	/// <summary>
	/// Static so it survives the player being destroyed; Start teleports there once when
	/// hasSpawnPos is true.
	/// </summary>
	static Vector3 spawnPos;
	/// <summary>
	/// One-shot flag: Start clears it before moving, so a later Start does not reuse the old spawn
	/// point.
	/// </summary>
	static bool hasSpawnPos = false;
	/// <summary>
	/// Request set by SpawnInjuredFalling and consumed by the next Update through setInjuredFlag,
	/// which clears it.
	/// </summary>
	static bool injuredFall = false;
	static Vector3 cameraSpawnPos;
	/// <summary>
	/// Played once when the injured fall lands, then set to null.
	/// </summary>
	static PlayableDirector timeline = null;
	/// <summary>
	/// Public so other code can read the rotation that SetSpawnPos stored.
	/// </summary>
	public static Quaternion spawnRotation;
	/// <summary>
	/// Picks the "getup_nocode" trigger instead of "getup" at the end of an injured fall; reset
	/// after one use.
	/// </summary>
	static bool getupNoCode = false;

	/// <summary>
	/// Set by SetSpawnPos and cleared by ClearSpawn, which OnDestroy also calls.
	/// </summary>
	static bool hasSpawnPosSet = false;

	/*
	obj refs
	*/

	PlayerInputControl input;
	/// <summary>
	/// Sibling components cached in Start; weaponControl is instead fetched lazily by the methods
	/// that use it.
	/// </summary>
	PlayerMovementControl moveControl;
	Damageable dmg;
	GroundSensor groundSensor;
	InputLock inputLock;
	LadderClimber climber;
	Animator anim;
	MovingPlatformRider rider;
	WeaponControl weaponControl;
	WeaponOffhandControl weaponOffhandControl;
	Rigidbody body;
	DashPower dashPower;
	/*
	info
	*/
	public float speedMultiplier = 1.0f;
	/// <summary>
	/// True from setInjuredFlag until the get-up trigger fires; while true, Update runs
	/// updateInjuredFall every frame.
	/// </summary>
	bool handleInjuredFall = false;

	/// <summary>
	/// Seconds left. The Set* methods put 2 here, Update counts down, and the Did* queries are true
	/// while the value is positive.
	/// </summary>
	float justTookDamageTimer = 0;
	float justTookDamageTimerHole = 0;
	float justRespawnedTimer = 0;
	/// <summary>
	/// Records that Update hid the UI for a cutscene, so it reshows the UI only if it was the one
	/// that hid it.
	/// </summary>
	bool didHideUI = false;
	Vector3 camDir;
	/// <summary>
	/// Seconds of sinking left. FixedUpdate lowers it only while the player is alive.
	/// </summary>
	float drownTimer = 0.0f;
	/// <summary>
	/// Physics steps left with the animator disabled; ResetAnimator sets it to 10.
	/// </summary>
	int resetAnimCount = 0;
	/// <summary>
	/// When set, collision is turned back on once the InputLock is no longer locked.
	/// </summary>
	bool resetAfterFallDamage = false;

	/// <summary>
	/// lookAtTime is the turn duration in seconds; lookAtTween runs from 1 down to 0 during the
	/// turn.
	/// </summary>
	float lookAtTime = 0;
	float lookAtTween = 0;
	Quaternion lookStart;
	Quaternion lookEnd;

	/// <summary>
	/// Separate pause sources, so one system's unpause cannot release input that another still
	/// holds.
	/// </summary>
	bool cutsceneInputPaused = false;
	bool talkInputPaused = false;
	/// <summary>
	/// Delay before a talk unpause takes effect; doUnpauseTalk runs when it crosses zero.
	/// </summary>
	float unpauseTalkTimer = 0;
	bool pausedPauseMenu = false;

	/// <summary>
	/// Set to 2 before an injured fall, and the "&gt;= 2" check in updateInjuredFall marks the
	/// first grounded frame. It only counts down while the player is grounded.
	/// </summary>
	float groundTimer = 0;
	/// <summary>
	/// Static like the other fall data. SpawnInjuredFalling clears it, so a landing sound plays
	/// only if SetInjuredLandingSound is called after that.
	/// </summary>
	static string wwiseLandSoundId = "";

	/// <summary>
	/// Set to 3.2 seconds when the get-up animation is triggered; IsGettingUp is true while it is
	/// positive.
	/// </summary>
	float isGettingUpTimer = 0;

	bool tempHolsterWeapon = false;

	bool isPickingUpItem = false;
	/// <summary>
	/// Ramped by Update at one unit per second toward 1 while feared and back toward 0 otherwise,
	/// then sent to the animator's "fear" float.
	/// </summary>
	float fearValue = 0;
	bool isFeared = false;
	/// <summary>
	/// Held at 0.5 while the attack is active, then decays in FixedUpdate, so the Is* queries stay
	/// true for about half a second after the attack ends.
	/// </summary>
	float didHeavyTimer = 0;
	float didRollTimer = 0;

	/// <summary>
	/// Only stored and read back through SetCanSpin and CanSpin.
	/// </summary>
	bool canSpin = false;


	/// <summary>
	/// The most recent Awake wins the static instance.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		Debug.Log("Destroy Player instance");
		// Drops any pending spawn flag so it does not carry over to the next player object.
		ClearSpawn();

		// Clears instance only if it still points here, so a newer player that already registered
		// is not wiped.
		if(instance == this)
		{
			instance = null;
		}
		mainCam = null;
	}

	// Static

	public static Camera GetCamera()
	{
		// Caches Camera.main on the instance. With no player it falls back to Camera.main on every
		// call.
		if(instance != null)
		{
			if(instance.mainCam != null)
			{
				return instance.mainCam;
			}
			else
			{
				instance.mainCam = Camera.main;
				return instance.mainCam;
			}
		}

		return Camera.main;
	}

	/// <summary>
	/// Only these three statics are reset; spawnRotation, the timeline, the landing sound and the
	/// get-up choice keep their values.
	/// </summary>
	public static void ResetStaticVars()
	{
		spawnPos = Vector3.zero;
		hasSpawnPos = false;
		injuredFall = false;
	}

	public static void ClearSpawn()
	{
		hasSpawnPosSet = false;
	}

	/// <summary>
	/// Must run before the player's Start for Start to teleport there.
	/// </summary>
	public static void SetSpawnPos(Vector3 p, Quaternion r)
	{
		Debug.Log("Set Spawn POSITIONS");
		spawnPos = p;
		hasSpawnPos = true;
		spawnRotation = r;
		hasSpawnPosSet = true;
	}

	/// <summary>
	/// Works with or without a player: the request lives in statics and the next Update picks it
	/// up. With a player present, the animator is reset and toggled, and grounding is forced false
	/// so the landing check waits for a real touchdown.
	/// </summary>
	public static void SpawnInjuredFalling(Vector3 p, PlayableDirector tl = null)
	{
		if(instance)
		{
			instance.ResetAnimator();
			instance.anim.enabled = false;
			instance.anim.enabled = true;
			instance.ForceOnGround(false); 
		}

		injuredFall = true;
		cameraSpawnPos = p;
		timeline = tl;

		wwiseLandSoundId = "";
	}

	public static void SetInjuredLandingSound(string landId)
	{
		wwiseLandSoundId = landId;
	}

	/*
	Always
	*/

	void Start()
	{
		input = GetComponent<PlayerInputControl>();
		moveControl = GetComponent<PlayerMovementControl>();
		dmg = GetComponent<Damageable>();
		groundSensor = GetComponent<GroundSensor>();
		inputLock = GetComponent<InputLock>();
		climber = GetComponent<LadderClimber>();
		anim = GetComponentInChildren<Animator>();
		anim.SetFloat("fear",0);
		rider = GetComponent<MovingPlatformRider>();
		body = GetComponent<Rigidbody>();
		dashPower = GetComponent<DashPower>();
		weaponOffhandControl = GetComponent<WeaponOffhandControl>();
		speedMultiplier = 1.0f;

		// Consumes the static spawn request from SetSpawnPos.
		if(hasSpawnPos)
		{
			hasSpawnPos = false;
			SetPosition(spawnPos);
		}

		UseSilhouette();
		// Reset to equipped
		PlayerEquipment.instance.LoadWeaponChoices();

		if(groundSensor)
		{
			// Seeds the safe position at the spawn point, so ResetToSafePosition has a target
			// before the player first stands anywhere safe.
			groundSensor.SetSafePos(transform.position);
		}

		initConfig();

		mainCam = Camera.main;
	}

	void initConfig()
	{
		bool aa = GameConfig.GetBool("aa");
		bool ao = GameConfig.GetBool("ao");
		bool dof = GameConfig.GetBool("dof");
		bool fs = GameConfig.GetBool("fullscreen");

		if(PostprocessingControl.instance)
		{
			PostprocessingControl.instance.SetAAState(aa);
			PostprocessingControl.instance.SetAOState(ao);
			PostprocessingControl.instance.SetDofState(dof);
		}
	}

	/// <summary>
	/// Collision here means only the GroundSensor's enabled state; CanCollide reads the same flag.
	/// </summary>
	public void SetCanCollide(bool canCollide)
	{
		if(canCollide)
		{
			groundSensor.enabled = true;
		}
		else
		{
			groundSensor.enabled = false;
		}
	}

	public void CancelRoll()
	{
		dashPower.CancelRoll();
	}

	public void InvokeRollCooldown()
	{
		dashPower.InvokeCooldown();
	}

	public void SetInvul(float i)
	{
		dmg.SetInvul(i);
	}

	public void SetImmovable(bool value)
	{
		if(body)
		{
			// A mass of 99999 makes pushes from unit-mass bodies negligible; 1 restores normal
			// mass.
			body.mass = value ? 99999 : 1;
		}
	}

	public bool CanCollide()
	{
		return groundSensor.enabled;
	}

	public bool IsHookshotPullingPlayer()
	{
		return weaponOffhandControl && weaponOffhandControl.IsPullingPlayer();
	}

	// For stats
	public void SetMaxHP(int hp)
	{
		GetComponent<DamageablePlayer>().SetMaxHP(hp);
	}

	public Vector3 GetLastInput()
	{
		return moveControl.GetLastInput();
	}

	/// <summary>
	/// Velocity is input times maxSpeed; for example, i = (0,0,1) with maxSpeed 6 gives (0,0,6).
	/// </summary>
	public void SetLastInput(Vector3 i)
	{
		moveControl.SetVelocity(i * moveControl.maxSpeed);
		moveControl.SetLastInput(i);
		moveControl.AbsorbCurrentAngle();
	}

	public void StopYMovement()
	{
		// Remove Y speed
		if(body && moveControl)
		{
			// Keeps the horizontal velocity and zeroes only the vertical part.
			Vector3 v = body.velocity;
			v.y = 0;
			moveControl.SetVelocity(v, true);
		}
	}

	public void SetCoyoteTime(float t)
	{
		if(groundSensor)
		{
			groundSensor.SetCoyoteTime(t);
		}
	}

	public void SetJustTookDamage()
	{
		justTookDamageTimer = 2;
	}

	public void SetJustTookDamageHole()
	{
		Debug.Log("Dmg hole: " + justTookDamageTimerHole);
		justTookDamageTimerHole = 2;
	}

	public bool DidJustTakeDamage()
	{
		return justTookDamageTimer > 0;
	}

	public bool DidJustTakeDamageHole()
	{
		return justTookDamageTimerHole > 0;
	}

	public bool DidJustRespawn()
	{
		return justRespawnedTimer > 0;
	}

	public void SetJustRespawned()
	{
		justRespawnedTimer = 2;
	}

	void Update()
	{
		// Keeps the UI hidden throughout a cutscene pause and shows it again once the pause ends.
		if(cutsceneInputPaused)
		{
			if(!UI_Control.IsHidden())
			{
				UI_Control.HideUI();
				didHideUI = true;
			}
		}
		else if(didHideUI)
		{
			didHideUI = false;
			UI_Control.ShowUI();
		}

		if(isGettingUpTimer > 0)
		{
			isGettingUpTimer -= Time.deltaTime;
		}

		// The talk unpause fires once, on the frame the delay crosses zero.
		if(unpauseTalkTimer > 0)
		{
			unpauseTalkTimer -= Time.deltaTime;
			if(unpauseTalkTimer <= 0)
			{
				doUnpauseTalk();
			}
		}

		// Update sound position
		if(GetCamera())
		{
			// Flattened camera forward, normalized, gives the listener a horizontal facing for
			// sound.
			camDir = GetCamera().transform.forward;
			camDir.y = 0;
			if(gameObject && SoundEngine.IsInitialised())
			{
				SoundEngine.SetPosition(gameObject, transform.position, camDir.normalized);
			}
		}

		if(isFeared)
		{
			// Starting from 0, the ramp reaches 1 after about one second and may overshoot by up
			// to one frame's delta before it stops.
			if(fearValue < 1.0f)
			{
				fearValue += Time.deltaTime;
				anim.SetFloat("fear",fearValue);
			}
		}
		else
		{
			if(fearValue > 0)
			{
				fearValue -= Time.deltaTime;
				anim.SetFloat("fear",fearValue);
			}
		}

		// Just Touched
		if (justTookDamageTimer > 0) { justTookDamageTimer -= Time.deltaTime; }
		if (justTookDamageTimerHole > 0) { justTookDamageTimerHole -= Time.deltaTime; }
		if (justRespawnedTimer > 0) { justRespawnedTimer -= Time.deltaTime; }
		
		// Turning the request into handleInjuredFall here lets updateInjuredFall start in the same
		// frame.
		if(injuredFall)
		{
			setInjuredFlag();
		}

		if(handleInjuredFall)
		{
			updateInjuredFall();
	
		}

		// Collision returns only after the lock from ResetToSafePosition (0.5 seconds unless a
		// cutscene is running) has expired.
		if(resetAfterFallDamage && !inputLock.IsLocked())
		{
			resetAfterFallDamage = false;
			instance.SetCanCollide(true);
		}
	}

	public void ResetAnimationRotation()
	{
		// Puts the animated child back at a yaw of 180 degrees relative to the player.
		anim.transform.localRotation = Quaternion.Euler(0,180,0);
	}

	public bool IsDashing(){ return input.IsDashing(); }

	// Player didnt move
	public void SetPosition(Vector3 pos, bool forceCam = false, bool forceNoCam = false)
	{
		// Moves the player and camera focus, then places the camera. By default it casts a ray
		// down up to 200 units from one unit above pos on solid layers and puts the camera on the
		// hit point. With forceCam, or when the ray hits nothing, the camera is forced to pos.
		// forceNoCam leaves the camera where it is. Velocity is zeroed and interpolation is
		// refreshed so the jump is not smoothed.
		Debug.Log("Setting player to position: " + pos + " GameRoom: " + GameRoom.currentRoom);
		transform.position = pos;
		PlayerCameraFocus.instance.transform.position = pos;

		RaycastHit hit;
		if(!forceNoCam)
		{

			if(!forceCam && Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 200, Globals.instance.solidLayers))
			{
				if(CameraMovementControl.instance)
				{
					CameraMovementControl.instance.SetPosition(hit.point, forceCam);
				}
			}
			else
			{
				CameraMovementControl.instance.SetPosition(pos, true);
			}
		}

		// The focus finally follows the camera's resulting position, not pos.
		PlayerCameraFocus.instance.transform.position = CameraMovementControl.instance.transform.position;

		if(body){ body.velocity = Vector3.zero; }

		InterpolateMovement im = GetComponent<InterpolateMovement>();
		if(im)
		{
			im.ForceUpdate();
		}
	}

	public void SetVelocity(Vector3 v)
	{
		if(body)
		{
			body.velocity = v;
		}
		moveControl.SetVelocity(v);
		moveControl.SetVerticalSpeed(v.y);
	}

	public Vector3 GetVelocity()
	{
		if(body)
		{
			return body.velocity;
		}
		return Vector3.zero;
	}

	public bool JustGotHit()
	{
		return dmg.JustGotHit();
	}

	public void ForceWeaponPosUpdate()
	{
		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}

		if(weaponControl)
		{
			weaponControl.ForceLateUpdate();
		}
	}

	public void Cutscene_MoveTo(Vector3 pos, Vector3 lookAt, float speed = 0.5f)
	{
		input.Cutscene_MoveTo(pos, lookAt, speed);
	}

	public void Cutscene_RotateToward(Vector3 lookAt)
	{
		input.Cutscene_RotateToward(lookAt);
	}

	/// <summary>
	/// With the hookshot upgrade this triggers a dash slash; without it, a plain light attack in
	/// the given direction.
	/// </summary>
	public void DashSlash(Vector3 dir)
	{
		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}
		
		if(weaponControl)
		{
			weaponControl.SetDirectionVector(dir);
			if(WeaponSwitcher.instance && WeaponSwitcher.instance.IsUpgraded("hookshot"))
			{
				weaponControl.DashSlash();
			}
			else
			{
				weaponControl.LightAttack();
			}
		}
	}

	public bool IsSlashing()
	{
		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}

		return weaponControl && weaponControl.IsSlashing();
	}

	/// <summary>
	/// Ignored while already drowning. The body is made kinematic so physics velocity stops acting
	/// while FixedUpdate sinks the player by hand.
	/// </summary>
	public void StartDrowning()
	{
		if(drownTimer <= 0)
		{
			Debug.Log("START DROWN: " + drownTimer);
			dashPower.CancelRoll();
			drownTimer = 1.5f;
			anim.SetBool("drown", true);
			PauseInput();
			moveControl.enabled = false;

			// Remove rigibody velocity
			Rigidbody b = GetComponent<Rigidbody>();
			if(b)
			{
				b.isKinematic = true;
			}
		}
	}

	public bool IsDrowning() { return drownTimer > 0; }

	public bool IsOnMovingPlatform() { return rider.IsOnMovingPlatform(); }

	void FixedUpdate()
	{
		// To make sure it works
		if(resetAnimCount > 0)
		{
			resetAnimCount--;
			if(resetAnimCount <= 0)
			{
				anim.enabled = true;
			}
		}

		if(drownTimer > 0)
		{
			// Sinks one unit per second. Sinking continues while dead, but the countdown only runs
			// while alive.
			transform.position += Vector3.down * Time.fixedDeltaTime;

			if(IsAlive())
			{
				drownTimer -= Time.fixedDeltaTime;
				if(drownTimer <= 0)
				{
					// During a cutscene pause, input stays paused and the cutscene's own unpause
					// releases it.
					if(!IsInputPausedCutscene())
					{
						UnPauseInput();
					}

					// Add rigibody velocity
					if(body)
					{
						body.isKinematic = false;
					}
					
					moveControl.enabled = true;
					anim.SetBool("drown", false);
					ResetToSafePosition();
				}
			}
		}

		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}

		if(weaponControl)
		{
			// Keeps the heavy-attack grace timer at 0.5 while active; the rolling-attack timer
			// below works the same way.
			if(weaponControl.IsHeavyAttackActive())
			{
				didHeavyTimer = 0.5f;
			}
			else
			{
				if(didHeavyTimer > 0) { didHeavyTimer -= Time.fixedDeltaTime; }
			}

			if(weaponControl.IsRollingAttackActive())
			{
				didRollTimer = 0.5f;
			}
			else
			{
				if(didRollTimer > 0) { didRollTimer -= Time.fixedDeltaTime; }
			}
		}

		updateLookAt();
	}

	void OnDisable()
	{
		// Ends an unfinished drown at once and restores physics, movement and the safe position,
		// so the player is not left kinematic.
		if(drownTimer > 0)
		{
			drownTimer = 0;
			// Add rigibody velocity
			if(body)
			{
				body.isKinematic = false;
			}
			moveControl.enabled = true;
			anim.SetBool("drown", false);
			ResetToSafePosition();
		}
	}

	public void ResetAnimator()
	{
		Debug.Log("Reset Animator");
		// FixedUpdate re-enables the animator after 10 physics steps.
		resetAnimCount = 10;
		anim.enabled = false;
	}

	/// <summary>
	/// Returns the player to the GroundSensor's last safe position. Input is locked for 0.5 seconds
	/// unless a cutscene holds it, and buffered input is cleared. Velocity is zeroed again after
	/// SetPosition, grounding is forced true, and the just-respawned window is started.
	/// resetAfterFallDamage makes Update re-enable collision once the lock ends.
	/// </summary>
	public void ResetToSafePosition()
	{
		resetAfterFallDamage = true;
		Debug.Log("RESET TO SAFE POSITION: " + groundSensor.GetLastSafePos());
		SetPosition(groundSensor.GetLastSafePos());
		SoundEngine.Event("PlayerQuickRespawn",null);
		if(!IsInputPausedCutscene())
		{
			inputLock.Lock(0.5f);
		}
		input.ClearBuffers();
		// Make sure
		SetVelocity(Vector3.zero);
		groundSensor.SetIsOnGround(true);
		Debug.Log("BUFFER didRespawn");
		SetJustRespawned();
	}

	public Vector3 GetSafePos()
	{
		if(groundSensor)
		{
			return groundSensor.GetLastSafePos();
		}
		return transform.position;
	}

	public Vector3 GetLastOnGroundPosition()
	{
		if(groundSensor)
		{
			return groundSensor.GetLastOnGroundPosition();
		}
		return transform.position;
	}

	public bool IsSafe()
	{
		if(groundSensor)
		{
			return groundSensor.IsSafe();
		}
		return false;
	}

	public void SetSafePos(Vector3 pos)
	{
		groundSensor.SetSafePos(pos);
	}

	public void PauseInput(float t)
	{
		inputLock.Lock(t);
	}

	public void SetRotation(Quaternion rot)
	{
		transform.rotation = rot;
		
		if(moveControl != null)
		{
			moveControl.SetVelocity(Vector3.zero, true);
			moveControl.SetLastInput(transform.forward);
			moveControl.AbsorbCurrentAngle();
		}
	}

	public void LookAt(Vector3 p, float time)
	{
		lookStart = transform.rotation;
		// Flattened vector from p to the player. If it has zero length (p directly above or
		// below), no turn starts.
		Vector3 toP = transform.position - p;
		toP.y = 0;
		if(toP.magnitude > 0)
		{
			lookEnd = Quaternion.LookRotation(toP.normalized, Vector3.up);
			lookAtTime = time;
			lookAtTween = 1.0f;
		}
	}

	void updateLookAt()
	{
		if(lookAtTween > 0)
		{
			// For example, with time 0.5 and a fixed step of 0.02, the tween takes 25 steps to go
			// from 1 to 0.
			lookAtTween -= Time.fixedDeltaTime / lookAtTime;

			transform.rotation = Quaternion.Lerp(lookStart, lookEnd, 1.0f - lookAtTween);

			moveControl.AbsorbCurrentAngle();
		}
	}

	public void SetForward(Vector3 f)
	{
		transform.forward = f;

		if(moveControl != null)
		{
			moveControl.SetVelocity(Vector3.zero);
			moveControl.SetLastInput(transform.forward);
			moveControl.AbsorbCurrentAngle();
		}
	}

	/// <summary>
	/// Pauses input without touching any pause flag. The float overload locks InputLock for a
	/// duration instead.
	/// </summary>
	public void PauseInput()
	{
		Debug.Log("INPUT PAUSE: pause");
		if(input)
		{
			input.PauseInput(true);
		}
	}

	/// <summary>
	/// Does nothing while a cutscene holds input.
	/// </summary>
	public void UnPauseInput()
	{
		Debug.Log("INPUT PAUSE: unpause + " + cutsceneInputPaused);
		if(!cutsceneInputPaused)
		{
			SetPickingUpItem(false);
			if(input)
			{
				input.PauseInput(false);
			}

			UI_Control.ShowUI();
		}
	}

	public void PauseInput_Cutscene()
	{
		cutsceneInputPaused = true;
		if(input)
		{
			input.PauseInput(true);
		}

		AI_Brain.Pause();
	}

	/// <summary>
	/// Also starts the delayed talk unpause if a talk pause is still active.
	/// </summary>
	public void UnPauseInput_Cutscene()
	{
		Debug.Log("LOCKINPUT: Unpause input cutscene");
		SetPickingUpItem(false);
		cutsceneInputPaused = false;
		if(input)
		{
			input.PauseInput(false);
		}

		AI_Brain.Resume();

		UI_Control.ShowUI();

		if(IsInputPausedTalk())
		{
			UnPauseInput_Talk();
		}
	}

	/// <summary>
	/// Resets the timer so a pending delayed unpause does not release this new talk pause.
	/// </summary>
	public void PauseInput_Talk()
	{
		Debug.Log("LOCKINPUT: Pause input talk");
		talkInputPaused = true;
		unpauseTalkTimer = 0;
		if(input)
		{
			input.PauseInput(true);
		}

		AI_Brain.Pause();
	}

	public void UnPauseInput_Talk()
	{
		// Add a delay so that we don't make a slash right when we hit the interact button
		Debug.Log("LOCKINPUT: Unpause input talk");
		unpauseTalkTimer = 0.3f;
	}

	void doUnpauseTalk()
	{
		// If a cutscene started during the delay, talkInputPaused stays true, and
		// UnPauseInput_Cutscene releases it later.
		if(!cutsceneInputPaused)
		{
			SetPickingUpItem(false);
			talkInputPaused = false;
			if(input)
			{
				input.PauseInput(false);
			}

			AI_Brain.Resume();

			UI_Control.ShowUI();
		}
	}

	public void PauseInput_PauseMenu()
	{
		Debug.Log("INPUT PAUSE pause pause menu: " + pausedPauseMenu);
		pausedPauseMenu = true;
		if(input)
		{
			input.PauseInput(true);
		}
	}

	public void UnPauseInput_PauseMenu()
	{
		Debug.Log("INPUT PAUSE unpause pause menu: " + pausedPauseMenu);
		if(pausedPauseMenu)
		{
			pausedPauseMenu = false;
			// Leaves input paused if a cutscene or talk pause still holds it.
			if(input && !cutsceneInputPaused && !talkInputPaused)
			{
				input.PauseInput(false);
			}
		}
	}

	public bool InputPaused()
	{
		return input.IsPaused();
	}

	public bool IsInputPausedCutscene()
	{
		return cutsceneInputPaused;
	}

	public bool IsInputPausedTalk()
	{
		return talkInputPaused;
	}

	public bool IsAlive()
	{
		return dmg.IsAlive();
	}

	public void SlowDown(float str)
	{
		moveControl.SlowDown(str);
	}

	public void ToggleGodMode()
	{
		DamageablePlayer d = GetComponent<DamageablePlayer>();
		if(d)
		{
			d.ToggleGodMode();
		}
	}

	public void SetGodMode(bool value)
	{
		DamageablePlayer d = GetComponent<DamageablePlayer>();
		if(d)
		{
			d.SetGodMode(value);
		}
	}

	// For debug
	public void ToggleBigDmgMode()
	{
		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}

		weaponControl.GodModeBigDmg();
	}

	/*
	falling injured
	*/

	public void setInjuredFlag()
	{
		handleInjuredFall = true;
		groundTimer = 2.0f;
		injuredFall = false;

		Debug.Log("Spawn Injured falling");
		Animator anim = GetComponentInChildren<Animator>();
		if(anim)
		{
			Debug.Log("Set fall trigger");
			anim.SetTrigger("fallinjured");
		}



		CameraMovementControl.instance.ClearAllFocusPoints(false);
		PauseInput();
		inputLock = GetComponent<InputLock>();
	}

	public void ClearSpeed()
	{
		Debug.Log("Clear Speed");
		anim.SetFloat("speed",0);
		body.velocity = Vector3.zero;
	}

	/// <summary>
	/// On the first grounded Update, groundTimer is still 2, so the timeline, shake and landing
	/// sound fire once. After about two more seconds on the ground, the get-up trigger fires and
	/// isGettingUpTimer starts.
	/// </summary>
	private void updateInjuredFall()
	{
		if(groundSensor.IsOnGround())
		{
			// Just landed
			if(groundTimer >= 2.0f)
			{
				Debug.Log("LANDED play timeline");

				if(timeline)
				{
					timeline.Play();
				}

				timeline = null;
				ScreenShake.ShakeXY(4.0f, 8.0f, 8, 0, null);
				if(wwiseLandSoundId != "")
				{
					SoundEngine.Event(wwiseLandSoundId,null);
				}
			}

			groundTimer -= Time.deltaTime;

			if(groundTimer <= 0)
			{
				handleInjuredFall = false;

				Animator anim = GetComponentInChildren<Animator>();
				if(anim)
				{
					isGettingUpTimer = 3.2f;
					if(getupNoCode)
					{
						Debug.Log("GETUP NOCODE");
						getupNoCode = false;
						anim.SetTrigger("getup_nocode");
					}
					else
					{
						Debug.Log("GETUP CODE");
						anim.SetTrigger("getup");
					}

					if(PlayerCameraFocus.instance)
					{
						PlayerCameraFocus.instance.Reset();
					}
				}
			}
		}
	}

	public bool IsGettingUp()
	{
		return isGettingUpTimer > 0;
	}

	public void SetTempHolsterWeapon(bool value)
	{
		tempHolsterWeapon = value;
	}

	public bool ShouldTempHolsterWeapon()
	{
		return tempHolsterWeapon;
	}
	public static void SetGetUpDontUnlockInput()
	{
		getupNoCode = true;
	}

	public bool IsOnGround()
	{
		// With no GroundSensor the player always counts as grounded.
		return groundSensor == false || groundSensor.IsOnGround();
	}

	// For special events
	public void ForceOnGround(bool value)
	{
		if(groundSensor)
		{
			groundSensor.SetIsOnGround(value);
		}
	}

	public bool IsFallingInjured()
	{
		// Covers both a pending request and a fall in progress.
		return injuredFall || handleInjuredFall;
	}

	public bool PressedAction()
	{
		// True only when "Action" was tapped and InputLock is not locked.
		return Buttons.Tapped("Action") && !inputLock.Locked(null);
	}

	public bool IsOnLadder()
	{
		return climber.IsClimbing();
	}

	public void CheckLadderSpawn()
	{
		if(climber)
		{
			climber.CheckSpawnOnLadder();
		}
	}

	public void PlayAnim(string a)
	{
		if(anim)
		{
			anim.Play(a);
		}
	}

	public void PlayAnimTrigger(string a)
	{
		anim.SetTrigger(a);
	}

	public void SetAnimBool(string a, bool value)
	{
		anim.SetBool(a, value);
	}

	public void SetAnimFloat(string str, float val)
	{
		anim.SetFloat(str, val);
	}

    public void SetPickingUpItem(bool value)
    {
        isPickingUpItem = value;
    }

    public bool IsPickingUpitem()
    {
        return isPickingUpItem;
    }

	public void SetFeared(bool value)
	{
		isFeared = value;
	}

	public int GetHealth()
	{
		return (int)dmg.GetCurrentHealth();
	}

	public void HealToFull()
	{
		if(dmg)
		{
			dmg.HealToFull();
		}
	}

	public void OverrideSafePos(Vector3 p)
	{
		groundSensor.OverrideSafePos(p);
	}

	public void EndRollAnim()
	{
		input.EndRollAnim();
	}

	/// <summary>
	/// Sets the shader float "_ShowSilhouette" to 1 or -1 on every material of every child
	/// renderer. Renderer.materials returns per-renderer instances, so only this player's renderers
	/// change.
	/// </summary>
	public void UseSilhouette(bool show = true)
	{
		Renderer[] ra = GetComponentsInChildren<Renderer>();
		for(int r = 0; r < ra.Length; r++)
		{
			Debug.Log("MESH: " + ra[r].name);
			for(int m = 0; m < ra[r].materials.Length; m++)
			{
				if(ra[r].materials[m] != null)
				{
					ra[r].materials[m].SetFloat("_ShowSilhouette", show ? 1.0f : -1.0f);
				}
			}
		}
	}

	public void ShowMesh(bool show = true)
	{
		Renderer[] ra = GetComponentsInChildren<Renderer>();
		foreach(Renderer r in ra)
		{
			r.enabled = show;
		}
	}

	public bool IsChargingArrow()
	{
		return weaponOffhandControl.IsCharging();
	}

	public void CheckUpgrades()
	{
		// Skipped entirely when no Inventory exists. The sword upgrade applies when at least one
		// "upgrade_sword" is stacked.
		if(Inventory.instance)
		{
			InventoryItem i = Inventory.instance.GetItem("upgrade_sword");
			if(i && i.stackCount > 0)
			{
				weaponControl.SetUpgraded();
			}

			// Calls check from Weapon switch instance
			weaponOffhandControl.CheckUpgrades();

			dashPower.CheckUpgrade();
		}
	}

	public bool IsDoingHeavyAttack()
	{
		return didHeavyTimer > 0;
	}

	public bool IsDoingRollingAttack()
	{
		return didRollTimer > 0;
	}

	public void SetKinematic(bool value)
	{
		body.isKinematic = value;
	}

	public void SetCanSpin(bool value = true)
	{
		canSpin = value;
	}

	public bool CanSpin()
	{
		return canSpin;
	}

	public Transform GetWeaponBone()
	{
		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}

		return weaponControl.weaponBone;
	}

	public void ForceRoll()
	{
		input.ForceDash();
	}

	public void KnockDown()
	{
		DamageablePlayer d = GetComponent<DamageablePlayer>();
		if(d)
		{
			d.Stun(transform.position);
		}
	}

	public void HeavyEnchantEffect(Vector3 p, float d, float r)
	{
		if(weaponControl == null)
		{
			weaponControl = GetComponent<WeaponControl>();
		}
		weaponControl.HeavyEnchantEffect(p, d, r);
	}

	public float GetPlungingDamage()
	{
		// Returns 1 until some other method has fetched weaponControl, because this method does
		// not look it up itself.
		if(weaponControl)
		{
			return weaponControl.GetPlungingDamage();
		}
		return 1;
	}

	public bool IsCurrentWeaponHeavy()
	{
		// Likewise false until weaponControl has been fetched elsewhere.
		return weaponControl != null && weaponControl.IsWeaponHeavy();
	}
}
