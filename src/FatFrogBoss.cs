/*
 * Boss controller whose phases run through AIState: it sucks floor tiles and the player toward its
 * mouth, shoots pots, and jumps between the water, the centre platform and fixed points. Animation
 * events named Anim_* move the state machine forward. FixedUpdate drives suction and timers, and
 * Update drives the jump path and the look-at IK weight. The floor is lifted, dropped and sucked
 * in step with these events, and shot pots are tracked so death can remove them.
 */
using System.Collections.Generic;
using UnityEngine;

public class FatFrogBoss : AI_Brain
{
	public FrogFloorHinge floor;
	public Transform mouthBone;
	public ParticleSystem[] splashParticles;
	/// <summary>
	/// Counts the tiles sucked in the current PrepShoot phase; it is reset when PrepShoot is
	/// entered and compared against 5.
	/// </summary>
	private int suckTileCount;
	private AILookAtIK lookIk;
	private float ikWeight;
	public TemporaryParticles drips;
	public BaseKey wetLock;
	public BaseKey drylock;
	public ParticleSystem mouthExplosionParticles;
	public SoulEmerge endingSoul;

	public float mainSuckPower = 5f;
	/// <summary>
	/// Rises toward 2 while sucking and falls by 1 per second in Idle or PrepJump. pullPlayer caps
	/// it at 1, so starting from 2 the full pull lasts one more second and then tapers off over the
	/// next second.
	/// </summary>
	private float suckStrength;
	public GameObject jumpSlamImpactPrefab;
	public GameObject shotPrefab;

	private Vector3 jumpStart;
	private Vector3 jumpEnd;

	public AnimationCurve jumpCurve;
	public float jumpAirTime = 2f;
	/// <summary>
	/// Jump progress from 0 to 1, advanced by deltaTime/jumpAirTime; with jumpAirTime 2 it reaches
	/// 1 after two seconds.
	/// </summary>
	private float jumpTween;

	/// <summary>
	/// The first jump lands on centrePoint and sets jumpAway; later jumps target the player.
	/// </summary>
	private bool firstJump = true;
	private bool inAir = false;

	/// <summary>
	/// Decides which death animation, sound and lock OnDeath uses.
	/// </summary>
	private bool onPlatform;

	public WaterSmasher smasher;

	private int shots;

	/// <summary>
	/// Pots that were shot and not yet reported through DestroyBomb; OnDeath destroys any that are
	/// still present.
	/// </summary>
	private List<HurlPot> bombList = new List<HurlPot>();

	public Transform jumpOffPoint;
	public Transform startPoint;
	public Transform centrePoint;
	private Vector3 jumpOffPos;
	private Vector3 startPos;

	/// <summary>
	/// Flips on each Anim_JumpOff: true sends the frog to startPos and tilts, false sends it to
	/// jumpOffPos and shoots.
	/// </summary>
	bool jumpAway;
	bool dead;

	public Color flashColor;
	public float flashFadeTime = 0.1f;
	bool diedOnPlatform;
	public FrogSeptre septre;
	protected override void Start()
	{
		base.Start();
		lookIk = GetComponent<AILookAtIK>();
		// Jump targets are cached once here, so moving these transforms later has no effect.
		jumpOffPos = jumpOffPoint.position;
		startPos = startPoint.position;
		anim.SetTrigger("start");
		anim.keepAnimatorControllerStateOnDisable = true;
	}

	private void FixedUpdate()
	{
		// stateTimer counts down in fixed time in every state, and each case reads it in its own
		// way.
		stateTimer -= Time.fixedDeltaTime;
		switch (GetState())
		{
			case AIState.PrepShoot:
				// pull towards
				if(suckStrength < 2)
				{
					suckStrength += Time.fixedDeltaTime * 2;
				}
				pullPlayer();
				// Every 0.5 s one random tile is sucked toward the mouth; after the fifth tile,
				// about 2.5 s in, the boss returns to Idle.
				if(stateTimer <= 0)
				{
					suckTileCount ++;
					floor.SuckRandomTile(mouthBone);
					if(suckTileCount >= 5)
					{
						SetState(AIState.Idle);
					}
					stateTimer = 0.5f;
				}
				
				break;
			
			case AIState.PrepJump:
			case AIState.Idle:
				// After sucking ends, the pull keeps acting until suckStrength drains to zero.
				if(suckStrength > 0)
				{
					suckStrength -= Time.fixedDeltaTime;
					if(suckStrength < 0)
					{
						suckStrength = 0;
					}
					
					pullPlayer();
				}
				break;
			
			case AIState.Dead:
				if(!diedOnPlatform)
				{
					// Sinks at 3 units per second when death happened off the platform.
					transform.position -= Vector3.up * Time.fixedDeltaTime * 3;
				}
				break;
			
			case AIState.Stunned:
				// The stun lasts the 4 s set in SetState before end_stun is triggered.
				if(stateTimer <= 0)
				{
					anim.SetTrigger("end_stun");
				}
				break;
		}
	}

	void pullPlayer()
	{
		Vector3 playerPos = PlayerGlobal.instance.transform.position;
		Vector3 mouthPos = mouthBone.transform.position;
		Vector3 difference = mouthPos - playerPos;
		// Only the horizontal direction is used. The move is a direct position change per fixed
		// step, not scaled by time, so suckStrength 0.5 with mainSuckPower 5 moves the player 2.5
		// units each step.
		difference.y = 0;
		float strength = suckStrength;
		if(strength > 1f)
		{
			strength = 1f;
		}
		PlayerGlobal.instance.transform.position += difference.normalized * strength * mainSuckPower;
	}

	void Update()
	{
		switch (GetState())
		{
			case AIState.Jump:
				updateJump();
				// The IK weight rises by 1 per second while the boss faces the player and falls in
				// other states, which blends the look in and out.
				if(ikWeight < 1)
				{
					ikWeight += Time.deltaTime;
				}
				lookIk.LookAt(PlayerGlobal.instance.transform.position, ikWeight);
				break;

			case AIState.Idle:
			case AIState.PrepJump:
			case AIState.PrepShoot:
				if(ikWeight < 1)
				{
					ikWeight += Time.deltaTime;
				}
				lookIk.LookAt(PlayerGlobal.instance.transform.position, ikWeight);
				break;

			default:
				if(ikWeight > 0)
				{
					ikWeight -= Time.deltaTime;
				}
				lookIk.LookAt(PlayerGlobal.instance.transform.position, ikWeight);
				break;
		}
	}

	public override bool SetState(AIState newState)
	{
		// Dead is final: no later call leaves it, and base.SetState is not consulted.
		if(GetState() == AIState.Dead)
		{
			return false;
		}
		bool worked = base.SetState(newState);
		if (worked)
		{
			// Per-state setup runs only when the base accepted the change.
			switch (newState)
			{
				case AIState.PrepShoot:
					suckTileCount = 0;
					stateTimer = 0.5f;
					break;

				case AIState.Jump:
					damageable.SetInvul(0.5f);
					jumpStart = transform.position;
					if(firstJump)
					{
						
						jumpEnd = centrePoint.position;
						firstJump = false;
						jumpAway = true;
					}
					else
					{
						// Later jumps aim at the GameNode position returned for the player's spot.
						jumpEnd = PlayerGlobal.instance.transform.position;
						jumpEnd = GameNode.GrabClosestPosition(jumpEnd, 14);
					}

					jumpTween = 0;
					break;

				case AIState.Stunned:
					stateTimer = 4f;
					suckStrength = 0;
					break;
			}
		}
		return worked;
	}

	void updateJump()
	{
		if(jumpTween < 1)
		{
			jumpTween += Time.deltaTime / jumpAirTime;
			if(jumpTween >= 1)
			{
				jumpTween = 1;
			}

			Vector3 difference = jumpEnd - jumpStart;
			// jumpCurve maps progress to a fraction of the straight line from jumpStart to jumpEnd
			// on all three axes.
			transform.position = jumpStart + difference * jumpCurve.Evaluate(jumpTween);
		}

		// Between 20% and 100% of a jump, onPlatform is cleared, so a death in mid-air takes the
		// water branch of OnDeath.
		if(jumpTween > 0.2f && jumpTween < 1)
		{
			onPlatform = false;
		}
	}

	void splashDown()
	{
		Debug.Log("SPLASH DOWN");
		for(int i = 0; i < splashParticles.Length; i ++)
		{
			splashParticles[i].Emit(Random.Range(30,75));	
		}
	}

	void shoot()
	{
		SoundEngine.Event("SwampKingBullet", gameObject);
		ScreenShake.ShakeXY(4,10,8);
		// The pot spawns one unit above the mouth and is thrown at the node nearest the player; it
		// is tracked only if the prefab has a HurlPot.
		HurlPot hp = Instantiate(shotPrefab, mouthBone.position + Vector3.up, Quaternion.identity).GetComponent<HurlPot>();
		Vector3 playerPos = GameNode.GrabClosestPosition(PlayerGlobal.instance.transform.position, 14);
		if(hp)
		{
			hp.ThrowAt(playerPos);
			bombList.Add(hp);
		}
	}

	public void DestroyBomb(HurlPot bomb)
	{
		bombList.Remove(bomb);
	}

	public bool IsSucking()
	{
		return GetState() == AIState.PrepShoot;
	}
	/// <summary>
	/// A sucked-up bomb stuns the boss for 4 s, clears suction through SetState, and drops the
	/// floor.
	/// </summary>
	public void SuckUpBomb()
	{
		SoundEngine.Event("SwampKing_BombSpecialHit", gameObject);
		anim.SetTrigger("suckbomb");
		SetState(AIState.Stunned);
		floor.Drop();
		if (mouthExplosionParticles)
		{
			mouthExplosionParticles.Emit(4);
		}
	}

	public void Anim_DoTilt()
	{
		// Stops a tilt event that arrives after death from lifting the floor.
		if(!IsAlive() || GetState() == AIState.Dead)
		{
			Debug.Log("Edge case platform tilt attempt, bail out");
			return;
		}
		floor.LiftUp();
		anim.SetBool("tilt", false);
		SoundEngine.Event("SwampKingPush", gameObject);
	}

	public void Anim_DropTilt()
	{
		floor.Drop();
	}
	public void Anim_Suck()
	{
		SetState(AIState.PrepShoot);
	}
	public void Anim_SuckSound()
	{
		SoundEngine.Event("SwampKingSuck", gameObject);
	}
	public void Anim_HandClamp(int value)
	{
		ScreenShake.Shake(4, 6);
		Debug.Log(" HAND CLAMP: " + value);
		if(value <= 0)
		{
			SoundEngine.Event("SwampKingPrepPush", gameObject);
		}
	}
	public void Anim_StartJump()
	{
		SetState(AIState.Jump);
		// The Corpses layer is kept while airborne and restored to Enemy on landing by
		// Anim_JumpSlam or Anim_JumpLandOff.
		gameObject.layer = LayerMask.NameToLayer("Corpses");
		damageable.SetInvul(0.8f);
		inAir = true;
		drips.Emit(5);
		SoundEngine.Event("SwampKingJumpFromWater", gameObject);
	}

	public void Anim_JumpSlam()
	{
		ScreenShake.ShakeXY(8, 80, 20);
		if (jumpSlamImpactPrefab)
		{
			Instantiate(jumpSlamImpactPrefab, transform.position, Quaternion.Euler(-90,0,0));
		}

		if(smasher)
		{
			smasher.Smash(1f);
		}
		floor.ParticleSlam();
		SetState(AIState.Idle);
		SoundEngine.Event("SwampKingLandPlatform", gameObject);
		onPlatform = true;
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		inAir = false;
	}

	public void Anim_Shoot()
	{
		shoot();
		// The sixth call makes shots 6, which passes the check, stops shooting and resets the
		// count.
		shots ++;
		if(shots > 5)
		{
			anim.SetTrigger("stop");
			SetState(AIState.Idle);
			shots = 0;
		}
	}

	public void Anim_JumpOff()
	{
		SoundEngine.Event("SwampKingJumpFromPlatform", gameObject);
		SetState(AIState.Jump);
		// SetState(Jump) has already set jumpEnd, so this must come after it to override the
		// target.
		if(jumpAway)
		{
			jumpEnd = startPos;
			anim.SetTrigger("tilt");
		}
		else
		{
			jumpEnd = jumpOffPos;
			anim.SetTrigger("shoot");
		}
		
		jumpAway = !jumpAway;
		gameObject.layer = LayerMask.NameToLayer("Corpses");
		onPlatform = false;
		inAir = true;
	}

	public void Anim_JumpLandOff()
	{
		SoundEngine.Event("SwampKingLandWater", gameObject);
		ScreenShake.ShakeXY(8, 80, 20);
		if(smasher)
		{
			smasher.Smash(0.5f);
		}
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		inAir = false;
		SetState(AIState.Idle);
		
		splashDown();
	}

	public void OnDeath()
	{
		ScreenFade.instance.SetColor(flashColor, false);
		ScreenFade.instance.FadeIn(flashFadeTime);
		floor.Drop();
		floor.FrogDied();
		// Which lock opens and which death animation plays follows onPlatform at the moment of
		// death.
		if(onPlatform)
		{
			diedOnPlatform = true;
			SoundEngine.Event("SwampKing_DeathPlatform", gameObject);
			anim.SetTrigger("die_land");
			if(drylock)
			{
				drylock.Unlock();
			}
		}
		else
		{
			SoundEngine.Event("SwampKing_DeathWater", gameObject);
			anim.SetTrigger("die_water");
			if(wetLock)
			{
				wetLock.Unlock();	
			}
		}

		if(endingSoul)
		{
			endingSoul.StartCutscene();
		}

		if(septre)
		{
			septre.ReceiveDamage(1,1,transform.position, transform.position);
		}

		drips.Emit(2f);
		dead = true;
		// Set after the effects above; from here on every SetState call is refused.
		SetState(AIState.Dead);
		for(int i = 0; i < bombList.Count; i ++)
		{
			if(bombList[i] != null)
			{
				Destroy (bombList[i].gameObject);
			}
		}
		bombList.Clear();
	}

	// animation events
	public void Anim_Scream()
	{
		ScreenShake.Shake(10, 50);
		SoundEngine.Event("SwampKingInitialRoar", gameObject);
	}

	public void Anim_Turn()
	{
		SoundEngine.Event("SwampKingTurn", gameObject);
	}

	public void Anim_ButtWiggle()
	{
		SoundEngine.Event("SwampKingButtWiggle", gameObject);
	}

	public void Anim_StartMovement()
	{
		SoundEngine.Event("SwampKingMovement", gameObject);
	}

	public void Anim_JumpPeak()
	{
		SoundEngine.Event("SwampKingBigDrop", gameObject);
	}
	public void Anim_Reload()
	{
		SoundEngine.Event("SwampKingPrepBullet", gameObject);
	}
	public void Anim_MouthExploded()
	{
		SoundEngine.Event("SwampKing_BombSpecialExplode", gameObject);
		ScreenShake.Shake(12, 8);
		mouthExplosionParticles.Emit(20);
	}

	public void Anim_MouthPostExplode()
	{
	}

	public void Anim_SuckBombHeadSlam()
	{
		SoundEngine.Event("SwampKing_BombSpecialLand", gameObject);
		ScreenShake.ShakeXY(8, 18, 8);
		mouthExplosionParticles.Emit(10);

		AchievementControl.UnlockAchievement("ach_king");
	}
}
