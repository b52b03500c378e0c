/*
 * Runs a ranged enemy that idles, patrols or wanders until it notices the player, then alternates
 * between chasing and shooting arrows. FixedUpdate drives the state machine: it refreshes line of
 * sight on a jittered timer, counts down cooldowns and dispatches to idle, run or shoot logic.
 * Entering Shoot or Laser spawns an arrow held at arrowBone. Animation events then charge it,
 * release it and pick a new firing spot before returning to Chase. theArrow is the shared held
 * projectile; Stagger or OnDeath destroys it.
 */
using UnityEngine;

public class AI_Ghoul : AI_Wanderer
{
	//COMBAT
	public float meleeRange = 4;
	public float shootRange = 20;
	float toleranceDistance = 2;
	public float maxShootCooldown = 5;
	public float roamDistance = 25;

	AI_Hunter hunter;
	AILookAtIK lookIk;
	protected CharacterMovementControl movement;

	bool canSeePlayer = false;
	bool sawPlayerLastFrame = false;
	float shootCooldown = 0;

	[Space]
	public GameObject arrowPrefab;
	public Transform arrowBone;
	public bool rapidFire = false;

	public Transform bowBone;
	public GameObject activeBow;
	public GameObject holsteredBow;

	//current state
	enum DrawnWeapon
	{
		Unarmed,
		Bow,
		Sword
	}

	DrawnWeapon weaponState = DrawnWeapon.Unarmed;
	/// <summary>
	/// Sword maps to 1, Bow to -1 and Unarmed to 0; useWeaponStateValue eases toward this target so
	/// the animator blend changes gradually.
	/// </summary>
	float weaponStateValue = 0; //-1, 0, 1
	float useWeaponStateValue = 0;

	//looping routines
	float raycastTimer = 0;
	/// <summary>
	/// Grace period while Chase has no path; when it reaches zero the ghoul drops back to Idle.
	/// </summary>
	float runPathCheckTimer = 0;

	Vector3 runPoint = Vector3.zero;
	bool runningToPoint = false;

	//Idle routine check
	const float timeToBeLost = 4; //if we haven't seen the player for this many seconds, go back to idle
	float lostTimer = 0;

	ArrowBullet theArrow = null;

	protected override void Start()
	{
		base.Start();
		hunter = GetComponent<AI_Hunter>();
		lookIk = GetComponent<AILookAtIK>();
		setWeaponState(DrawnWeapon.Unarmed);
		movement = GetComponent<CharacterMovementControl>();
		movement.SetDefaultRotationOffset(0);
		movement.SetRotationSpeed(5);
	}

	public override void WakeSibling()
	{
		base.WakeSibling();
		if(GetState() == AIState.Idle)
		{
			EngageCombat();
			SetState(AIState.Chase);
		}
	}

	void setBowInHand(bool value)
	{
		Debug.Log("GHOUL BOW: " + value);
		activeBow.SetActive(value);
		holsteredBow.SetActive(!value);
	}

	void setWeaponState(DrawnWeapon w)
	{
		// The bow is holstered first, so every state except Bow leaves it holstered.
		setBowInHand(false);
		weaponState = w;
		if(w == DrawnWeapon.Sword) weaponStateValue = 1;
		else if(w == DrawnWeapon.Bow)
		{
			weaponStateValue = -1;
			setBowInHand(true);
		}
		else weaponStateValue = 0;
	}

	void updateIdle()
	{
		// Spotting the player overrides patrolling, and a patrol route takes priority over
		// wandering.
		if(alwaysKnowWherePlayerIs || CanSeePlayer(fov))
		{
			EngageCombat();
			SetState(AIState.Chase);
		}
		else if(patrol != null && patrol.HasPatrolRoute()) patrol.FollowPatrolRoute();
		else if(wanderIdle) updateWander();
	}

	void Update()
	{
		if(PlayerGlobal.instance == null) return;

		// Head IK tracks the player only while no arrow is held, so it pauses during a shot.
		if(canSeePlayer && combatEngagement.IsInCombat() && theArrow == null)
		{
			lookIk.LookAt(PlayerGlobal.instance.transform.position, 1);
		}

		// Speed is scaled down by 10, so a velocity of 5 gives 0.5.
		anim.SetFloat("speed", movement.GetVelocity().magnitude/10);
	}

	private void LateUpdate()
	{
		// LateUpdate runs after animation, so the in-hand bow snaps to this frame's animated bone
		// pose.
		if(activeBow && bowBone)
		{
			activeBow.transform.position = bowBone.position;
			activeBow.transform.rotation = bowBone.rotation;
		}
	}

	void FixedUpdate()
	{
		//update raycast timer
		if(raycastTimer <= 0)
		{
			// Line of sight is rechecked every 1 to 2 seconds; canSeePlayer keeps the last result
			// between checks.
			canSeePlayer = CanSeePlayer(true);
			raycastTimer = 1 + Random.Range(0, 1.0f);
		}
		else raycastTimer -= Time.fixedDeltaTime;

		//update shoot cooldown
		if(shootCooldown > 0)
		{
			shootCooldown -= Time.fixedDeltaTime;
		}

		if(stateTimer > 0) stateTimer -= Time.fixedDeltaTime;

		//switch states
		switch(GetState())
		{
			case AIState.Idle: updateIdle(); break;
			case AIState.Chase: run(); break;
			case AIState.Interrupt:
				// Stagger sets stateTimer to 0.5 s, so Interrupt lasts that long before resuming
				// Chase.
				if(stateTimer <= 0)
				{
					SetState(AIState.Chase);
				}
				break;
			case AIState.Shoot: updateShoot(); break;
			case AIState.Laser: updateShoot(); break;
		}

		//store last frame stuff
		sawPlayerLastFrame = canSeePlayer;

		//Update weapon state animation
		useWeaponStateValue = Mathf.Lerp(useWeaponStateValue, weaponStateValue, Time.fixedDeltaTime * 4);
		// Each step closes 4 × fixedDeltaTime of the gap; with a 0.02 s step that is 8% per step.
		anim.SetFloat("Weapon", useWeaponStateValue);
	}

	public override bool SetState(AIState newState)
	{
		// Side effects run only when the base class accepts the transition.
		bool r = base.SetState(newState);

		if(r)
		{
			Debug.Log("SET STATE: " + newState);
			switch(newState)
			{
				case AIState.Idle:
					setWeaponState(DrawnWeapon.Unarmed);
					break;
				case AIState.Chase:
					pathfinder.StopMovement();
					runPathCheckTimer = 1.5f;
					setWeaponState(DrawnWeapon.Bow);
					break;
				case AIState.Shoot:
					// Shoot and Laser differ only in the animator trigger; both nock an arrow now
					// and release it later in Anim_ShootArrow.
					shootCooldown = maxShootCooldown;
					anim.SetBool("cancelshot", false);
					anim.SetTrigger("shoot");
					SoundEngine.Event("GhoulChargeArrow", gameObject);

					spawnArrow();
					break;
				case AIState.Laser:
					shootCooldown = maxShootCooldown;
					anim.SetBool("cancelshot", false);
					anim.SetTrigger("shoot_multi");
					SoundEngine.Event("GhoulChargeArrow", gameObject);

					spawnArrow();
					break;
			}
		}

		return r;
	}

	void run()
	{
		Vector3 diff = transform.position - PlayerGlobal.instance.transform.position;
		diff.y = 0;
		float distance = diff.magnitude;

		// A live path keeps the timer at 1.5 s; after 1.5 s without a path Chase gives up.
		if(pathfinder.HasPath()) runPathCheckTimer = 1.5f;
		else if(runPathCheckTimer > 0) runPathCheckTimer -= Time.fixedDeltaTime;
		else
		{
			SetState(AIState.Idle);
			return;
		}

		if(!canSeePlayer)
		{
			// Out of sight, the ghoul heads for the player's last known position instead of the
			// live one.
			pathfinder.MoveToPoint(hunter.GetLastKnownPlayerPosition(), 2);
			runningToPoint = false;
			return;
		}

		// On regaining sight it stops, so the range logic below starts from rest.
		if(!sawPlayerLastFrame)
		{
			pathfinder.StopMovement();
			runningToPoint = false;
		}

		// Distance is horizontal only. With the defaults, under 4 does nothing, 4–20 fires once
		// the cooldown expires and the ghoul is nearly still, and beyond 20 it chases.
		if(distance < meleeRange)
		{
			//within melee range: nothing to do here
		}
		else if(distance < shootRange)
		{
			if(runningToPoint)
			{
				if(Vector3.Distance(runPoint, transform.position) <= 2)
				{
					runningToPoint = false;
				}
			}
			else if(shootCooldown <= 0)
			{
				if(movement.GetVelocity().magnitude < 0.1f)
				{
					pathfinder.StopMovement();
					if(rapidFire) SetState(AIState.Laser);
					else SetState(AIState.Shoot);
				}
			}
		}
		else
		{
			chase();
		}
	}

	void chase()
	{
		runningToPoint = false;
		pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, shootRange);
	}

	void chooseRandomPoint()
	{
		Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
		// The vector toward the player is scaled to 80% of shootRange (16 by default) and rotated
		// by a random yaw within ±roamDistance degrees. Subtracting it from the player's position
		// gives a spot 16 units from the player, roughly on the ghoul's side.
		diff = diff.normalized * shootRange * 0.8f;

		float angle = Random.Range(-roamDistance, roamDistance);

		Quaternion rot = Quaternion.Euler(0, angle, 0);
		diff = rot * diff;

		runPoint = PlayerGlobal.instance.transform.position - diff;

		pathfinder.MoveToPoint(runPoint, 2);
		SetState(AIState.Chase);
	}

	void updateShoot()
	{
		Vector3 diff = transform.position - hunter.GetLastKnownPlayerPosition();
		movement.UpdateRotation(Time.fixedDeltaTime * 4, diff.normalized, 180);
		// Pinning the cooldown at max means the countdown starts only after the shot ends.
		shootCooldown = maxShootCooldown;

		if(theArrow)
		{
			theArrow.transform.position = arrowBone.position;
			theArrow.transform.rotation = arrowBone.rotation;
		}
	}

	void updateLostTimer()
	{
		lostTimer += Time.deltaTime;
		if(lostTimer >= timeToBeLost) SetState(AIState.Idle);
	}

	//Animation stuff
	//Anim: shoot arrow (release arrow, and reset chase state)
	public void Anim_ShootArrow()
	{
		if(theArrow)
		{
			// The arrow is detached with its world pose kept, unfrozen, and fired along the
			// reverse of its flattened forward axis.
			theArrow.transform.SetParent(null, true);

			Rigidbody rb = theArrow.GetComponent<Rigidbody>();
			if(rb)
			{
				rb.constraints = RigidbodyConstraints.FreezeRotation;
				rb.isKinematic = false;
			}

			Vector3 shootDir = theArrow.transform.forward;
			shootDir.y = 0;

			theArrow.Shoot(-shootDir.normalized, 1);
			SoundEngine.Event("GhoulFire", gameObject);
		}
		// Clearing the reference lets head IK resume and the next spawn start fresh.
		theArrow = null;
	}

	public void Stagger()
	{
		Debug.Log("GHOUL STAGGER");
		body.velocity = Vector3.zero;
		pathfinder.StopMovement();
		movement.SetVelocity(Vector3.zero);
		stateTimer = 0.5f;
		anim.SetTrigger("cancelshot");

		if(theArrow != null)
		{
			GameObject.Destroy(theArrow.gameObject);
		}

		SetState(AIState.Interrupt);
		anim.SetTrigger("hit");
	}

	//Anim: repeat shoot (spawn next arrow)
	public void Anim_RepeatShoot()
	{
		SoundEngine.Event("GhoulChargeArrow", gameObject);

		// Each call replaces theArrow, which gives the multi-shot animation its successive arrows.
		spawnArrow();
	}

	public void Anim_ArrowCharged()
	{
		if(theArrow)
		{
			// The charge goes from the 0 set at spawn to full.
			theArrow.SetPowerCharge(1);
			theArrow.FullyCharged("GhoulPreFire");
		}
	}

	//Anim: finish shoot (get next point, and set state to chase)
	public void Anim_FinishShoot()
	{
		chooseRandomPoint();
	}

	void spawnArrow()
	{
		Debug.Log("SPAWN ARROW");
		GameObject go = GameObject.Instantiate(arrowPrefab, arrowBone.position, arrowBone.rotation);
		// theArrow is null if the prefab lacks ArrowBullet, which is why callers check it before
		// use.
		theArrow = go.GetComponent<ArrowBullet>();
		if(theArrow)
		{
			theArrow.SetPowerCharge(0);
		}
	}

	public void OnDeath()
	{
		// Destroys the held arrow so it doesn't stay at the bone after death.
		if(theArrow != null)
		{
			GameObject.Destroy(theArrow.gameObject);
		}
	}
}
