/*
 * Runs a boss that throws lobbed bombs and slams in melee as a fixed-step state machine on top of
 * the base brain's state and stateTimer. Each step FixedUpdate counts down the attack and state
 * timers, then acts on the state: it walks to a point picked by the node tracker, turns and aims
 * at the player while waiting to fire, or turns toward the player during a slam. decideAttack
 * picks the next state from melee distance, the tracked sensors and the attack cooldown. Animation
 * events (the Anim_ methods) move the sequence on, and LateUpdate caches the bomb bone's pose
 * after animation has posed it.
 */
using UnityEngine;

public class AI_Plague : AI_Brain {
	
	public GameObject plagueBomb;
	public Transform bombBone;
	public Transform aimIkTarget;
	public Transform lookIkTarget;
	/// <summary>
	/// Numerator of the aim height in calculateAiming: at 20 units from the player, 100 raises the
	/// aim point 5 units.
	/// </summary>
	public float aimScale = 100;
	public float meleeRange = 8;
	/// <summary>
	/// Limits shooting only when no sensor holds the player; with a sensor active, decideAttack
	/// shoots at any distance.
	/// </summary>
	public float monoShotRange = 26;

	Vector3 aimVector;

	/// <summary>
	/// Shooting cooldown; SetState sets it to 0.5 on Shoot and PrepAttack, and decideAttack only
	/// enters Shoot once it is at or below zero.
	/// </summary>
	float attackTimer;

	RootMotion.FinalIK.AimIK aimIk;
	RootMotion.FinalIK.LookAtIK lookIk;
	AI_PlayerNodeTracker pnodeTracker;
	protected CharacterMovementControl movement;

	protected override void Start() {
		base.Start();

		// Detaching the IK targets means their world positions change only through
		// calculateAiming's easing, not with the body.
		aimIkTarget.SetParent(GameRoom.GetCurrentContents());
		lookIkTarget.SetParent(GameRoom.GetCurrentContents());

		aimIk = GetComponent<RootMotion.FinalIK.AimIK>();
		lookIk = GetComponent<RootMotion.FinalIK.LookAtIK>();
		pnodeTracker = GetComponent<AI_PlayerNodeTracker>();
		movement = GetComponent<CharacterMovementControl>();
		movement.SetDefaultRotationOffset(0);
		movement.SetRotationSpeed(25f);

		decideAttack();
	}

	/// <summary>
	/// Limits the fire trigger to once per entry into Shoot; SetState(Shoot) clears it.
	/// </summary>
	bool didShoot;
	/// <summary>
	/// Written into stateTimer when a bomb is thrown; the Shoot state fires only after FixedUpdate
	/// has counted that timer to zero.
	/// </summary>
	public float shootTime;
	Vector3 bombSpawnPos;
	Quaternion bombSpawnRotation;

	float weight;
	bool aimIkOn;

	/// <summary>
	/// Phase in 0..1 that wraps around and is sampled from turnCurve, so the turn speed pulses.
	/// </summary>
	float turnCurveTween;
	public AnimationCurve turnCurve;
	Vector3 moveToPoint;

	void FixedUpdate() {

		// Runs in every state, so the aim weight keeps fading out after Shoot ends.
		updateAimIk(aimIkOn);

		if (attackTimer > 0) {
			attackTimer -= Time.fixedDeltaTime;
		}
		if (stateTimer > 0) {
			stateTimer -= Time.fixedDeltaTime;
		}

		Debug.Log("Plague timer: " + stateTimer);

		switch (GetState()) {
			case AIState.Idle:
				decideAttack();
				break;
			case AIState.Chase:
				aimIkOn = false;
				Debug.Log("DIST: " + Vector3.Distance(transform.position, moveToPoint) + " point: " + moveToPoint);
				// Arrival is within 2 units, the same distance checkTrackedNodes needs to start a
				// chase; attackTimer is zeroed so a shot can follow at once.
				if (Vector3.Distance(transform.position, moveToPoint) < 2) {
					anim.SetFloat("speed", 0);
					attackTimer = 0;
					decideAttack();
				} else {
					pathfinder.MoveToPoint(moveToPoint, 2f);
					anim.SetFloat("speed", 1);
				}
				break;
			case AIState.Shoot:
				// May leave Shoot for Chase partway through aiming if an active sensor's target is
				// more than 2 units away.
				checkTrackedNodes();

				calculateAiming();
				rotateTo(PlayerGlobal.instance.transform.position, 2);
				if (!didShoot) {
					if (stateTimer <= 0) {
						anim.SetTrigger("fire");
						didShoot = true;
					}
				}
				// Melee range takes priority over a shot in progress.
				if (isInMeleeRange()) {
					SetState(AIState.PrepAttack);
				}
				break;
			// Keeps facing and aiming each step until decideAttack finds a valid move.
			case AIState.DecideAttack:
				rotateTo(PlayerGlobal.instance.transform.position, 2);
				calculateAiming();
				decideAttack();
				break;
			case AIState.Attack:
				rotateTo(PlayerGlobal.instance.transform.position, 5);
				break;
			case AIState.ChaseToAttack:
				break;
			case AIState.PathTest:
				break;
		}
	}

	public override bool SetState(AIState newState) {

		// State side effects run only if the base class accepts the change.
		bool success = base.SetState(newState);

		if (success) {
			Debug.Log("PLAGUE SET STATE: " + newState);
			switch (newState) {
				case AIState.Idle:
					anim.SetTrigger("idle");
					break;
				case AIState.Shoot:
					aimIkOn = true;
					didShoot = false;
					attackTimer = 0.5f;
					anim.SetTrigger("prep_shoot");
					anim.SetTrigger("shoot");
					break;
				case AIState.PrepAttack:
					aimIkOn = false;
					attackTimer = 0.5f;
					anim.SetTrigger("melee");
					break;
			}
		}
		return success;
	}

	private void LateUpdate() {
		bombSpawnPos = bombBone.position;
		bombSpawnRotation = bombBone.rotation;
	}

	/// <summary>
	/// Priority order: melee, then a chase via the tracked sensors, then a shot. If the cooldown is
	/// still running nothing changes, and the Idle and DecideAttack states call this again next
	/// step.
	/// </summary>
	void decideAttack() {
		if (isInMeleeRange()) {
			SetState(AIState.PrepAttack);
		} else {
			if (!checkTrackedNodes()) {
				if (pnodeTracker.PlayerIsInSensor()) {
					if (attackTimer <= 0) {
						SetState(AIState.Shoot);
					}
				} else {
					if (attackTimer <= 0) {
						if (isInMonoShootRange()) {
							SetState(AIState.Shoot);
						}
					}
				}
			}
		}
	}

	bool isInMeleeRange() {
		// A player more than 1 unit below rules out melee: with the boss at y 5 and the player at
		// 3.5, 5 > 4.5.
		if (transform.position.y > PlayerGlobal.instance.transform.position.y + 1) {
			return false;
		}
		return Vector3.Distance(PlayerGlobal.instance.transform.position, transform.position) < meleeRange;
	}

	bool isInMonoShootRange() {
		Debug.Log("mono: " + Vector3.Distance(PlayerGlobal.instance.transform.position, transform.position) + " monoShotR: " + monoShotRange);
		return Vector3.Distance(PlayerGlobal.instance.transform.position, transform.position) < monoShotRange;
	}

	void updateAimIk(bool on) {
		if (on) {
			// On: eases toward 1 by 3×dt of the remaining gap each step. Off: drops 5 per second,
			// clamped at 0, so a full weight fades in 0.2 s.
			weight = Mathf.Lerp(weight, 1, Time.fixedDeltaTime * 3);
		} else {
			if (weight > 0) {
				weight -= Time.fixedDeltaTime * 5;
			}
			if (weight < 0) {
				weight = 0;
			}
		}
		aimIk.solver.IKPositionWeight = weight;
	}

	void calculateAiming() {
		Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
		float dist = 1f / diff.magnitude * aimScale;
		// The point lies straight ahead at the player's distance, so the aim's direction comes
		// from the body's yaw set by rotateTo.
		aimVector = transform.position + transform.forward * diff.magnitude;
		aimVector.y = transform.position.y + dist;
		aimIkTarget.position = Vector3.Lerp(aimIkTarget.position, aimVector, Time.fixedDeltaTime * 4);
		lookIkTarget.position = Vector3.Lerp(lookIkTarget.position, PlayerGlobal.instance.transform.position + Vector3.up * 2, Time.fixedDeltaTime * 4);
	}

	/// <summary>
	/// Yaw only; each step closes dt×speed×(0.1+curve) of the angle gap: dt 0.02, speed 2, curve
	/// 0.5 gives 2.4%.
	/// </summary>
	void rotateTo(Vector3 p, float speed = 1) {
		turnCurveTween += Time.fixedDeltaTime * 1.2f;
		if (turnCurveTween > 1) {
			turnCurveTween = 0;
		}

		Vector3 diff = p - transform.position;
		float targetAngle = Mathf.Atan2(diff.normalized.x, diff.normalized.z) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(transform.rotation.eulerAngles.y, targetAngle, Time.fixedDeltaTime * speed * (0.1f + turnCurve.Evaluate(turnCurveTween))), 0);
		movement.AbsorbCurrentAngle();
	}

	void calculateTurn() {
		Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
		float dot = Vector3.Dot(transform.forward, diff.normalized);
		if (dot < 0.2f) {
			float rDot = Vector3.Dot(transform.right, diff.normalized);
			if (rDot < 0) {
				Debug.Log("TURN LEFT");
				anim.SetTrigger("turn_left");
			} else {
				Debug.Log("TURN RIGHT");
				anim.SetTrigger("turn_right");
			}
		}
	}

	/// <summary>
	/// GetTarget returns the tracker's own position when no sensor is active, so only an active
	/// sensor with a target more than 2 units away starts a chase. It is skipped during Chase so
	/// moveToPoint stays fixed.
	/// </summary>
	bool checkTrackedNodes() {
		if (pnodeTracker) {
			if (GetState() != AIState.Chase) {
				moveToPoint = pnodeTracker.GetTarget();
				if (Vector3.Distance(moveToPoint, transform.position) > 2) {
					SetState(AIState.Chase);
					return true;
				}
			}
		}
		return false;
	}

	public void Anim_ShootBomb() {
		HurlPot lob = Instantiate(plagueBomb, bombSpawnPos, Quaternion.identity).GetComponent<HurlPot>();
		stateTimer = shootTime;
		Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
		// Arc height is 100 over distance, capped at 20: 10 units away gives 10, 4 units gives 25,
		// which is cut to 20.
		lob.maxHeight = 1f / diff.magnitude * 100;
		if (lob.maxHeight > 20) {
			lob.maxHeight = 20;
		}
		lob.ThrowAt(PlayerGlobal.instance.transform.position);

		// The backpack effect is moved to the cached bone pose before it plays.
		ParticleSystem backpackPs = bombBone.GetComponentInChildren<ParticleSystem>();
		if (backpackPs) {
			backpackPs.transform.position = bombSpawnPos;
			backpackPs.transform.rotation = bombSpawnRotation;
			backpackPs.Play();
		}

		SoundEngine.Event("PlagueBoyFireGun", gameObject);

		ScreenShake.ShakeXY(6, 20, 6, 0f, gameObject);
	}

	public void Anim_FinishedShoot() {
		SetState(AIState.DecideAttack);
	}

	/// <summary>
	/// Called at the slam's impact; it moves on to GrabSword and places the impact effect 4 units
	/// ahead.
	/// </summary>
	public void Anim_Slam() {
		SoundEngine.Event("PlagueBoySlam", gameObject);
		ScreenShake.ShakeXY(6, 12, 12, 0f, gameObject);
		SetState(AIState.GrabSword);

		if (impactSlamPrefab) {
			Instantiate(impactSlamPrefab, transform.position + transform.forward * 4, Quaternion.Euler(-90f, 0, 0));
		}
	}

	public GameObject impactSlamPrefab;

	/// <summary>
	/// Entering Attack makes FixedUpdate turn toward the player at speed 5.
	/// </summary>
	public void Anim_StartSlam() {
		SetState(AIState.Attack);
	}
}
