/*
 * Drives an enemy through a state machine stepped in FixedUpdate: it chases the player until
 * within 8 units, then decideAttack chooses between raising its shield, a backstep slam, a spin
 * slam and a bite. Animation events (the anim_ methods and ShieldSlam) carry most transitions and
 * apply hitbox damage, so the state order depends on the Animator clips calling back.
 * DamageableGrimaceKnight feeds shield stamina in through SetShieldStamina and BreakDefence, and
 * calls Die, which swaps in a ragdoll once a one-second timer runs out.
 */
using System;
using UnityEngine;
using Pathfinding;
using ExtensionMethods;

public class AI_GrimaceKnight : AI_Brain
{
	public GameObject vomitBulletPrefab;
	public WeaponHitbox dmgHitbox;
	public WeaponHitbox shieldDmgHitbox;
	public FootStepDetector leftFoot;
	public FootStepDetector rightFoot;
	BoxCollider shieldCollider;
	public ParticleSystem shieldBashParticles;
	public ParticleSystem shieldDefenceParticles;
	public GameObject slamImpactPrefab;
	public GameObject ragDollPrefab;
	public ParticleSystem biteParticles;
	public float rotationSpeed = 1f;
	public float trackSpeed = 1f;

	bool walking = false;
	/// <summary>
	/// Seconds left in the offensive window opened by DefenceBroken (10 s); while above zero
	/// decideAttack attacks instead of defending.
	/// </summary>
	float defenceBroken = 0f;
	bool defending = false;
	/// <summary>
	/// Set when a bite frame fires; decideAttack consumes it so a spin slam can follow a bite.
	/// </summary>
	bool didBite = false;
	bool aimBite = false;
	AILookAtIK lookIk;
	DamageableGrimaceKnight damageable;

	/// <summary>
	/// Short window (0.2 s, set by the bite and backstep events) in which FixedUpdate turns the
	/// body toward the player.
	/// </summary>
	float rotateTimer = 0f;
	protected override void Start()
	{
		base.Start();
		anim = GetComponent<Animator>();
		lookIk = GetComponent<AILookAtIK>();
		damageable = GetComponent<DamageableGrimaceKnight>();
		shieldCollider = GetComponent<BoxCollider>();
	}

	void FixedUpdate()
	{
		// Counts down in every state; the states that read it set it in SetState, Die or animation
		// events.
		stateTimer -= Time.fixedDeltaTime;

		if (defenceBroken > 0f)
		{
			defenceBroken -= Time.fixedDeltaTime;
		}

		switch (GetState())
		{
			case AIState.Idle:
				if (CanSeePlayer()) decideAttack();
				break;
			case AIState.Chase:
				chase();
				break;
			case AIState.Dead:
				// Waits out the 1 s set by Die, then parents the ragdoll to the room captured when
				// Dead was entered. Destroy takes effect at frame end, so the sound can still use
				// this object.
				if (stateTimer <= 0f)
				{
					GameObject rd = Instantiate(ragDollPrefab, transform.position, transform.rotation);
					if (rd != null && currentRoom != null)
						rd.transform.SetParent(currentRoom.contents.transform);
					Destroy(gameObject);
					SoundEngine.Event("GrimaceDeath", gameObject);
				}
				break;
			case AIState.DecideAttack:
				break;
			case AIState.PrepAttack:
				if (stateTimer <= 0f)
				{
					anim.SetTrigger("bite");
					anim.SetTrigger("bitedash");
					SoundEngine.Event("GrimacePrepBite", gameObject);
					SetState(AIState.Attack);
				}
				break;
			case AIState.Attack:
				// Head IK follows the player only until anim_StartBite zeroes stateTimer,
				// committing the bite; the body keeps turning for the 0.2 s rotateTimer.
				if (rotateTimer > 0f)
				{
					rotateToLookAtPlayer();
					rotateTimer -= Time.fixedDeltaTime;
				}
				if (stateTimer > 0f)
				{
					lookAt(PlayerGlobal.instance.transform.position, .5f);
				}
				break;
			case AIState.Defend:
				lookAt(PlayerGlobal.instance.transform.position, .5f);
				updateDefence();
				break;
			case AIState.EndAttack:
				break;
			case AIState.JumpSlam:
				// Turns at double speed while the backstep starts, then picks a new move when the
				// 4 s timer set in SetState expires.
				if (rotateTimer > 0f)
				{
					rotateToLookAtPlayer(2f);
					rotateTimer -= Time.fixedDeltaTime;
				}
				if (stateTimer <= 0f)
				{
					decideAttack();
				}
				break;
			case AIState.PrepSwordSlam:
				// Keeps facing the player until ShieldSlam switches to SwordSlam.
				rotateToLookAtPlayer();
				break;
			case AIState.SwordSlam:
				if (stateTimer <= 0f)
				{
					decideAttack();
				}
				break;
			case AIState.GrabSword:
				break;
		}
	}

	/// <summary>
	/// Turn logic runs only after anim_DefenceActive sets defending; beyond 20 units the guard is
	/// dropped. dot compares forward with the direction to the player, dot2 the right vector
	/// (forward turned 90° about Y). Player straight to the right: dot 0 &lt; 0.2 and dot2 1, so
	/// turn_cw.
	/// </summary>
	void updateDefence()
	{
		if (defending)
		{
			if (Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) > 20f)
			{
				decideAttack();
				return;
			}

			Vector3 toPlayer = (PlayerGlobal.instance.transform.position - transform.position);
			toPlayer.Normalize();
			float dot = Vector3.Dot(toPlayer, transform.forward);
			float dot2 = Vector3.Dot(toPlayer, Quaternion.Euler(0, 90, 0) * transform.forward);
			if (dot < 0.2f)
			{
				if (dot2 < 0f)
				{
					anim.SetBool("turn_ccw", true);
					anim.SetBool("turn_cw", false);
				}
				else
				{
					anim.SetBool("turn_cw", true);
					anim.SetBool("turn_ccw", false);
				}
			}
			else
			{
				anim.SetBool("turn_ccw", false);
				anim.SetBool("turn_cw", false);
			}
		}
	}

	public bool IsDefending()
	{
		return defending;
	}

	public void BreakDefence()
	{
		// Only fires the animation trigger; the state change is in DefenceBroken.
		anim.SetTrigger("breakdef");
	}

	public void SetShieldStamina(float percent)
	{
		anim.SetFloat("shield", percent);
	}

	/// <summary>
	/// Drops the shield and queues a bite after 1 s through PrepAttack.
	/// </summary>
	public void DefenceBroken()
	{
		defenceBroken = 10f;
		setDefending(false);
		stateTimer = 1f;
		SetState(AIState.PrepAttack);
	}

	public void anim_Bite()
	{
		didBite = true;
		// Marks the bite so the next decideAttack can choose the spin slam.
		dmgHitbox.CheckHitPlayer(transform.position);
		if (biteParticles)
		{
			biteParticles.Play();
		}
	}

	public void anim_BiteEnd()
	{
		decideAttack();
	}

	public void anim_StartBite()
	{
		rotateTimer = 0.2f;
		SoundEngine.Event("GrimaceBite", gameObject);
		stateTimer = 0f;
	}

	public void anim_Vomit()
	{
		// Spawns at eye height and fires up and forward; the sum is not normalized.
		ChaserBullet cb = Instantiate(vomitBulletPrefab, transform.position + eyeLine, Quaternion.identity).GetComponent<ChaserBullet>();
		if (cb) cb.Shoot(Vector3.up + transform.forward);
		ScreenShake.ShakeXY(10f, 20f, 8, 0f);
		SoundEngine.Event("GrimaceBullet", gameObject);
	}

	public void anim_EndVomit()
	{
		decideAttack();
	}

	public void anim_JumpBackStart()
	{
		rotateTimer = 0.2f;
		SoundEngine.Event("GrimaceBackstep", gameObject);
	}

	/// <summary>
	/// Over 8 units away it chases. Otherwise it always defends unless the broken window is open;
	/// then Range(0,100) &lt; 50 gives JumpSlam half the time, else the spin slam if a bite landed
	/// since the last choice, else another bite.
	/// </summary>
	void decideAttack()
	{
		setDefending(false);
		if (Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) > 8f)
		{
			SetState(AIState.Chase);
			return;
		}
		setWalking(false);

		if (defenceBroken > 0f)
		{
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				SetState(AIState.JumpSlam);
			}
			else if (didBite)
			{
				didBite = false;
				SetState(AIState.PrepSwordSlam);
			}
			else
			{
				SetState(AIState.PrepAttack);
			}
		}
		else
		{
			SetState(AIState.Defend);
		}
	}

	public override bool SetState(AIState newState)
	{
		// Dead is terminal: no transition out of it succeeds.
		if (GetState() == AIState.Dead) return false;
		bool wasDefending = GetState() == AIState.Defend;
		if (!base.SetState(newState)) return false;

		// Leaving Defend while the guard is up lowers the shield.
		if (wasDefending && defending)
		{
			setDefending(false);
		}
		switch (newState)
		{
			case AIState.Dead:
				currentRoom = GameRoom.currentRoom;
				SoundEngine.Event("GrimaceLastHit", gameObject);
				break;
			case AIState.Defend:
				setDefending(true);
				break;
			case AIState.JumpSlam:
				stateTimer = 4f;
				anim.SetTrigger("backstep");
				SoundEngine.Event("GrimacePrepBackstep", gameObject);
				break;
			case AIState.Attack:
				stateTimer = 5f;
				break;
			case AIState.PrepSwordSlam:
				anim.SetTrigger("spin");
				SoundEngine.Event("GrimaceBeginTwirl", gameObject);
				break;
			case AIState.SwordSlam:
				stateTimer = 1f;
				break;
		}
		return true;
	}

	void setWalking(bool w)
	{
		walking = w;
		anim.SetBool("walking", walking);
	}

	/// <summary>
	/// Lowering clears defending at once, but raising only sets the animator flag and enables the
	/// shield collider; defending becomes true only in anim_DefenceActive. Both cases reset the
	/// turn flags.
	/// </summary>
	void setDefending(bool d)
	{
		if (!d)
		{
			defending = false;
		}
		anim.SetBool("defence", d);
		shieldCollider.enabled = d;
		anim.SetBool("turn_ccw", false);
		anim.SetBool("turn_cw", false);
	}

	/// <summary>
	/// The shield landing is the guard's active frame and also hits the player.
	/// </summary>
	public void anim_DefenceActive()
	{
		defending = true;
		ScreenShake.ShakeXY(5f, 20f, 12, 0f);
		shieldDmgHitbox.CheckHitPlayer(transform.position);
		SoundEngine.Event("GrimaceShieldSlam", gameObject);
		if (slamImpactPrefab)
		{
			Instantiate(slamImpactPrefab, shieldDefenceParticles.transform.position, Quaternion.Euler(-90, 0, 0)).transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		}
		SetState(AIState.Defend);
	}

	void lookAt(Vector3 p, float w = 1f)
	{
		lookIk.LookAt(p, w);
	}

	/// <summary>
	/// Yaw only; LerpAngle takes the shorter way round. With fixedDeltaTime 0.02, trackSpeed 1 and
	/// multi 2, t is 0.04, closing 4% of the remaining angle per step.
	/// </summary>
	void rotateToLookAtPlayer(float multi = 1f)
	{
		Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;
		dir.Normalize();

		float ang = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(
			0f,
			Mathf.LerpAngle(transform.rotation.eulerAngles.y, ang, multi * Time.fixedDeltaTime * trackSpeed),
			0f);
	}

	/// <summary>
	/// Kept as a field so OnDrawGizmos can draw it.
	/// </summary>
	Vector3 nextWaypoint;
	/// <summary>
	/// Re-plans to the player every physics step; the 8-unit handoff matches decideAttack's chase
	/// threshold.
	/// </summary>
	void chase()
	{
		pathfinder.CreatePathToPoint(PlayerGlobal.instance.transform.position, 2f);
		nextWaypoint = pathfinder.GetNextWayPoint();

		if (pathfinder.DistanceToDestination() < 8f)
		{
			decideAttack();
			return;
		}

		setWalking(true);
		if (walking)
		{
			Vector3 toDest = nextWaypoint - transform.position;
			toDest.Normalize();

			float ang = Mathf.Atan2(toDest.x, toDest.z) * Mathf.Rad2Deg;
			// Eases toward the heading of the next waypoint at a rate scaled by rotationSpeed.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, ang, 0f), Time.fixedDeltaTime * rotationSpeed);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawCube(nextWaypoint, new Vector3(0.5f, 0.5f, 0.5f));
	}

	/// <summary>
	/// Ends the spin: switches to SwordSlam for its 1 s recovery, then applies the shield hitbox.
	/// </summary>
	public void ShieldSlam()
	{
		ScreenShake.ShakeXY(5f, 20f, 12, 0f);
		SetState(AIState.SwordSlam);
		shieldDmgHitbox.CheckHitPlayer(transform.position);
		SoundEngine.Event("GrimaceTwirlSlam", gameObject);
		if (slamImpactPrefab)
		{
			Instantiate(slamImpactPrefab, shieldBashParticles.transform.position, Quaternion.Euler(-90, 0, 0));
		}
	}

	public void Stagger()
	{
	}

	public void anim_Step(int right)
	{
		// Positive values step the right foot; zero or negative the left.
		if (right > 0)
		{
			rightFoot.Step();
		}
		else
		{
			leftFoot.Step();
		}
		SoundEngine.Event("GrimaceStep", gameObject);
	}

	public void anim_InvStep()
	{
		SoundEngine.Event("GrimacePreStep", gameObject);
	}

	public void anim_StartDef()
	{
		SoundEngine.Event("GrimacePrepShield", gameObject);
	}

	public void anim_BackstepLand()
	{
		SoundEngine.Event("GrimaceLand", gameObject);
	}
	public void anim_PlaySound(string id)
	{
		SoundEngine.Event(id, gameObject);
	}

	public void Die()
	{
		// Dead's SetState case records the current room; the 1 s ragdoll delay is set here.
		SetState(AIState.Dead);
		anim.SetTrigger("dead");
		stateTimer = 1f;
	}

	public void Generate()
	{
		traverseChildren(transform);
	}

	/// <summary>
	/// Clears the children of Shield_L and Shield_R objects, recursing through the hierarchy but
	/// never into gk_Tongue.
	/// </summary>
	void traverseChildren(Transform root)
	{
		foreach (Transform child in root)
		{
			if (child.name == "Shield_L" || child.name == "Shield_R")
			{
				// Runs backwards because each destroy shifts the later child indices.
				for (int i = child.childCount - 1; i >= 0; i--)
				{
					DestroyImmediate(child.GetChild(i).gameObject);
				}
			}
			else if (child.name != "gk_Tongue")
			{
				traverseChildren(child);
			}
		}
	}
}
