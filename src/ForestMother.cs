/*
 * Drives a boss fight as a state machine. FixedUpdate ticks shared timers and runs the current
 * AIState, and SetState applies each state's entry effects. Animation events relayed from a child
 * receiver (OffFloor, Land, VineSlamImpact, ShootSpore and others) push the cycle forward. A cycle
 * runs from timed vine slams, through a slow spinning vine sweep, a dash that bounces off walls
 * and a return to the centre, to a raised defend phase that fires spores until two vine breaks
 * drop it back to slamming. Several methods index vines 0 to 3 directly. On death the state is
 * frozen, the kill is saved and the object switches itself off in the next LateUpdate.
 */
#pragma warning disable IDE0051, IDE0090, IDE0001, IDE1006

using RootMotion.FinalIK;
using UnityEngine;

public class ForestMother : AI_Brain
{
	public Transform upperRoot;

	public ParticleSystem[] baseParticles;

	public GameObject sporePrefab;

	private int shotCount;

	private CameraFocusObject camFocus;

	private ObjectRing leafRing;

	private Vector3 pDiff;

	/// <summary>
	/// Slams done in the current SlamLeft round. It is reset on entering SlamLeft and read by
	/// slam() and VineSlamImpact to pick sounds.
	/// </summary>
	private int slamCount;

	/// <summary>
	/// Flips on every slam and picks the vine pair (1 and 2, or 0 and 3) that gets the slam
	/// triggers and, in StartSlamDamage, deals damage.
	/// </summary>
	private bool slamAlt;

	private AILookAtIK ikLook;

	private FlowerBase flowerBase;

	private Collider mainCollider;

	public DamageableVine[] vines;

	/// <summary>
	/// Completed slam rounds since the last PrepDash; the second round sends SlamRight into
	/// JumpSlam.
	/// </summary>
	private int bigSlamCount;

	private BaseKey engageKey;

	public BaseKey musicStarted;

	private bool isEngaged;

	/// <summary>
	/// Blocks repeat stop sounds for one second after stopRotate plays one.
	/// </summary>
	private float stopRotateTimer;

	public float timeBetweenSlams = 0.5f;

	public int maxSlams = 8;

	public float timeBetweenShots = 2f;

	private Vector3 dashVector;

	private bool lessThanHalfHP;

	private Vector3 tempV;

	private Vector3 shootPos;

	private float angle;

	/// <summary>
	/// Boss-minus-player offset captured at death, so the upper body keeps a fixed heading
	/// afterwards.
	/// </summary>
	private Vector3 pDeathPoint;

	/// <summary>
	/// Flipped by each accepted VineSlamImpact, separately from slamAlt, to alternate which vine
	/// pair bursts particles.
	/// </summary>
	private bool slamAltVisual;

	private Vector3 tempVel;

	public Transform centre;

	/// <summary>
	/// Wall bounces in the current dash; the fourth accepted hit ends the dash.
	/// </summary>
	private int hitWallCount;

	private float hitWallTimer;

	private bool vineBroken;

	public Cutscene deathCutscene;

	public GameObject endDoor;

	private bool deactivateThis;

	/// <summary>
	/// Cooldown shared by VineSlamImpact and ShootSpore, so repeats of either event within 0.1
	/// seconds are ignored.
	/// </summary>
	private float slamTimer;

	/// <summary>
	/// Set through VinesDown by the animation while the vines are on the ground during JumpSlam.
	/// </summary>
	private bool vinesDown;

	private bool startedVines;

	/// <summary>
	/// Delay before the slow spin starts once the flower has come to rest.
	/// </summary>
	private float vineTimer;

	/// <summary>
	/// Seconds spent at near full spin speed in JumpSlam; reaching five ends the sweep.
	/// </summary>
	private float vineTimer2;

	/// <summary>
	/// flowerBase acceleration time saved on entering JumpSlam and restored when the slow spin
	/// starts or DecideAttack begins.
	/// </summary>
	private float oldAccelTime;

	public Transform shootBone;

	protected override void Start()
	{
		base.Start();
		leafRing = GetComponentInChildren<ObjectRing>();
		ikLook = GetComponentInChildren<AILookAtIK>();
		flowerBase = GetComponentInChildren<FlowerBase>();
		// The movement controller is told not to rotate; facing comes from lookInDirection turning
		// upperRoot.
		control.SetShouldUpdateRotation(updateRotation: false);
		mainCollider = GetComponent<Collider>();
		camFocus = GetComponentInChildren<CameraFocusObject>();
		engageKey = GetComponent<BaseKey>();
		// A saved kill key means the fight is over: the boss switches off and the end door is
		// shown.
		if (GameSave.GetSaveData().IsKeyUnlocked("bosskill_forestmother"))
		{
			base.gameObject.SetActive(value: false);
			if (endDoor)
			{
				endDoor.SetActive(value: true);
			}
		}
		// Damage stays off until the Idle state first sees the player.
		damageable.enabled = false;
		damageable.ResetCracks();
	}

	private void engageFight()
	{
		if (!isEngaged)
		{
			isEngaged = true;
			// Music starts only when there is no musicStarted key or that key is still locked.
			if (musicStarted == null || musicStarted.IsLocked())
			{
				SoundEngine.Event("PlantBossMusicStart", base.gameObject);
			}
		}
	}

	private void FixedUpdate()
	{
		// Boss-minus-player offset, reused by LateUpdate to set facing.
		pDiff = base.transform.position - PlayerGlobal.instance.transform.position;
		// Every timer counts down by fixed steps and can dip slightly below zero, which is why
		// states test for <= 0.
		if (slamTimer > 0f)
		{
			slamTimer -= Time.fixedDeltaTime;
		}
		if (stateTimer > 0f)
		{
			stateTimer -= Time.fixedDeltaTime;
		}
		if (stopRotateTimer > 0f)
		{
			stopRotateTimer -= Time.fixedDeltaTime;
		}
		if (hitWallTimer > 0f)
		{
			hitWallTimer -= Time.fixedDeltaTime;
		}
		ikLook.LookAt(PlayerGlobal.instance.transform.position, 1f);
		if (IsAlive())
		{
			if (isEngaged)
			{
				// While engaged, the camera pull rises 0.1 per second up to the 0.4 cap, reached
				// after four seconds from zero. After death it falls 0.2 per second to zero.
				camFocus.strength += Time.fixedDeltaTime * 0.1f;
			}
			if (camFocus.strength > 0.4f)
			{
				camFocus.strength = 0.4f;
			}
		}
		else
		{
			camFocus.strength -= Time.fixedDeltaTime * 0.2f;
			if (camFocus.strength < 0f)
			{
				camFocus.strength = 0f;
			}
		}
		switch (GetState())
		{
		case AIState.Idle:
			// First sight of the player starts the fight: slamming begins, damage is accepted and
			// the engage key is unlocked.
			if (CanSeePlayer(fov, false))
			{
				SetState(AIState.SlamLeft);
				engageFight();
				damageable.enabled = true;
				if (engageKey)
				{
					engageKey.Unlock();
				}
			}
			break;
		case AIState.DecideAttack:
			if (stateTimer <= 0f)
			{
				SetState(AIState.PrepDash);
			}
			break;
		case AIState.PrepAttack:
			updatePrepAttack();
			break;
		case AIState.SlamLeft:
			if (stateTimer <= 0f)
			{
				slam();
			}
			break;
		case AIState.SlamRight:
			if (stateTimer <= 0f)
			{
				bigSlamCount++;
				if (bigSlamCount > 1)
				{
					SetState(AIState.JumpSlam);
				}
				else
				{
					SetState(AIState.SlamLeft);
				}
			}
			break;
		case AIState.JumpSlam:
			// When vineTimer runs out, the slow spin starts with the saved acceleration restored,
			// and every vine deals damage.
			if (vineTimer > 0f)
			{
				vineTimer -= Time.fixedDeltaTime;
				if (vineTimer <= 0f)
				{
					flowerBase.StartSlowSpin();
					flowerBase.accelTime = oldAccelTime;
					anim.SetTrigger("slowspin");
					for (int j = 0; j < vines.Length; j++)
					{
						vines[j].SetDoDamage(state: true);
					}
				}
			}
			// At 95 percent speed or more, vineTimer2 accumulates, and five seconds there ends the
			// sweep in DecideAttack.
			if (flowerBase.GetSpeed() >= 0.95f)
			{
				vineTimer2 += Time.fixedDeltaTime;
				if (vineTimer2 >= 5f)
				{
					stopRotate();
					SetState(AIState.DecideAttack);
				}
			}
			if (vinesDown && flowerBase.GetSpeed() > 0.2f)
			{
				// Shake and particles scale with spin speed; for example, speed 1 gives shake 3
				// and particle amount 0.2.
				ScreenShake.Shake(flowerBase.GetSpeed() * 3f, 4, 0f, null);
				for (int i = 0; i < vines.Length; i++)
				{
					vines[i].BurstParticles(flowerBase.GetSpeed() * 0.2f);
				}
			}
			// Once the EndSpin from entering JumpSlam has brought the flower to rest with the
			// vines down, the 0.2 second delay is armed once.
			if (vinesDown && flowerBase.GetSpeed() <= 0.01f && !startedVines)
			{
				startedVines = true;
				vineTimer = 0.2f;
			}
			break;
		case AIState.PrepDash:
			// Particle count grows from 0 to 4 as the one-second timer runs down; with 0.5 seconds
			// left it is (int)2 = 2.
			emitParticles((int)((1f - stateTimer) * 4f));
			if (stateTimer <= 0f)
			{
				SetState(AIState.Dash);
			}
			break;
		case AIState.Dash:
			updateDash();
			break;
		case AIState.BackStep:
			if (stateTimer <= 0f)
			{
				anim.SetTrigger("lift");
				SetState(AIState.BeingBorn);
			}
			// Velocity is damped by 10 percent each step through the 3.5 second wait. Then the
			// lift animation plays, and BeingBorn waits for its events.
			body.velocity *= 0.9f;
			break;
		case AIState.Defend:
			// Shoots every timeBetweenShots seconds, the first after half that. After one vine
			// breaks, shooting stops.
			if (stateTimer < 0f && !vineBroken)
			{
				stateTimer = timeBetweenShots;
				anim.SetTrigger("shoot");
			}
			break;
		}
	}

	public override bool SetState(AIState newState)
	{
		// Dead is final: no later state change goes through.
		if (GetState() == AIState.Dead)
		{
			return false;
		}
		bool changed = base.SetState(newState);
		if (changed)
		{
			// Leaving JumpSlam turns vine damage off, whatever the next state.
			if (oldState == AIState.JumpSlam)
			{
				for (int i = 0; i < vines.Length; i++)
				{
					vines[i].SetDoDamage(state: false);
				}
			}
			Debug.Log("STATE: " + newState + " FROM: " + oldState);
			switch (newState)
			{
			case AIState.Defend:
				// While raised, the body is held still with its collider off; the second VineBroke
				// undoes this.
				body.isKinematic = true;
				mainCollider.enabled = false;
				stateTimer = timeBetweenShots * 0.5f;
				break;
			case AIState.SlamLeft:
				slamCount = 0;
				anim.SetTrigger("startspin");
				// Three seconds of spin-up pass before the first slam.
				stateTimer = 3f;
				break;
			case AIState.SlamRight:
				anim.SetTrigger("endspin");
				stateTimer = 1f;
				break;
			case AIState.JumpSlam:
				anim.SetTrigger("slam_slow");
				oldAccelTime = flowerBase.accelTime;
				// A short 0.25 acceleration time makes this EndSpin stop the flower quickly.
				flowerBase.accelTime = 0.25f;
				flowerBase.EndSpin();
				startedVines = false;
				break;
			case AIState.PrepDash:
				bigSlamCount = 0;
				control.slowDownMultiplier = 0.97f;
				anim.SetTrigger("hyper");
				stateTimer = 1f;
				break;
			case AIState.DecideAttack:
				flowerBase.accelTime = oldAccelTime;
				anim.SetTrigger("endspin");
				flowerBase.EndSpin();
				for (int i = 0; i < vines.Length; i++)
				{
					vines[i].SetDoDamage(state: false);
				}
				stateTimer = 1f;
				break;
			case AIState.Dash:
				stateTimer = 0f;
				// Initial direction runs from the player toward the boss; updateDash and hitWall
				// may replace it.
				dashVector = -(PlayerGlobal.instance.transform.position - base.transform.position).normalized;
				break;
			case AIState.PrepAttack:
				control.slowDownMultiplier = 0.88f;
				control.SetVelocity(Vector3.zero);
				stateTimer = 1.5f;
				break;
			case AIState.BackStep:
				stateTimer = 3.5f;
				break;
			}
		}
		return changed;
	}

	private void stopRotate()
	{
		// Plays the stop sound at most once per second.
		if (!(stopRotateTimer > 0f))
		{
			stopRotateTimer = 1f;
			SoundEngine.Event("PlantBossRotateAttackStop", base.gameObject);
		}
	}

	private void emitParticles(int count = 30)
	{
		for (int i = 0; i < baseParticles.Length; i++)
		{
			baseParticles[i].Emit(count);
		}
	}

	private void updateDash()
	{
		if (PlayerGlobal.instance)
		{
			// Direction is recomputed when it is nearly zero or when its vertical part outweighs
			// both horizontal parts together; for example, (0.1, 0.9, 0.1) is recomputed because
			// 0.9 > 0.2.
			if (dashVector.magnitude < 0.1f || Mathf.Abs(dashVector.y) > Mathf.Abs(dashVector.x) + Mathf.Abs(dashVector.z))
			{
				dashVector = -(PlayerGlobal.instance.transform.position - base.transform.position).normalized;
			}
			Debug.Log("Dash: " + body.velocity + " dashVector: " + dashVector);
			emitParticles(4);
			if (lessThanHalfHP)
			{
				body.velocity += dashVector.normalized * 0.8f;
			}
			else
			{
				body.velocity += dashVector.normalized * 0.6f;
			}
			// Only the velocity handed to the controller has its vertical part halved.
			tempV = body.velocity;
			tempV.y *= 0.5f;
			Debug.Log("Dash2: " + dashVector + " v: " + body.velocity);
			control.SetVelocity(tempV, allowY: true);
		}
	}

	private void LateUpdate()
	{
		// Set in OnDeath, so the object switches off in the frame after the death cutscene is
		// started.
		if (deactivateThis)
		{
			base.gameObject.SetActive(value: false);
		}
		if (IsAlive())
		{
			// The spore spawn point is sampled here, so ShootSpore uses the bone's animated
			// position.
			shootPos = shootBone.position;
			lookInDirection(pDiff.normalized);
		}
		else
		{
			lookInDirection(pDeathPoint.normalized);
		}
	}

	private void openLeaves()
	{
		leafRing.Open();
	}

	private void closeLeaves()
	{
		leafRing.Close();
	}

	private void lookInDirection(Vector3 pn)
	{
		// Yaw comes from the horizontal direction; (1, 0, 0) gives 90, so upperRoot settles at 270
		// degrees around Y. The lerp fraction is the frame time, so at 60 fps it closes about a
		// sixtieth of the gap per frame.
		float target = Mathf.Atan2(pn.x, pn.z) * Mathf.Rad2Deg;
		angle = Mathf.LerpAngle(angle, target, 1f * Time.deltaTime);
		upperRoot.rotation = Quaternion.Euler(0f, 180f + angle, -90f);
	}

	private void slam()
	{
		slamAlt = !slamAlt;
		Debug.Log("SLAM SWITCH " + slamAlt);
		// slamAlt true fires slam2 and slam3, false fires slam1 and slam4. The same flag later
		// picks which vines deal damage.
		if (slamAlt)
		{
			anim.SetTrigger("slam2");
			anim.SetTrigger("slam3");
		}
		else
		{
			anim.SetTrigger("slam1");
			anim.SetTrigger("slam4");
		}
		stateTimer = timeBetweenSlams;
		slamCount++;
		// Prep sounds escalate with the count: slams 1, 2 and 3 each have their own, and slam 4
		// onward reuse the last.
		if (slamCount <= 1)
		{
			SoundEngine.Event("PlantBossAttackPrep1", base.gameObject);
		}
		else if (slamCount <= 2)
		{
			SoundEngine.Event("PlantBossAttackPrep2", base.gameObject);
		}
		else if (slamCount <= 3)
		{
			SoundEngine.Event("PlantBossAttackPrep3", base.gameObject);
		}
		else
		{
			SoundEngine.Event("PlantBossAttackPrep4", base.gameObject);
		}
		// With maxSlams 8 the round ends on the eighth slam, or on the ninth when bigSlamCount has
		// reached two.
		int slamsBeforeRest = maxSlams;
		if (bigSlamCount >= 2)
		{
			slamsBeforeRest++;
		}
		if (slamCount >= slamsBeforeRest)
		{
			SetState(AIState.SlamRight);
		}
	}

	private void updatePrepAttack()
	{
		// Pushes toward the centre by one unit of velocity per step. Within one unit, vertical
		// velocity is cleared and the rest is damped by 10 percent per step until below 0.1, then
		// the hyper spin ends at once and the boss backs off.
		Vector3 toCentre = centre.position - base.transform.position;
		if (toCentre.magnitude < 1f)
		{
			tempVel = body.velocity;
			tempVel.y = 0f;
			body.velocity = tempVel;
			if (body.velocity.magnitude > 0.1f)
			{
				body.velocity *= 0.9f;
				return;
			}
			anim.SetTrigger("endhyper");
			flowerBase.EndSpin(instant: true);
			SetState(AIState.BackStep);
		}
		else
		{
			body.velocity += toCentre.normalized;
			control.SetVelocity(body.velocity);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		Debug.Log("Collision: " + GetState());
		if (GetState() == AIState.Dash)
		{
			Debug.Log("CollisionPoint: " + collision.contacts[0].point.y + " this Y: " + base.transform.position.y);
			// Only contacts more than 0.5 above the pivot count, so floor contact during a dash is
			// ignored.
			if (!(collision.contacts[0].point.y > base.transform.position.y + 0.5f))
			{
				return;
			}
			Debug.Log("Collision 1: " + collision.collider.gameObject.name);
			// World geometry bounces the dash, and a player collider with a Damageable is damaged
			// at the contact point.
			if (collision.collider.gameObject.layer == LayerMask.NameToLayer("World"))
			{
				Debug.Log("Collision 2");
				hitWall(collision.contacts[0].normal);
				return;
			}
			Damageable component;
			if (collision.collider.CompareTag("Player") && (bool)(component = collision.collider.GetComponent<Damageable>()))
			{
				component.ReceiveDamage(1f, 5f, base.transform.position, collision.contacts[0].point);
			}
		}
	}

	public float GetCurrentHealthPercent()
	{
		// Looks the Damageable up when the field is unset.
		if (damageable)
		{
			return damageable.GetCurrentHealthPercent();
		}
		damageable = GetComponent<Damageable>();
		return damageable.GetCurrentHealthPercent();
	}

	private void hitWall(Vector3 collisionNormal)
	{
		// A 0.1 second guard keeps one impact from counting twice. The first three hits aim the
		// dash half toward the centre and half toward the player, so two equal unit vectors give a
		// velocity of length 1. The fourth resets the count and sends the boss to PrepAttack.
		if (hitWallTimer <= 0f)
		{
			hitWallTimer = 0.1f;
			ScreenShake.ShakeVector(dashVector, 20f, 12, -1f, null);
			if (hitWallCount <= 2)
			{
				SoundEngine.Event("PlantBossSpinAttackHitWall", base.gameObject);
				hitWallCount++;
				if (hitWallCount == 1)
				{
					stateTimer = 1f;
				}
				dashVector = (centre.position - base.transform.position).normalized * 0.5f + (PlayerGlobal.instance.transform.position - base.transform.position).normalized * 0.5f;
				body.velocity = dashVector;
			}
			else
			{
				SoundEngine.Event("PlantBossSpinAttackHitWallLastTime", base.gameObject);
				hitWallCount = 0;
				SetState(AIState.PrepAttack);
			}
		}
	}

	public void OffFloor()
	{
		// Called by the animation when the vines leave the floor: the vines become breakable and
		// the boss starts defending.
		for (int i = 0; i < vines.Length; i++)
		{
			vines[i].SetTakeDamage(state: true);
		}
		SetState(AIState.Defend);
	}

	public void VineBroke(bool right)
	{
		// The first break plays a hurt animation on that side and stops shooting. The second drops
		// the boss, restores physics and enters Feared until Land.
		if (vineBroken)
		{
			SoundEngine.Event("PlantBossLegBreak2", base.gameObject);
			vineBroken = false;
			anim.SetTrigger("fall");
			body.isKinematic = false;
			mainCollider.enabled = true;
			SetState(AIState.Feared);
		}
		else
		{
			SoundEngine.Event("PlantBossLegBreak1", base.gameObject);
			vineBroken = true;
			if (right)
			{
				anim.SetTrigger("vinehurt_r");
			}
			else
			{
				anim.SetTrigger("vinehurt_l");
			}
		}
	}

	public void OnDeath()
	{
		// Dead is set first so later SetState calls are refused. The kill key saved below makes
		// Start switch the boss off on later loads.
		SetState(AIState.Dead);
		anim.SetTrigger("death");
		flowerBase.Die();
		pDeathPoint = base.transform.position - PlayerGlobal.instance.transform.position;
		ikLook.enabled = false;
		LookAtIK componentInChildren = GetComponentInChildren<LookAtIK>();
		if (componentInChildren)
		{
			componentInChildren.enabled = false;
		}
		anim.SetBool("skiphyper", value: false);
		anim.SetBool("slowspin", value: false);
		anim.SetBool("endspin", value: false);
		anim.SetBool("slam_slow", value: false);
		anim.SetBool("fall", value: false);
		anim.SetBool("lift", value: false);
		anim.SetBool("endhyper", value: false);
		anim.SetBool("hyper", value: false);
		anim.SetBool("startspin", value: false);
		anim.SetBool("slam1", value: false);
		anim.SetBool("slam2", value: false);
		anim.SetBool("slam3", value: false);
		anim.SetBool("slam4", value: false);
		anim.SetBool("vinehurt_l", value: false);
		anim.SetBool("vinehurt_r", value: false);
		anim.SetBool("shoot", value: false);
		GameSave.GetSaveData().SetKeyState("bosskill_forestmother", state: true);
		deathCutscene.gameObject.SetActive(value: true);
		deathCutscene.DoActivateTrigger();
		ScreenFade.instance.SetColor(Color.white);
		ScreenFade.instance.FadeIn(0.5f, autoFadeBack: true);
		deactivateThis = true;
		SoundEngine.Event("PlantBossDeath", base.gameObject);
	}

	public void VineSlamImpact()
	{
		// Ignored within 0.1 seconds of the previous impact or spore shot. Slam sounds play only
		// for counts 1 to 3.
		if (!(slamTimer > 0f))
		{
			Debug.Log("Vine slam: " + slamCount);
			if (slamCount == 1)
			{
				SoundEngine.Event("PlantBossAttackSlam1", base.gameObject);
			}
			else if (slamCount == 2)
			{
				SoundEngine.Event("PlantBossAttackSlam2", base.gameObject);
			}
			else if (slamCount == 3)
			{
				SoundEngine.Event("PlantBossAttackSlam3", base.gameObject);
			}
			slamTimer = 0.1f;
			slamAltVisual = !slamAltVisual;
			Debug.Log("SLAM: " + slamAltVisual);
			if (slamAltVisual)
			{
				vines[1].BurstParticles(1f);
				vines[2].BurstParticles(1f);
			}
			else
			{
				vines[0].BurstParticles(1f);
				vines[3].BurstParticles(1f);
			}
		}
	}

	public void AllVinesSlamImpact()
	{
		for (int i = 0; i < vines.Length; i++)
		{
			vines[i].BurstParticles(1f);
		}
	}

	public void StartSlamDamage()
	{
		// Damages the same pair that slam() animated: vines 1 and 2 when slamAlt is true, 0 and 3
		// otherwise. EndSlamDamage clears all four.
		if (slamAlt)
		{
			vines[1].SetDoDamage(state: true);
			vines[2].SetDoDamage(state: true);
		}
		else
		{
			vines[0].SetDoDamage(state: true);
			vines[3].SetDoDamage(state: true);
		}
	}

	public void EndSlamDamage()
	{
		vines[0].SetDoDamage(state: false);
		vines[1].SetDoDamage(state: false);
		vines[2].SetDoDamage(state: false);
		vines[3].SetDoDamage(state: false);
	}

	public void Land()
	{
		// The vines stop taking damage and a new slam round begins.
		emitParticles();
		for (int i = 0; i < vines.Length; i++)
		{
			vines[i].SetTakeDamage(state: false);
		}
		SetState(AIState.SlamLeft);
	}

	public void VinesDown(bool v)
	{
		// Each call restarts the JumpSlam sweep timing.
		vinesDown = v;
		vineTimer2 = 0f;
		startedVines = false;
	}

	public void VineDidDamage()
	{
		if (GetState() == AIState.JumpSlam)
		{
			// Ends the sweep early: with vineTimer2 at 5, the next full-speed step in FixedUpdate
			// moves to DecideAttack.
			vineTimer2 = 5f;
			stopRotate();
		}
	}

	private void jumpToHyper()
	{
		bigSlamCount = 0;
		control.slowDownMultiplier = 0.97f;
		anim.SetTrigger("skiphyper");
		flowerBase.StartHyperSpin();
		SetState(AIState.Dash);
	}

	public void ShootSpore()
	{
		if (!(slamTimer > 0f))
		{
			SoundEngine.Event("PlantBossBombFire", base.gameObject);
			slamTimer = 0.1f;
			shotCount++;
			ScreenShake.ShakeXY(4f, 10f, 8);
			// The spore spawns one unit above the shoot bone. It is aimed at the player only from
			// six or more units away horizontally; closer, it goes six units out along the
			// player's bearing, or in a random whole-degree direction when the player is directly
			// on top.
			HurlPot component = Object.Instantiate(sporePrefab, shootPos + Vector3.up, Quaternion.identity).GetComponent<HurlPot>();
			if (component)
			{
				Vector3 toPlayer = PlayerGlobal.instance.transform.position - base.transform.position;
				toPlayer.y = 0f;
				if (toPlayer.magnitude >= 6f)
				{
					component.ThrowAt(PlayerGlobal.instance.transform.position);
				}
				else if (toPlayer.magnitude > 0f)
				{
					component.ThrowAt(base.transform.position + toPlayer.normalized * 6f);
				}
				else
				{
					toPlayer = Quaternion.Euler(0f, Random.Range(0, 360), 0f) * Vector3.right * 6f;
					component.ThrowAt(base.transform.position + toPlayer);
				}
			}
		}
	}
}
