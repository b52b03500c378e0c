/*
 * Runs a boss enemy as a state machine built on AI_Brain. FixedUpdate counts down timers, picks
 * the phase from health, turns toward the player, hit-tests swipes and drives the dash. Update
 * chooses attacks and moves the body along jump arcs. Animation events (the Anim_ methods) move
 * the fight on: punches lead to Attack, and landings lead to a dash, a roar or Defend. The
 * SetState override sets triggers, jump endpoints and counters on each successful change, and
 * several methods share pDiff, the hand positions and the counters.
 */
#pragma warning disable 618
using UnityEngine;
using System;

public class Betty : AI_Brain {
	private float flashFadeTime = 1f;
	public Transform roomCentre;
	public float roomSize;
	public float roomSizeCollisions;
	public float timeBetweenMeleeAttacks;
	public float timeBetweenMeleeLastAttacks;
	public float dashSpeed;
	public Transform leftHandT, rightHandT;
	public GameObject impactPrefab, smallImpactPrefab;
	public ParticleSystem sparkParticles, rollerDustParticles;
	public AnimationCurve jumpCurve;
	public GameObject iciclePrefab;
	public Transform rollingHitbox;
	public GameObject snowballPrefab;
	public Transform snowballBone;
	public TemporaryParticles shoutLines;
	bool side, canTurn;
	float turnTimer, turnSpeed;
	/// <summary>
	/// attackCounter counts punches left in the current round. attackBlockCounter counts jump-slam
	/// rounds left before decideAttack turns to other moves.
	/// </summary>
	int attackCounter, attackBlockCounter;
	bool rightHand, didSwipe;
	CharacterMovementControl movement;
	Vector3 jumpStartPos, jumpEndPos, dashVector;
	/// <summary>
	/// Mega dashes left. decideAttack resets it to 3, and each MegaDashPrep entry takes one away.
	/// </summary>
	int rollCount;
	float jumpTween;
	CameraFocusObject camFocus;
	Phase bossPhase = Phase.One;
	/// <summary>
	/// Cooldown before phase three may enter PrepDefend again; entering PrepDefend sets it to 15
	/// seconds.
	/// </summary>
	float smashFloorTimer;
	int throwCount;
	public BaseKey musicKey;
	Collider[] colliders;
	public bool active;
	public Color flashColor;
	public SoulEmerge endingSoul;
	/// <summary>
	/// Boss position minus player position with height removed, so it points from the player to the
	/// boss.
	/// </summary>
	Vector3 pDiff, pDiffNormalized;
	int outOfRangeCount;
	bool isSwiping, swipeSide;
	Vector3 returnToGroundPos;
	float backstepTime;
	bool isInAir;
	Bullet snowballBullet;
	AIState waitNextState;
	/// <summary>
	/// Copied from the hand bones in LateUpdate, after animation has posed them.
	/// </summary>
	Vector3 leftHandPos, rightHandPos;

	protected override void Start() {
		base.Start();
		movement = GetComponent<CharacterMovementControl>();
		movement.initAngle();
		camFocus = GetComponentInChildren<CameraFocusObject>();
		if (active) {
			startPunches();
		}
		colliders = GetComponents<Collider>();
	}

	/// <summary>
	/// Takes effect only once. The intro-less music event plays only when musicKey exists and is
	/// locked.
	/// </summary>
	public void DoActivateTrigger() {
		if (!active) {
			active = true;
			startPunches();
			if (musicKey != null && musicKey.IsLocked()) {
				SoundEngine.Event("BettyBossStart_NoIntro", gameObject);
			}
			
		}
	}

	/// <summary>
	/// Clears every Bool and Trigger parameter before setting "dead". Disabling the component stops
	/// Update, FixedUpdate and LateUpdate.
	/// </summary>
	public void OnDeath() {
		//play death anim
		foreach (AnimatorControllerParameter p in anim.parameters) {
			if (p.type == AnimatorControllerParameterType.Bool || p.type == AnimatorControllerParameterType.Trigger) {
				anim.SetBool(p.name, false);
			}
		}
		anim.SetBool("dead", true);
		enabled = false;
		body.isKinematic = true;
		body.velocity = Vector3.zero;
		if (endingSoul) endingSoul.StartCutscene();
		ScreenFade.instance.SetColor(flashColor);
		ScreenFade.instance.FadeIn(flashFadeTime, true);
    }

	/// <summary>
	/// Thresholds are strict: 65% health gives One, exactly 60% gives Two, and 30% or less gives
	/// Three.
	/// </summary>
	void calculatePhase() {
		float ph = damageable.GetCurrentHealthPercent();
		if (ph > 0.6f) {
			bossPhase = Phase.One;
		} else if (ph > 0.3f) {
			bossPhase = Phase.Two;
		} else {
			bossPhase = Phase.Three;
		}
	}

	void FixedUpdate() {
		if (!active) return;
		// stateTimer counts down only here, but Update reads it as well.
		if (stateTimer > 0) {
			stateTimer -= Time.fixedDeltaTime;
		}
		calculatePhase();
		if (smashFloorTimer > 0f) smashFloorTimer -= Time.fixedDeltaTime;

		// With height zeroed, range checks and facing ignore vertical offset.
		pDiff = transform.position - PlayerGlobal.instance.transform.position;
		pDiff.y = 0;
		pDiffNormalized = pDiff.normalized;

		// canTurn is cleared only when a running timer expires. States that set canTurn with no
		// timer, such as Stunned, keep turning until an animation event clears it.
		if (turnTimer > 0f) {
			turnTimer -= Time.deltaTime;
			if (turnTimer <= 0f) {
				canTurn = false;
			}
		}

		if (canTurn)
			movement.UpdateRotation(Time.fixedDeltaTime * turnSpeed, pDiffNormalized);

		// Checks for damage on every physics step for the whole swipe, at whichever hand is
		// swiping.
		if (isSwiping) {
			if (swipeSide) {
				damageTest(rightHandPos, 4f);
			} else {
				damageTest(leftHandPos, 4f);
			}
		}

		switch (GetState()) {
			case AIState.Wait:
				body.velocity = Vector3.zero;
				if (stateTimer <= 0f) {
					SetState(waitNextState);
				}
				break;
			case AIState.MegaDash:
				// Looks 4 units ahead along the dash, one unit above the feet. Any solid hit ends
				// the dash in wallSmash.
				if (!UnityEngine.Physics.Linecast(transform.position + Vector3.up, transform.position + dashVector * 4f + Vector3.up, Globals.instance.solidLayersIncHookshot)) {
					checkRollCollisions();
					body.velocity = dashVector * dashSpeed;
					movement.UpdateRotation(Time.fixedDeltaTime * 10f, -dashVector);
					ScreenShake.Shake(4f, 5);
				} else {
					//hit wall
					wallSmash();
				}
				break;
			case AIState.DecideAttack:
			case AIState.Slam:
			case AIState.BackStep:
			case AIState.PrepDefend:
			case AIState.MegaDashPrep:
				body.velocity = Vector3.zero;
				break;
			default:
				break;
		}

	}

	void Update() {
		if (!active) return;
		// Strength rises by 0.25 per second, so it takes about 2 seconds to go from 0 to 0.5.
		if (camFocus != null && camFocus.strength < 0.5f) {
			camFocus.strength += Time.deltaTime / 4f;
		}
		updateSwipe();
		switch (GetState()) {
			case AIState.DecideAttack:
				decideAttack();
				break;
			case AIState.Attack:
				body.velocity *= 0;
				// When the pause ends with punches left, the boss jump-slams or roars if the
				// player is over 12 units away. Otherwise it slams again if the player is in front
				// or the last punch was not a swipe, and hops back if not. With no punches left it
				// jump-slams.
				if (stateTimer <= 0f) {
					if (attackCounter > 0) {
						if (pDiff.magnitude > 12f) {
							outOfRange();
						} else {
							outOfRangeCount = 0;
							if (IsInFront() || !didSwipe) {
								SetState(AIState.Slam);
							} else {
								doHop();
							}
						}
					} else {
						doJumpSlam();
					}
				}
				break;

			case AIState.JumpSlam:
				if (isInAir) {
					if (jumpTween < 1f) {
						// The arc takes 0.75 seconds. jumpTween may overshoot 1 a little, and
						// jumpCurve is evaluated at that value.
						jumpTween += Time.deltaTime / (0.75f);
					}
					transform.position = Vector3.Lerp(jumpStartPos, jumpEndPos, jumpCurve.Evaluate(jumpTween));
				}
				break;
			case AIState.BackStep:
			case AIState.PrepDefend:
				if (isInAir) {
					if (jumpTween < 1f) {
						// backstepTime comes from SetState, where it is scaled to the jump length.
						jumpTween += Time.deltaTime / (backstepTime);
					}
					transform.position = Vector3.Lerp(jumpStartPos, jumpEndPos, jumpCurve.Evaluate(jumpTween));
				}
				break;
			case AIState.Stunned:
				hitWall_ReturnToGround();
				break;
			default:
				break;
		}
	}



	/// <summary>
	/// Moves the emitter to boss height at p, turns it to the yaw from the boss toward p plus the
	/// offset, and tilts it 30 degrees.
	/// </summary>
	void emitSparks(Vector3 p, int count, float angleOffset = 0f) {
		if (sparkParticles) {
			p.y = transform.position.y;
			sparkParticles.transform.position = p;
			float angle = Mathf.Atan2(p.x - transform.position.x, p.z - transform.position.z) * Mathf.Rad2Deg;
			sparkParticles.transform.localRotation = Quaternion.Euler(-30f, angle+angleOffset, 0f);
			sparkParticles.Emit(count);
		}
	}

	void updateSwipe() {
		if (isSwiping) {
			if (swipeSide) {
				// The count is 500 per second times frame time, truncated. At 60 fps that is 8
				// particles per frame.
				emitSparks(rightHandPos, (int)(500f * Time.deltaTime), 45f);
			} else {
				emitSparks(leftHandPos, (int)(500f * Time.deltaTime), -45f);
			}
			ScreenShake.ShakeXY(10f, 30f, 10);
		}
	}

	/// <summary>
	/// The short upward sphere cast gathers colliders around origin. Each hit collider tagged
	/// Player that has a Damageable gets one point of damage per call.
	/// </summary>
	void damageTest(Vector3 origin, float radius = 4f) {
		RaycastHit[] rays = Physics.SphereCastAll(origin, radius, Vector3.up, 0.1f);
		for (int i = 0; i < rays.Length; i++) {
			if (rays[i].collider.gameObject.CompareTag("Player")) {
				var d = rays[i].collider.gameObject.GetComponent<Damageable>();
				if (d) {
					d.ReceiveDamage(1, 1, transform.position, origin, Damageable.DamageType.Standard);
				}
			}
		}
	}

	void OnDrawGizmos() {
		if (isSwiping) {
			Gizmos.DrawWireSphere(leftHandPos, 4f);
			Gizmos.DrawWireSphere(rightHandPos, 4f);
		}
		Gizmos.DrawWireSphere(roomCentre.position, roomSizeCollisions);
	}

	/// <summary>
	/// The first branch runs while jump-slam rounds remain: punches if the player is under 12 units
	/// away, otherwise a throw (phase Two or later, no throw yet since the last jump slam) or a
	/// jump slam. If nothing applies, only the counter is refilled. The state stays DecideAttack,
	/// so the next Update takes the first branch.
	/// </summary>
	void decideAttack() {
		float d = pDiff.magnitude;
		if (attackBlockCounter > 0) {
			rollCount = 3;
			if (d < 12f) {
				startPunches();
			} else {
				if (bossPhase >= Phase.Two && throwCount < 1) {
					SetState(AIState.Throw);
				} else {
					SetState(AIState.JumpSlam);
				}
			}
		} else if (bossPhase == Phase.Three && smashFloorTimer <= 0f) {
			SetState(AIState.PrepDefend);
		} else if (rollCount > 0) {
			SetState(AIState.BackStep);
		} else {
			attackBlockCounter = 3;
		}
	}

	void bigImpact() {
		if (bossPhase == Phase.Three) {
			spawnIcicle(2);
		}
	}

	void rollerParticles(bool value) {
		// Dust is emitted per unit the boss travels, 2 when rolling and none otherwise.
		var e = rollerDustParticles.emission;
		if (value) {
			e.rateOverDistance = 2f;
		} else {
			e.rateOverDistance = 0f;
		}
	}

	/// <summary>
	/// Starts the stunned bounce off the wall. The arc starts here and lands 10 units back along
	/// the dash, clamped to the room. The impact is spawned 3 units ahead, with its up axis facing
	/// back from the wall.
	/// </summary>
	void wallSmash() {
		ScreenShake.ShakeVector(dashVector, 30f, 12);
		anim.SetTrigger("endmegadash");
		jumpTween = 0f;
		jumpStartPos = transform.position;
		returnToGroundPos = getLandPos();
		SetState(AIState.Stunned);
		body.velocity = -dashVector * dashSpeed * 1f;
		Instantiate(impactPrefab, transform.position + dashVector * 3f + Vector3.up * 3f, Quaternion.identity).transform.up = -dashVector;
		rollerParticles(false);
		setInAir(true);
		SoundEngine.Event("BettyRollHit", gameObject);
	}

	/// <summary>
	/// For example, with the boss at (18,0,0) from the centre, a dash along +x and
	/// roomSizeCollisions 20, the landing is (8,0,0), already inside the room.
	/// </summary>
	Vector3 getLandPos() {
		Vector3 pos = transform.position - dashVector.normalized * 10f;
		return lockPointToRoomBounds(pos);
	}

	/// <summary>
	/// Follows the same 0.75-second curve as the jump slam, and stops once setInAir(false) clears
	/// isInAir.
	/// </summary>
	void hitWall_ReturnToGround() {
		if (isInAir) {
			if (jumpTween < 1f) {
				jumpTween += Time.deltaTime / 0.75f;
			}
			transform.position = Vector3.Lerp(jumpStartPos, returnToGroundPos, jumpCurve.Evaluate(jumpTween));
		}
	}

	/// <summary>
	/// Starts a round of three punches. Each entry into Attack takes one away.
	/// </summary>
	void startPunches() {
		attackCounter = 3;
		SetState(AIState.Slam);
	}

	/// <summary>
	/// The first out-of-range check in a row leads to a jump slam. The second leads to a roar
	/// through PrepAttack. Any check within range resets the count.
	/// </summary>
	void outOfRange() {
		outOfRangeCount++;

		if (outOfRangeCount >= 2) {
			outOfRangeCount = 0;
			SetState(AIState.PrepAttack);
		} else {
			doJumpSlam();
		}
	}

	void doJumpSlam() {
		attackCounter = 0;
		didSwipe = false;
		SetState(AIState.JumpSlam);
	}

	void doHop() {
		SetState(AIState.BackStep);
	}

	/// <summary>
	/// The setup for each state runs only when the base class accepts the change.
	/// </summary>
	public override bool SetState(AIState newState) {
		bool success = base.SetState(newState);
		bool b;
		bool r;
		if (success) {
			switch (newState) {
				case AIState.Slam:
					b = IsInFront();
					r = IsOnRight();
					anim.SetBool("infront", b);
					anim.SetBool("right", r);
					// Hands alternate with each punch, and punchSlamImpact reads this flag.
					rightHand = !rightHand;
					anim.SetBool("right_hand", rightHand);
					anim.SetTrigger("punch");
					SoundEngine.Event("BettyPrepPunch", gameObject);
					// Marks the punch as a swipe when the player was not in front. Attack then
					// hops back if the player is still not in front.
					didSwipe = !b;
					side = !side;
					break;
				case AIState.Attack:
					// From a fresh round of 3, the counter reads 2, 1 and then 0. At 0 the longer
					// last-attack pause is used, and the next decision is a jump slam.
					attackCounter--;
					stateTimer = timeBetweenMeleeAttacks;
					if (attackCounter <= 0) {
						stateTimer = timeBetweenMeleeLastAttacks;
					}
					break;
				case AIState.PrepAttack:
					anim.SetTrigger("roar");
					SoundEngine.Event("BettyPrepBigPunch", gameObject);
					break;
				case AIState.BackStep:
					anim.SetTrigger("backstep");
					jumpTween = 0f;
					jumpStartPos = transform.position;
					jumpEndPos = transform.position + pDiffNormalized * 15f;
					// Aims 15 units away from the player, moves that point onto the circle of
					// radius roomSize around the centre, caps it at 12 units from the start and
					// clamps it to the room. Time is distance over 35, kept between 0.1 and 2
					// seconds, so 12 units takes about 0.34 seconds.
					jumpEndPos = roomCentre.position + (jumpEndPos - roomCentre.position).normalized * roomSize;
					limitJumpDistance(12f);
					backstepTime = (jumpEndPos - jumpStartPos).magnitude / 35f;
					if (backstepTime < 0.1f) backstepTime = 0.1f;
					if (backstepTime > 2f) backstepTime = 2f;
					Debug.Log("MF backstep: " + jumpEndPos);
					break;
				case AIState.JumpSlam:
					// Clearing throwCount here allows at most one throw between jump slams.
					throwCount = 0;
					attackBlockCounter--;
					jumpTween = 0f;
					anim.SetTrigger("doublepunch");
					jumpStartPos = transform.position;
					// Aims at the player but travels at most 12 units.
					jumpEndPos = PlayerGlobal.instance.transform.position;
					limitJumpDistance(12f);
					Debug.Log("MF jump slam: " + jumpEndPos);
					break;
				case AIState.PrepDefend:
					smashFloorTimer = 15f;
					anim.SetTrigger("backstep");
					jumpTween = 0f;
					jumpStartPos = transform.position;
					jumpEndPos = transform.position + pDiffNormalized * 15f;
					// Jumps to the room centre at 25 units per second, so 20 units takes 0.8
					// seconds.
					jumpEndPos = roomCentre.position;
					backstepTime = (jumpEndPos - jumpStartPos).magnitude / 25f;
					if (backstepTime < 0.1f) backstepTime = 0.1f;
					if (backstepTime > 2f) backstepTime = 2f;
					break;
				case AIState.MegaDashPrep:
					rollCount--;
					anim.SetTrigger("megadash");
					break;
				case AIState.MegaDash:
					// The direction is fixed when the dash starts, including any height
					// difference.
					dashVector = PlayerGlobal.instance.transform.position - transform.position;
					dashVector.Normalize();
					break;
				case AIState.Stunned:
					// Stunned turns toward the player with no turn timer.
					canTurn = true;
					turnSpeed = 5f;
					break;
				case AIState.Defend:
					anim.SetTrigger("megaslam");
					break;
				case AIState.Throw:
					throwCount++;
					anim.SetTrigger("throw");
					break;
				default:
					break;
			}
		}
		return success;
	}

	Vector3 getJumpEndWithPhysics() {
		// Sets the end point 70% of the way to the player, so a player 20 units away gives 14,
		// then clamps it to the room.
		Vector3 end = (PlayerGlobal.instance.transform.position - transform.position) * 0.7f + transform.position;
		return lockPointToRoomBounds(end);
	}

	/// <summary>
	/// Clamps to a sphere of radius roomSizeCollisions around the centre. A point 25 units out with
	/// radius 20 is pulled in to 20 along the same direction.
	/// </summary>
	Vector3 lockPointToRoomBounds(Vector3 p) {
		Vector3 d = p - roomCentre.position;
		if (d.magnitude > roomSizeCollisions) {
			return roomCentre.position + d.normalized * roomSizeCollisions;
		}
		return p;
	}

	/// <summary>
	/// Caps the jump length first, then clamps to the room, so the final jump can be shorter than
	/// maxDist.
	/// </summary>
	void limitJumpDistance(float maxDist) {
		Vector3 m = jumpEndPos - jumpStartPos;
		if (m.magnitude > maxDist) {
			jumpEndPos = lockPointToRoomBounds(jumpStartPos + m.normalized * maxDist);
		} else {
			jumpEndPos = lockPointToRoomBounds(jumpEndPos);
		}
	}

	bool IsInFront() {
		// Since pDiff points from the player to the boss, a dot below -0.4 with forward means the
		// player is within about 66 degrees of where the boss faces.
		return Vector3.Dot(pDiffNormalized, transform.forward) < -0.4f;
	}

	bool IsOnRight() {
		return Vector3.Dot(pDiffNormalized, transform.right) < 0f;
	}

	/// <summary>
	/// Anim_ methods are animation event handlers. This one lets the boss track the player for half
	/// a second while the fist falls.
	/// </summary>
	public void Anim_PunchDrop() {
		canTurn = true;
		turnTimer = 0.5f;
		turnSpeed = 5f;
	}	

	public void Anim_PunchSlam() {
		canTurn = false;
		ScreenShake.ShakeXY(4f, 30f, 12);
		punchSlamImpact();
		SoundEngine.Event("BettyPunch", gameObject);
		SetState(AIState.Attack);
	}

	public void Anim_DoublePunchSlam() {
		canTurn = false;
		ScreenShake.ShakeXY(6f, 40f, 12);
		doublePunchSlamImpact();
		SoundEngine.Event("BettyBigJumpLand", gameObject);
		setInAir(false);
		bigImpact();
	}

	/// <summary>
	/// While airborne the boss is kinematic, has no active colliders and uses the Corpses layer, so
	/// its position can be set directly. Landing restores the Enemy layer and physics.
	/// </summary>
	void setInAir(bool a) {
		isInAir = a;
		if (a == true) {
			gameObject.layer = LayerMask.NameToLayer("Corpses");
			body.isKinematic = true;
			for (int i = 0; i < colliders.Length; i++) {
				colliders[i].enabled = false;
			}
		} else {
			gameObject.layer = LayerMask.NameToLayer("Enemy");
			body.isKinematic = false;
			for (int i = 0; i < colliders.Length; i++) {
				colliders[i].enabled = true;
			}
		}
	}

	public void Anim_DoublePunchEnd() {
		// attackBlockCounter was already reduced when JumpSlam began, so this checks the rounds
		// left after this one.
		if (attackBlockCounter > 0) {
			startPunches();
		} else {
			SetState(AIState.DecideAttack);
		}

	}

	public void Anim_PunchJump() {
		canTurn = true;
		turnTimer = 0.5f;
		setInAir(true);
		turnSpeed = 3f;
		SoundEngine.Event("BettyBigJump", gameObject);
	}

	public void Anim_StartSlash() {
		canTurn = true;
		turnSpeed = 20f;
		updateSwipe();
	}

	public void Anim_ImpactSlash() {
		canTurn = false;
		ScreenShake.ShakeXY(10f, 10f, 12);
		SoundEngine.Event("BettySwing", gameObject);
	}

	public void Anim_SwipeStart(int v) {
		// A value of 1 selects the right hand; any other value selects the left.
		swipeSide = (v == 1);
		isSwiping = true;
	}

	public void Anim_EndSlashSparks() {
		isSwiping = false;
	}

	public void Anim_EndSlash() {
		SetState(AIState.Attack);
	}

	public void Anim_HopInAir() {
		canTurn = true;
		SoundEngine.Event("BettySmallJump", gameObject);
		turnSpeed = 10f;
	}

	public void Anim_HopLand() {
		ScreenShake.ShakeXY(4f, 20f, 8);
		body.velocity = Vector3.zero;
		setInAir(false);
		canTurn = false;
		// A hop into PrepDefend goes on to Defend. Other hops lead to another dash while rolls
		// remain, and to a roar otherwise.
		if (GetState() == AIState.PrepDefend) {
			SetState(AIState.Defend);
		} else {
			if (rollCount > 0) {
				SetState(AIState.MegaDashPrep);
			} else {
				SetState(AIState.PrepAttack);
			}
		}
		bigImpact();
		SoundEngine.Event("BettyLand", gameObject);
	}

	public void Anim_JumpSpin() {
		SoundEngine.Event("BettyPrepRoll", gameObject);
		canTurn = true;
		turnSpeed = 5f;
		setInAir(true);
	}

	public void Anim_EndAnger() {
		// Runs the decision directly without entering the DecideAttack state.
		decideAttack();
	}

	public void Anim_SpinStartLand() {
		setInAir(false);
		body.velocity = Vector3.zero;
		ScreenShake.ShakeXY(6f, 24f, 12);
		canTurn = false;
		groundSlam();
		SetState(AIState.MegaDash);
		rollerParticles(true);
	}

	/// <summary>
	/// After each roll the boss waits half a second, then preps the next roll or decides a new
	/// attack.
	/// </summary>
	public void Anim_MegaDashCollideEnd() {
		SoundEngine.Event("BettyRollLand", gameObject);
		setInAir(false);
		canTurn = false;
		ScreenShake.ShakeXY(4f, 40f, 12);
		body.velocity = Vector3.zero;
		groundSlam();
		if (rollCount > 0) {
			wait(AIState.MegaDashPrep, 0.5f);
		} else {
			wait(AIState.DecideAttack, 0.5f);
		}
		bigImpact();
	}

	public void Anim_RoarEnd() {
		SetState(AIState.DecideAttack);
	}

	public void Anim_RoarSlam() {
		ScreenShake.ShakeXY(6f, 30f, 10);
	}

	public void Anim_RoarShout() {
		SoundEngine.Event("BettyRoar", gameObject);
		ScreenShake.Shake(10f, 40);
		if (shoutLines) {
			shoutLines.Emit(0.5f);
		}
	}

	public void Anim_FistSlam(int value) {
		// 1 = left hand, 2 = right hand, 3 = big
		ScreenShake.ShakeXY(6f, 40f, 10);
		setInAir(false);
		Vector3 pos = default;
		pos.y = roomCentre.position.y;
		if (value == 1) {
			pos = leftHandPos;
			pos.y = roomCentre.position.y;
			Instantiate(smallImpactPrefab, pos, Quaternion.identity);
			//small
			SoundEngine.Event("BettyDrummingSlam", gameObject);
		} else if (value == 2) {
			pos = rightHandPos;
			pos.y = roomCentre.position.y;
			Instantiate(smallImpactPrefab, pos, Quaternion.identity);
			//small
			SoundEngine.Event("BettyDrummingSlam", gameObject);
		} else {
			//big (3)
			SoundEngine.Event("BettyBigPunch", gameObject);
			pos = leftHandPos;
			pos.y = roomCentre.position.y;
			Instantiate(smallImpactPrefab, pos, Quaternion.identity);
			pos = rightHandPos;
			pos.y = roomCentre.position.y;
			Instantiate(smallImpactPrefab, pos, Quaternion.identity);
		}
		bigImpact();
	}

	public void Anim_SpawnSnowball() {
		// Only one snowball is held at a time. It stays kinematic while parented to the hand bone.
		if (snowballBullet == null) {
			SoundEngine.Event("BettyPrepThrow", gameObject);
			canTurn = true;
			turnSpeed = 5f;
			GameObject g = Instantiate(snowballPrefab, snowballBone.position, Quaternion.identity);
			g.transform.SetParent(snowballBone);
			snowballBullet = g.GetComponent<Bullet>();
			snowballBullet.GetComponent<Rigidbody>().isKinematic = true;
		}
	}

	public void Anim_ThrowSnowball() {
		canTurn = false;
		turnTimer = 0f;
		if (snowballBullet) {
			SoundEngine.Event("BettyThrow", gameObject);
			// Moves the snowball into the current room's contents, or to the scene root, before
			// launching it along the boss's facing. The reference is cleared either way.
			snowballBullet.transform.SetParent(GameRoom.currentRoom == null ? null : GameRoom.currentRoom.contents.transform);
			snowballBullet.Shoot(transform.forward, 1f);
			snowballBullet.GetComponent<Rigidbody>().isKinematic = false;
		}
		snowballBullet = null;
		wait(AIState.DecideAttack, 0.5f);
	}

	/// <summary>
	/// waitNextState and stateTimer are set before entering Wait. Wait holds the boss still until
	/// stateTimer runs out, then enters the stored state.
	/// </summary>
	void wait(AIState next, float t) {
		waitNextState = next;
		stateTimer = t;
		SetState(AIState.Wait);
	}

	void groundSlam() {
		Instantiate(impactPrefab, transform.position + transform.forward * 2f, Quaternion.identity);
	}


	void punchSlamImpact() {
		Vector3 pos;
		if (!rightHand) {
			pos = leftHandPos;
		} else {
			pos = rightHandPos;
		}
		pos.y = roomCentre.position.y;
		Instantiate(smallImpactPrefab, pos, Quaternion.identity);
	}


	void doublePunchSlamImpact() {
		// Lands midway between the hands at floor height, scaled to 0.9.
		Vector3 pos = (leftHandPos + rightHandPos) * 0.5f;
		pos.y = roomCentre.position.y;
		Instantiate(impactPrefab, pos, Quaternion.identity).transform.localScale = Vector3.one * 0.9f;
	}

	/// <summary>
	/// Physics code reads these cached positions, so FixedUpdate sees the pose from the last
	/// rendered frame.
	/// </summary>
	void LateUpdate() {
		leftHandPos = leftHandT.position;
		rightHandPos = rightHandT.position;
	}

	void checkRollCollisions() {
		damageTest(rollingHitbox.position, 4f);
	}

	void spawnIcicle(int count = 1) {
		if (iciclePrefab) {
			for (int i = 0; i < count; i++) {
				// Picks a random flat direction, using right when it is near zero, and a distance
				// from 6 to roomSize from the centre. The icicle drops straight down from 200
				// units up.
				Vector3 r = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
				if (r.magnitude < 0.01f) {
					r = Vector3.right;
				}
				r = r.normalized * UnityEngine.Random.Range(6f, roomSize);
				Icicle ic = Instantiate(iciclePrefab, roomCentre.position + new Vector3(r.x, 200f, r.z), Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0f)).GetComponent<Icicle>();
				if (ic) {
					ic.Fall(roomCentre.position + new Vector3(r.x, 200f, r.z), roomCentre.position + new Vector3(r.x,0f,r.z));
				}
			}
		}
	}

}
