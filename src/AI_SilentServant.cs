/*
 * Runs a boss enemy as a state machine, mainly from FixedUpdate, which counts down shared timers,
 * caches the offset to the player, then runs the behaviour for the current AIState. SetState
 * applies each state's entry setup and refuses to leave Throw, except to Dead, until every missile
 * of the volley has fired. Public Anim_ callbacks end attacks and pick the next state, chaining
 * slam, slash, thrust, jump, hookshot dash, missile volleys and orbiting fireballs. As health
 * falls, decideAttack and updateAllPowers raise limits and unlock powers. A tuning slam slows the
 * player through PlayerGlobal.speedMultiplier, which updateTuningSpeedLock restores and OnDisable
 * resets.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class AI_SilentServant : AI_Brain
{
	/// <summary>
	/// Tints the screen fades and the silence effect spawned by the tuning slam.
	/// </summary>
	public Color mainColor;
	/// <summary>
	/// When set, updateAllPowers unlocks bombs, fire and hookshot as health drops, and dashes end
	/// in a big bomb phase or a jump to the middle instead of chaining.
	/// </summary>
	public bool hasAllPowers;
	/// <summary>
	/// Set when a dash ends with all powers and missiles off cooldown; Anim_FinishSlash or
	/// Anim_EndDash clears it and enters Throw.
	/// </summary>
	bool doBigBombPhase;
	/// <summary>
	/// Jump target when jumpMid is set or the player is airborne; its height plus 3 is also the
	/// height of every hookshot target.
	/// </summary>
	public Transform midPos;
	/// <summary>
	/// Asks the next Jump to land on midPos instead of the player; cleared each time Jump is
	/// entered.
	/// </summary>
	bool jumpMid;
	public bool hasBombs;
	public Transform bombSpawnTransform;
	public float timeBetweenBombs;
	/// <summary>
	/// Set to 12 seconds when Throw starts; Throw and the big bomb phase are only chosen once it
	/// reaches zero.
	/// </summary>
	float missileCooldown;
	public bool hasFire;
	public GameObject fireballPrefab;
	public bool hasHookshot;
	/// <summary>
	/// Live fireballs; their count is checked against maxFireballCount before spawning, and OnDeath
	/// destroys them all.
	/// </summary>
	List<SilentFireball> theFireballs = new List<SilentFireball>();
	int maxFireballCount = 1;
	/// <summary>
	/// Starts at 5 so the first hookshot waits five seconds; PrepDash resets it to 8, and a dash
	/// with all powers to 14.
	/// </summary>
	float hookshotCooldown = 5.0f;
	Vector3 dashStart;
	Vector3 dashEnd;
	Vector3 dashVector;
	public Transform[] hookshotPosts;
	Transform targetHookshotPost;
	LineRenderer chain;
	float hookshotTween;
	/// <summary>
	/// Dashes made in the current chain; without all powers the boss keeps dashing until it reaches
	/// maxShotDashes.
	/// </summary>
	int hookshotCharges;
	CameraFocusObject camFocus;
	public GameObject slamImpactPrefab;
	public GameObject slamImpactTunedPrefab;
	public Transform weaponImpactPos;
	ParticleSystem weaponParticles;
	public float dashSpeed = 10.0f;
	CharacterMoveRootAnim movement;
	/// <summary>
	/// Offset from the player to the boss, recomputed each fixed step before any state logic reads
	/// it; pDiffN is its unit vector.
	/// </summary>
	Vector3 pDiff;
	Vector3 pDiffN;
	float tuningCooldown = 8.0f;
	/// <summary>
	/// Turn weight that decays by one per second to zero, so a value of 1.5 lets the boss keep
	/// turning for 1.5 seconds, with its turn rate shrinking as it decays.
	/// </summary>
	float canAim;
	float jumpCooldown;
	public ParticleSystem headFireParticles;
	public SphereCollider[] slashColliders;
	public Renderer[] glowRenderers;
	public GameObject silenceEffectPrefab;
	public GameObject invisibleWalls;
	int shotsFired;
	/// <summary>
	/// Below this distance Chase turns into Slam; above double it Chase can start a tuning slam;
	/// above 0.9 of it a charging player triggers a jump.
	/// </summary>
	float attackRange = 10.0f;
	int maxShotDashes = 3;
	public int maxMissileCount = 24;
	public float timeBetweenMissiles = 0.15f;
	/// <summary>
	/// weaponImpactPos must be assigned and have a parent, because the weapon particles are looked
	/// up under that parent.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		movement = GetComponent<CharacterMoveRootAnim>();
		movement.SetRotationSpeed(60.0f);
		chain = GetComponentInChildren<LineRenderer>();
		if (chain)
		{
			chain.enabled = false;
		}
		camFocus = GetComponentInChildren<CameraFocusObject>();
		weaponParticles = weaponImpactPos.parent.GetComponentInChildren<ParticleSystem>();
	}

	/// <summary>
	/// Puts the player back to full speed so a slow from the tuning slam cannot outlive this
	/// component.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		if (PlayerGlobal.instance)
		{
			PlayerGlobal.instance.speedMultiplier = 1.0f;
		}
	}

	/// <summary>
	/// Only starts the "shoot" animation, and not during Throw; the missile itself is spawned by
	/// Anim_ShootBomb.
	/// </summary>
	void shootBomb()
	{
		Debug.Log("SHOOT BOMB: " + GetState());
		if (GetState() != AIState.Throw)
		{
			anim.SetTrigger("shoot");
			if (headFireParticles)
			{
				headFireParticles.Stop();
			}
		}
	}

	/// <summary>
	/// Counts shots for the cap checked in Anim_Slash180; no fireball is spawned here.
	/// </summary>
	void shootFireBall()
	{
		shotsFired++;
		if (headFireParticles)
		{
			headFireParticles.Stop();
		}
	}

	void FixedUpdate()
	{
		// Strength rises by 0.25 per second, so from zero it takes two seconds to reach the 0.5
		// limit.
		if (engaged && IsAlive() && camFocus && camFocus.strength < 0.5f)
		{
			camFocus.strength += Time.fixedDeltaTime / 4.0f;
		}

		if (hookshotCooldown > 0.0f)
		{
			hookshotCooldown -= Time.fixedDeltaTime;
		}

		pDiff = transform.position - PlayerGlobal.instance.transform.position;
		pDiffN = pDiff.normalized;
		if (tuningCooldown > 0.0f)
		{
			tuningCooldown -= Time.fixedDeltaTime;
		}

		if (hasAllPowers)
		{
			updateAllPowers();
		}
		// Shared rotation value that advances 100 degrees per second.
		fireballAngle += Time.fixedDeltaTime * 100.0f;

		// Checked before the state switch so a jump can interrupt most states; animLocked (set
		// during PrepDash) blocks it, and SetState still refuses it during an unfinished Throw.
		if (pDiff.magnitude > attackRange * 0.9f &&
			PlayerGlobal.instance.IsChargingArrow() &&
			!animLocked &&
			GetState() != AIState.Interrupt &&
			jumpCooldown <= 0.0f)
		{
			SetState(AIState.Jump);
		}

		if (jumpCooldown > 0.0f)
		{
			jumpCooldown -= Time.fixedDeltaTime;
		}
		if (missileCooldown > 0.0f)
		{
			missileCooldown -= Time.fixedDeltaTime;
		}
		updateTuningSpeedLock();
		if (stateTimer > 0.0f)
		{
			stateTimer -= Time.fixedDeltaTime;
		}
		if (canAim > 0.0f)
		{
			canAim -= Time.fixedDeltaTime;
		}
		if (canAim < 0.0f)
		{
			canAim = 0.0f;
		}
		// Timers and pDiff above are already updated for this step when the state code runs.
		switch (GetState())
		{
		case AIState.Idle:
			if (CanSeePlayer(fov))
			{
				EngageCombat();
				SetState(AIState.Chase);
			}
			break;
		case AIState.Teleport:
			if (stateTimer <= 0.0f)
			{
				SetState(AIState.DecideAttack);
			}
			break;
		case AIState.Chase:
			updateChase();
			break;
		case AIState.Slash:
			movement.Decelerate(2.0f);
			break;
		case AIState.Slam:
			movement.Decelerate(2.0f);
			// canAim scales the turn rate, so aiming fades out as canAim decays after Slam is
			// entered.
			if (canAim > 0.0f)
			{
				movement.UpdateRotation(Time.fixedDeltaTime * 2.0f * canAim, pDiffN);
			}
			break;
		case AIState.SlamLeft:
			movement.Decelerate(2.0f);
			if (canAim > 0.0f)
			{
				movement.UpdateRotation(Time.fixedDeltaTime * 5.0f * canAim, pDiffN);
			}
			Debug.Log("SlamLeft - canAim: " + canAim + " moverot: " + movement.GetShouldUpdateRotation());
			break;
		case AIState.Dead:
			if (headFireParticles)
			{
				headFireParticles.Stop();
			}
			// deadTween goes from 0 to 1 over 1.5 seconds and drives the _Cutoff value of every
			// glow material.
			if (deadTween < 1.0f)
			{
				deadTween += Time.fixedDeltaTime / 1.5f;
			}
			for (int i = 0; i < glowRenderers.Length; i++)
			{
				glowRenderers[i].material.SetFloat("_Cutoff", deadTween);
			}
			break;
		case AIState.Throw:
			if (canAim > 0.0f)
			{
				movement.UpdateRotation(Time.fixedDeltaTime * 5.0f * canAim, pDiffN);
			}
			updateShootMissiles();
			break;
		case AIState.BirthChild:
			if (stateTimer <= 0.0f)
			{
				SetState(AIState.DecideAttack);
			}
			break;
		case AIState.Dash:
			// Moves straight toward the post at dashSpeed units per second; LateUpdate then pins
			// the height to dashStart.y.
			dashVector = getTargetHookshotPos() - transform.position;
			transform.position += dashVector.normalized * Time.fixedDeltaTime * dashSpeed;
			chain.SetPosition(1, bombSpawnTransform.position);
			chain.SetPosition(0, getTargetHookshotPos());
			movement.UpdateRotation(Time.fixedDeltaTime * 5.0f, -dashVector.normalized);
			// The dash counts as arrived within 8 units of the target.
			if (dashVector.magnitude < 8.0f)
			{
				chain.enabled = false;
				animLocked = false;
				movement.AbsorbCurrentAngle();
				hookshotCharges++;
				Debug.Log("hookshotCharges: " + hookshotCharges + " maxShotDashes: " + maxShotDashes);
				SoundEngine.Event("ServantHookshotLand", gameObject);
				// For example with maxShotDashes 3, arrivals one and two go back to PrepDash for
				// another post; the third falls through, sets jumpMid and resets the count.
				if (!hasAllPowers && hookshotCharges < maxShotDashes)
				{
					SetState(AIState.PrepDash);
					break;
				}
				else if (hasAllPowers && missileCooldown <= 0.0f)
				{
					doBigBombPhase = true;
				}
				else
				{
					jumpMid = true;
				}
				hookshotCharges = 0;
				// A dot above -0.2 means pDiffN is not close to opposite the boss's forward; with
				// the player also in range it slashes, otherwise it ends the hookshot animations
				// and waits two seconds in Teleport before deciding again.
				if (Vector3.Dot(transform.forward, pDiffN) > -0.2f && pDiff.magnitude < attackRange)
				{
					SetState(AIState.Slash);
				}
				else
				{
					anim.SetTrigger("end_hookshot");
					anim.SetBool("hookshot", false);
					anim.SetBool("hookshot_fire", false);
					stateTimer = 2.0f;
					SetState(AIState.Teleport);
				}
			}
			break;
		case AIState.PrepDash:
			movement.Decelerate(2.0f);
			if (canAim > 0.0f)
			{
				movement.UpdateRotation(Time.fixedDeltaTime * 5.0f * canAim, -dashVector.normalized);
			}

			// The chain only extends after Anim_StartDash sets canShootHookshot; hookshotTween
			// reaches 1 in 0.2 seconds, the connect sound plays once as it crosses 1, and the
			// following step starts the Dash.
			if (canShootHookshot)
			{
				chain.enabled = true;
				chain.SetPosition(1, bombSpawnTransform.position);
				if (hookshotTween < 1.0f)
				{
					hookshotTween += Time.fixedDeltaTime / 0.2f;
					if (hookshotTween >= 1.0f)
					{
						SoundEngine.Event("ServantHookshotConnect", gameObject);
					}
				}
				else
				{
					SoundEngine.Event("ServantHookshotDash", gameObject);
					anim.SetTrigger("hookshot_fire");
					SetState(AIState.Dash);
				}
				dashEnd = Vector3.Lerp(bombSpawnTransform.position, getTargetHookshotPos(), hookshotTween);
				chain.SetPosition(0, dashEnd);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Runs after animation so spawnBombsPos holds the current position of the spawn transform for
	/// fireMissile and spawnFireball.
	/// </summary>
	void LateUpdate()
	{
		spawnBombsPos = bombSpawnTransform.position;
		if (GetState() == AIState.Jump)
		{
			updateJump();
		}
		else if (GetState() == AIState.Dash)
		{
			temp = transform.position;
			temp.y = dashStart.y;
			transform.position = temp;
		}
	}

	/// <summary>
	/// While tuningSpeedLockTimer runs the player stays slowed; afterwards speed recovers at 1/0.75
	/// per second, so 0.25 climbs back to 1.0 in about 0.56 seconds.
	/// </summary>
	void updateTuningSpeedLock()
	{
		if (tuningSpeedLockTimer > 0.0f)
		{
			tuningSpeedLockTimer -= Time.fixedDeltaTime;
		}
		else if (PlayerGlobal.instance.speedMultiplier < 1.0f)
		{
			PlayerGlobal.instance.speedMultiplier += Time.fixedDeltaTime / 0.75f;
			if (PlayerGlobal.instance.speedMultiplier > 1.0f)
			{
				PlayerGlobal.instance.speedMultiplier = 1.0f;
			}
		}
		// If the silence effect is no longer locked, full speed is restored at once and the lock
		// timer cleared.
		if (silenceEffect != null && !silenceEffect.IsLocked())
		{
			silenceEffect = null;
			PlayerGlobal.instance.speedMultiplier = 1.0f;
			tuningSpeedLockTimer = 0.0f;
		}
		// Once the player is back to 0.8 speed, the effect is unlocked and released; from 0.25
		// this takes about 0.41 seconds after the lock timer ends.
		if (silenceEffect != null && PlayerGlobal.instance.speedMultiplier >= 0.8f)
		{
			silenceEffect.Unlock();
			silenceEffect = null;
		}
	}
	/// <summary>
	/// Entry setup below runs only when the base class accepts the change; the guard keeps the boss
	/// in Throw, except for death, until missileCount reaches maxMissileCount.
	/// </summary>
	public override bool SetState(AIState newState)
	{
		if (newState != AIState.Dead && GetState() == AIState.Throw && missileCount < maxMissileCount)
		{
			return false;
		}
		bool result = base.SetState(newState);
		Debug.Log("SetState: " + newState);
		if (result)
		{
			Debug.Log("SET STATE: " + newState);
			switch (newState)
			{
			case AIState.Dead:
				stateTimer = 2.5f;
				cullAtRange = false;
				break;
			case AIState.Chase:
				stateTimer = 2.0f;
				movement.SetShouldUpdateRotation(true);
				break;
			case AIState.Slash:
				hookshotCharges = 0;
				anim.SetTrigger("spin");
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				SoundEngine.Event("ServantSwipe", gameObject);
				break;
			case AIState.Slam:
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				anim.SetTrigger("slam");
				canAim = 1.0f;
				break;
			case AIState.Interrupt:
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				anim.SetTrigger("tune_slam");
				tuningCooldown = 16.0f;
				break;
			case AIState.SlamLeft:
				anim.SetTrigger("thrust");
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				break;
			case AIState.DecideAttack:
				hookshotCharges = 0;
				decideAttack();
				break;
			case AIState.BirthChild:
				stateTimer = 4.0f;
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				anim.SetTrigger("start_fireball");
				break;
			// The volley count is reset here and the first missile waits one second, set by
			// shootMissiles.
			case AIState.Throw:
				anim.SetBool("end_missiles", false);
				canAim = 1.0f;
				missileCount = 0;
				missileCooldown = 12.0f;
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				shootMissiles();
				break;
			case AIState.Jump:
				movement.AbsorbCurrentAngle();
				anim.SetTrigger("jump");
				jumpTween = 0.0f;
				startJump = transform.position;
				// The landing point is fixed at the moment of jumping: midPos when asked for or
				// when the player is off the ground, otherwise where the player stands now.
				if (jumpMid || !PlayerGlobal.instance.IsOnGround())
				{
					endJump = midPos.position;
				}
				else
				{
					endJump = PlayerGlobal.instance.transform.position;
				}
				jumpMid = false;
				jumpCooldown = 4.0f;
				SoundEngine.Event("ServantJump", gameObject);
				break;
			// animLocked blocks the arrow-triggered jump until the dash lands; dashVector is
			// computed here so PrepDash can turn against it before the chain is fired.
			case AIState.PrepDash:
				canShootHookshot = false;
				decideHookshotPost();
				animLocked = true;
				canAim = 1.5f;
				hookshotCooldown = 8.0f;
				anim.SetTrigger("hookshot");
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				dashVector = getTargetHookshotPos() - transform.position;
				hookshotTween = 0.0f;
				SoundEngine.Event("ServantReleaseHookshotSpecial", gameObject);
				break;
			case AIState.Dash:
				// Walls are switched off for the dash and switched back on by Anim_EndDash or
				// OnDeath.
				if (invisibleWalls)
				{
					invisibleWalls.SetActive(false);
				}
				if (hasAllPowers)
				{
					hookshotCooldown = 14.0f;
				}
				canAim = 0.0f;
				movement.SetShouldUpdateRotation(false);
				pathfinder.StopMovement();
				dashStart = transform.position;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// Keeps the post's horizontal position but sets the height 3 above midPos, using the shared
	/// temphook field.
	/// </summary>
	Vector3 getTargetHookshotPos()
	{
		temphook = targetHookshotPost.position;
		temphook.y = midPos.position.y + 3.0f;
		return temphook;
	}

	/// <summary>
	/// Raises the limits from current health, then picks the next state. For example at 60% health
	/// without all powers, phase2 is false and two fireballs are allowed, so with fire unlocked and
	/// one fireball alive it enters BirthChild; limits raised here are never lowered.
	/// </summary>
	void decideAttack()
	{
		float hpToUse = damageable.GetCurrentHealthPercent();
		phase2 = hpToUse < 0.5f;
		if (hasAllPowers)
		{
			maxShotDashes = 1;
			if (hpToUse < 0.25f)
			{
				maxFireballCount = 2;
			}
		}
		else
		{
			if (phase2)
			{
				maxShotDashes = 6;
				dashSpeed = 150.0f;
			}
			if (hpToUse < 0.35f)
			{
				maxFireballCount = 3;
			}
			else if (hpToUse < 0.65f)
			{
				maxFireballCount = 2;
			}
		}
		// Fireball spawning comes first, once health is below 90%; otherwise all-powers mode
		// hookshots or chases, and the normal mode throws missiles in phase 2 or chases.
		if (hpToUse < 0.9f && hasFire && theFireballs.Count < maxFireballCount)
		{
			SetState(AIState.BirthChild);
		}
		else if (hasAllPowers)
		{
			if (hasBombs && hasHookshot && hookshotCooldown <= 0.0f)
			{
				SetState(AIState.PrepDash);
			}
			else
			{
				SetState(AIState.Chase);
			}
		}
		else if (hasBombs && phase2 && missileCooldown <= 0.0f)
		{
			SetState(AIState.Throw);
		} else
		{
			SetState(AIState.Chase);
		}
	}

	/// <summary>
	/// Attack checks run in order: slam when close, tuning slam when beyond twice attackRange with
	/// its cooldown done, then a hookshot when it is off cooldown.
	/// </summary>
	void updateChase()
	{
		pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2.0f);
		if (pDiff.magnitude < attackRange)
		{
			SetState(AIState.Slam);
		}
		else if (tuningCooldown <= 0.0f && pDiff.magnitude > attackRange * 2.0f)
		{
			SetState(AIState.Interrupt);
		}
		else if (hasHookshot && hookshotCooldown <= 0.0f)
		{
			SetState(AIState.PrepDash);
		}
	}
	/// <summary>
	/// Touching the player only does damage while in the Dash state.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (GetState() == AIState.Dash && collision.gameObject.CompareTag("Player"))
		{
			DamageablePlayer dp = collision.gameObject.GetComponent<DamageablePlayer>();
			if (dp)
			{
				dp.ReceiveDamage(1, 1.0f, transform.position, collision.contacts[0].point, Damageable.DamageType.Standard, 1.0f);
			}
			Debug.Log("DMG HIT");
		}
	}
	/// <summary>
	/// SetState(Dead) passes the Throw guard, so death works mid-volley; all fireballs are
	/// destroyed and the list cleared, and a soul reward is granted only if an Inventory instance
	/// exists.
	/// </summary>
	public void OnDeath()
	{
		if (invisibleWalls)
		{
			invisibleWalls.SetActive(true);
		}
		Debug.Log("Die");
		SetState(AIState.Dead);
		anim.SetBool("dead", true);
		movement.Stop();
		pathfinder.StopMovement();
		if (headFireParticles)
		{
			headFireParticles.Stop();
		}
		if (weaponParticles)
		{
			weaponParticles.Stop();
		}
		ScreenFade.instance.SetColor(Color.white, false);
		ScreenFade.instance.FadeIn(1.0f, true, null);
		for (int i = 0; i < theFireballs.Count; i++)
		{
			Debug.Log("Destroy fireball");
			Destroy(theFireballs[i].gameObject);
		}
		theFireballs.Clear();
		ScreenFade.instance.fadeColor = mainColor;
		ScreenFade.instance.fadeColor.a = 0.4f;
		ScreenFade.instance.FadeIn(1.0f, true, fadeCurve);
		if (Inventory.instance)
		{
			Inventory.GainSoul(100);
		}
	}

	float jumpTween;
	Vector3 startJump;
	Vector3 endJump;
	int hookIndex;
	public LayerMask homingLayer;
	public AnimationCurve fadeCurve;
	/// <summary>
	/// Only moves after Anim_JumpInAir sets inAir; the tween covers the jump in 0.8 seconds, and
	/// Vector3.Lerp clamps it so overshooting 1 lands exactly on endJump.
	/// </summary>
	void updateJump()
	{
		if (inAir)
		{
			if (jumpTween < 1.0f)
			{
				jumpTween += Time.deltaTime / 0.8f;
				transform.position = Vector3.Lerp(startJump, endJump, jumpTween);
				movement.UpdateRotation(Time.deltaTime * 15.0f, (startJump - endJump).normalized);
			}
		}
	}

	void decideHookshotPost()
	{
		// With all powers it takes the second closest post; otherwise it tries a homing search
		// from the boss toward the player and falls back to the posts in round-robin order.
		if (hasAllPowers)
		{
			targetHookshotPost = getSecondClosestPost(transform.position);
			if (targetHookshotPost)
			{
				Debug.Log("Pink: " + targetHookshotPost.name);
			}
			else
			{
				Debug.Log("Pink - failed to find hookshotpost");
			}
		}
		else
		{
			Vector3 startPos = transform.position;
			Vector3 dir = PlayerGlobal.instance.transform.position - startPos;
			Damageable homer = GameTools.GetHomingObject(startPos, dir.normalized, homingLayer, 90.0f, 100.0f);
			if (homer)
			{
				Debug.Log("HOMING WORKED");
				targetHookshotPost = homer.transform;
			}
			else
			{
				Debug.Log("HOMING FAILED");
				targetHookshotPost = hookshotPosts[hookIndex];
			}
			// hookIndex advances even when homing succeeds, so the fallback order keeps moving.
			hookIndex++;
			if (hookIndex >= hookshotPosts.Length)
			{
				hookIndex = 0;
			}
		}
	}

	/// <summary>
	/// Two passes: the first finds the closest post, the second the closest of the rest; with
	/// distances 3, 5 and 9 it returns the post at 5. With fewer than two posts it returns null.
	/// </summary>
	Transform getSecondClosestPost(Vector3 startPos)
	{
		Transform closest = null;
		Transform last = null;
		float dist = 9999.0f;
		for (int i = 0; i < hookshotPosts.Length; i++)
		{
			float testDist = Vector3.Distance(startPos, hookshotPosts[i].position);
			if (testDist < dist)
			{
				dist = testDist;
				closest = hookshotPosts[i];
			}
		}
		dist = 9999.0f;
		for (int i = 0; i < hookshotPosts.Length; i++)
		{
			if (hookshotPosts[i] != closest)
			{
				float testDist = Vector3.Distance(startPos, hookshotPosts[i].position);
				if (testDist < dist)
				{
					dist = testDist;
					last = hookshotPosts[i];
				}
			}
		}
		return last;
	}

	/// <summary>
	/// Flags are only ever switched on, at 90%, 70% and 50% health.
	/// </summary>
	void updateAllPowers()
	{
		float hpToUse = damageable.GetCurrentHealthPercent();
		if (hpToUse < 0.9f)
		{
			hasBombs = true;
		}
		if (hpToUse < 0.7f)
		{
			hasFire = true;
		}
		if (hpToUse < 0.5f)
		{
			hasHookshot = true;
		}
	}

	float tuningSpeedLockTimer;
	SilenceEffect silenceEffect;

	/// <summary>
	/// Slows the player to a quarter speed for 3.5 seconds and keeps the spawned SilenceEffect so
	/// updateTuningSpeedLock can end the slow early or release it.
	/// </summary>
	public void Anim_TuningSlamImpact()
	{
		ScreenFade.instance.fadeColor = mainColor;
		ScreenFade.instance.fadeColor.a = 0.4f;
		ScreenFade.instance.FadeIn(1.0f, true, fadeCurve);
		Instantiate(slamImpactTunedPrefab, weaponImpactPos.position, Quaternion.identity);
		PlayerGlobal.instance.speedMultiplier = 0.25f;
		tuningSpeedLockTimer = 3.5f;
		GameObject silFX = Instantiate(silenceEffectPrefab, transform.position, Quaternion.identity);
		if (silFX)
		{
			silenceEffect = silFX.GetComponent<SilenceEffect>();
			if (silenceEffect)
			{
				silenceEffect.color = mainColor;
			}
		}
		SoundEngine.Event("ServantTuningForkSlam", gameObject);
	}

	public SlashRing slashSlam;
	public SlashRing slash180;
	public SlashRing slashThrust;
	public BoxCollider thrustCollider;
	bool side;
	/// <summary>
	/// Also reached from Anim_JumpLand. A dot above -0.2 leads to Slash; otherwise a thrust within
	/// 1.5 times attackRange; beyond that the state is left unchanged.
	/// </summary>
	public void Anim_NormalSlamImpact()
	{
		movement.AbsorbCurrentAngle();
		ScreenShake.ShakeXY(8, 20.0f, 8);
		slashSlam.Trigger(1.0f);
		canAim = 0.0f;
		float dot = Vector3.Dot(transform.forward, pDiffN);
		Debug.Log("Dot: " + dot);
		if (dot > -0.2f)
		{
			SetState(AIState.Slash);
		}
		else if (pDiff.magnitude < attackRange * 1.5f)
		{
			SetState(AIState.SlamLeft);
		}
		Instantiate(slamImpactPrefab, weaponImpactPos.position, Quaternion.identity);
		SoundEngine.Event("ServantSlam", gameObject);
	}

	/// <summary>
	/// Skipped when the impact already chose Slash; a bomb follows unless a hookshot was started,
	/// and shootBomb itself skips it if DecideAttack chose Throw.
	/// </summary>
	public void Anim_FinishSlam()
	{
		animLocked = false;
		if (GetState() != AIState.Slash)
		{
			if (hasHookshot && hookshotCooldown <= 0.0f) {
				SetState(AIState.PrepDash);
			} else {
				SetState(AIState.DecideAttack);
			}
			if (hasBombs && GetState() != AIState.PrepDash)
			{
				shootBomb();
			}
		}
	}

	/// <summary>
	/// Pending requests win in order: jump to the middle, big bomb phase, tuning slam, hookshot,
	/// then a fresh decision.
	/// </summary>
	public void Anim_FinishSlash()
	{
		animLocked = false;
		if (jumpMid)
		{
			SetState(AIState.Jump);
		}
		else if (doBigBombPhase)
		{
			doBigBombPhase = false;
			SetState(AIState.Throw);
		}
		else if (tuningCooldown <= 0.0f)
		{
			SetState(AIState.Interrupt);
		}
		else if (hasHookshot && hookshotCooldown <= 0.0f)
		{
			SetState(AIState.PrepDash);
		}
		else
		{
			SetState(AIState.DecideAttack);
		}
	}

	public GameObject missilePrefab;
	int missileCount;
	float missileTimer;
	/// <summary>
	/// Each slash collider casts separately, 0.1 units along the boss's forward, and damages any
	/// collider tagged Player that it hits.
	/// </summary>
	public void Anim_Slash180()
	{
		slash180.Trigger(1.0f);
		movement.AbsorbCurrentAngle();
		for (int i = 0; i < slashColliders.Length; i++)
		{
			RaycastHit[] hits = Physics.SphereCastAll(slashColliders[i].transform.position, slashColliders[i].radius, transform.forward, 0.1f);
			for (int h = 0; h < hits.Length; h++)
			{
				if (hits[h].collider.CompareTag("Player"))
				{
					Damageable dmg = hits[h].collider.gameObject.GetComponent<Damageable>();
					if (dmg)
					{
						dmg.ReceiveDamage(1.0f, 0.5f, transform.position, slashColliders[i].transform.position, Damageable.DamageType.Standard, 2.0f);
					}
				}
			}
		}
		if (hasFire && shotsFired < maxFireballCount)
		{
			shootFireBall();
		}
	}

	public void Anim_StartThrust()
	{
		canAim = 1.0f;
		SoundEngine.Event("ServantThrust", gameObject);
	}

	public void Anim_SlashThrust()
	{
		slashThrust.Trigger(1.0f);
		if (thrustCollider)
		{
			// Tests a point one unit above the player's origin against the world-space bounds of
			// the thrust box.
			if (thrustCollider.bounds.Contains(PlayerGlobal.instance.transform.position + Vector3.up))
			{
				Damageable dmg = PlayerGlobal.instance.GetComponent<Damageable>();
				if (dmg)
				{
					dmg.ReceiveDamage(1.0f, 0.5f, transform.position, thrustCollider.transform.position, Damageable.DamageType.Standard, 2.0f);
				}
			}
		}
	}

	Vector3 temp;
	Vector3 spawnBombsPos;
	Vector3 temphook;
	/// <summary>
	/// Fires a missile aimed straight at the player, except during BirthChild.
	/// </summary>
	public void Anim_ShootBomb()
	{
		if (GetState() != AIState.BirthChild)
		{
			if (headFireParticles)
			{
				headFireParticles.Play();
			}

			if (hasBombs)
			{
				fireMissile();
			}
		}
	}

	bool phase2;
	float deadTween;
	public UpgraderSoul upgradeSoul;
	public void Anim_ShootFire()
	{
		if (headFireParticles)
		{
			headFireParticles.Play();
		}
		// A fireball is only spawned below the cap; the decision to move on is made either way.
		if (hasFire && theFireballs.Count < maxFireballCount)
		{
			spawnFireball();
		}
		ScreenShake.ShakeXY(4, 12.0f, 6);
		SetState(AIState.DecideAttack);
	}

	/// <summary>
	/// camFocus must exist when upgradeSoul is set, since both are reparented to midPos here.
	/// </summary>
	public void Anim_DeadFall()
	{
		ScreenShake.ShakeXY(4, 10.0f, 8);
		if (upgradeSoul)
		{
			camFocus.transform.SetParent(midPos.transform);
			upgradeSoul.transform.SetParent(midPos.transform);
			upgradeSoul.SetCam(camFocus);
			upgradeSoul.SetMidPoint(midPos);
			upgradeSoul.gameObject.SetActive(true);
		}
	}

	bool inAir;
	public void Anim_JumpInAir()
	{
		anim.SetBool("slash", false);
		anim.SetBool("slam", false);
		anim.SetBool("thrust", false);
		inAir = true;
		// The boss sits on the Corpses layer while airborne; Anim_JumpLand restores the Enemy
		// layer.
		gameObject.layer = LayerMask.NameToLayer("Corpses");
	}

	public void Anim_JumpLand()
	{
		inAir = false;
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		Anim_NormalSlamImpact();
	}

	public void Anim_Lock()
	{
		animLocked = true;
	}

	public void Anim_UnLock()
	{
		animLocked = false;
	}

	public void Anim_LockInDash()
	{
		dashEnd = PlayerGlobal.instance.transform.position;
	}

	public void Anim_StartDash()
	{
		canShootHookshot = true;
	}

	bool animLocked;
	bool canShootHookshot;
	/// <summary>
	/// Re-enables the walls switched off when the dash began, then follows the same pending
	/// requests as a finished slash.
	/// </summary>
	public void Anim_EndDash()
	{
		if (invisibleWalls)
		{
			invisibleWalls.SetActive(true);
		}
		if (jumpMid)
		{
			SetState(AIState.Jump);
		}
		else if (doBigBombPhase)
		{
			doBigBombPhase = false;
			SetState(AIState.Throw);
		}
		else
		{
			SetState(AIState.DecideAttack);
		}
	}

	/// <summary>
	/// The first missile fires one second after this, counted down in updateShootMissiles.
	/// </summary>
	void shootMissiles()
	{
		anim.SetTrigger("start_missiles");
		missileCount = 0;
		missileTimer = 1.0f;
	}

	/// <summary>
	/// Adds the interval to the possibly negative timer, so overshoot carries over. With 24
	/// missiles at 0.15 seconds, the last fires about 4.45 seconds after the volley starts, on the
	/// same step that ends Throw.
	/// </summary>
	void updateShootMissiles()
	{
		if (missileTimer <= 0.0f)
		{
			missileCount++;
			int maxMissiles = maxMissileCount;
			if (missileCount >= maxMissiles)
			{
				anim.SetTrigger("end_missiles");
				if (hasAllPowers)
				{
					jumpMid = true;
					SetState(AIState.Jump);
				}
				else
				{
					SetState(AIState.DecideAttack);
				}
			}
			missileTimer += timeBetweenMissiles;
			// Toggled before firing, so volley missiles alternate between the two node queries in
			// fireMissile.
			side = !side;
			fireMissile(false);
		}
		else
		{
			missileTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// The target is the player's position at the boss's height; volley missiles try a nearby node
	/// first and fall back to that point when none is found.
	/// </summary>
	void fireMissile(bool direct = true)
	{
		Debug.Log("FIRE MISSILE");
		RedeemerMissile missile = Instantiate(missilePrefab, spawnBombsPos, Quaternion.identity).GetComponent<RedeemerMissile>();
		GameNode node = null;
		Vector3 p = PlayerGlobal.instance.transform.position;
		p.y = transform.position.y;
		if (!direct)
		{
			if (side)
			{
				node = GameNode.GrabNode(p, 8.0f, false);
			}
			else
			{
				node = GameNode.GrabClosestNode(p, 8.0f);
			}
		}
		Vector3 target;
		if (node != null)
		{
			target = node.GetPosition();
		}
		else
		{
			target = p;
		}
		if (missile)
		{
			missile.ThrowAt(target);
		}
		SoundEngine.Event("ServantReleaseBombSpecial", gameObject);
	}

	void spawnFireball()
	{
		SilentFireball fire = Instantiate(fireballPrefab, spawnBombsPos, Quaternion.identity).GetComponent<SilentFireball>();
		Vector3 p = PlayerGlobal.instance.transform.position;
		p.y = transform.position.y;
		if (fire)
		{
			theFireballs.Add(fire);
			// The radius grows with the cap: a cap of 3 adds 4 units. The fireball is thrown to
			// that distance from the boss toward the player, then every orbit angle is recomputed.
			fire.orbitRadius += ((float)maxFireballCount - 1) * 2.0f;
			Vector3 target = transform.position + (p - transform.position).normalized * fire.orbitRadius;
			fire.ThrowAt(target);
			fire.orbit = transform;
			fire.masterServant = this;
			calcFireOrbitAngles();
		}
		SoundEngine.Event("ServantReleaseFireSpecial", gameObject);
	}

	/// <summary>
	/// Spaces fireballs evenly: three get 0, 120 and 240 degrees, and a single one gets 360, which
	/// is wrapped to 0.
	/// </summary>
	void calcFireOrbitAngles()
	{
		float ang = (float)theFireballs.Count;
		float angles = 360.0f / ang;
		if (angles >= 360.0f)
		{
			angles -= 360.0f;
		}
		for (int i = 0; i < theFireballs.Count; i++)
		{
			theFireballs[i].orbitAngle = angles * (float)i;
		}
	}

	[HideInInspector]
	public float fireballAngle;
}
