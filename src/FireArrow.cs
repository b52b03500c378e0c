/*
 * Fire projectile driven with an ArrowFireBlast master. While it has no rigidbody it grows and
 * glows with charge. Once shot, it skims at a fixed height above the ground and stretches with
 * speed. Each physics step it sphere-casts ahead to damage and rehome off each Damageable once,
 * light fire lamps and trigger fire detectors. Collisions with walls or with targets that cannot
 * take its damage type report HitWall to the master and stop the arrow. After a short delay it is
 * destroyed near its master, which is told Returned, or when the room changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireArrow : ArrowBullet {
	public Transform visualRoot;
	private bool oneCollision;
	public float returnSpeed = 1.0f;
	public float friction = 0.97f;
	private Vector3 initialVector;
	private Vector3 startPos;

	/// <summary>
	/// Child particle systems gathered in Start; they are played on the first full charge and
	/// detached to fade out when the arrow reaches its master.
	/// </summary>
	ParticleSystem[] pSys;

	private ArrowFireBlast master;
    public MeshRenderer[] mRend;
    public MeshRenderer[] mRend2;
	/// <summary>
	/// scaleModifier eases toward 1 and scaleModifierUse chases it much faster; only
	/// scaleModifierUse multiplies the in-flight scale.
	/// </summary>
	float scaleModifier = 1.0f;
	float scaleModifierUse = 1.0f;

	/// <summary>
	/// Only z is read: the in-flight z scale is 1 plus 1.5 times the speed ratio.
	/// </summary>
	Vector3 maxScale = new Vector3(1.0f, 1.0f, 1.5f);
    private float currentSpeed;

    /// <summary>
    /// returnHeld counts down one per physics step; at zero, returnStuckTimer is cleared, which
    /// stops the jitter and screen shake in Update.
    /// </summary>
    private int returnHeld;
	private float returnStuckTimer;
	private float returnLampTimer;

	/// <summary>
	/// Damageables already hit this flight; a listed target is skipped by the sweep and is never
	/// damaged or used for rehoming again.
	/// </summary>
	List<Damageable> dmgHomedList = new List<Damageable>();
	
	private Vector3 lastStuckPos;
	GameRoom currentRoom;

	/// <summary>
	/// Delays the return-to-master check for 0.1 s after Shoot, so an arrow launched near its
	/// master is not removed at once.
	/// </summary>
	private float shotTimer;
	private bool returning;
	private Vector3 temp;
	private Vector3 currentScale;
	/// <summary>
	/// Launch direction, used as the base for every rehome, so rehoming is relative to the launch
	/// and not to the current heading.
	/// </summary>
	private Vector3 originalShootVector;

	public void SetMaster(ArrowFireBlast m){
		master = m;
	}
    protected override void Start() {
        base.Start();

		pSys = GetComponentsInChildren<ParticleSystem>();
    }

    protected override void collidedWith(Collision col)
    {
        base.collidedWith(col);
        // The master is told about every collision, after base handling.
        master.HitTarget(col.gameObject);
    }

    protected override bool applyDamage (Damageable dmg, Vector3 p1, Vector3 p2, float damageValue, float poiseDamageValue, Damageable.DamageType t)
    {
		// A Cobweb stops the arrow. Destroy only takes effect at the end of the frame, so the
		// damage below is still applied.
		if(dmg.gameObject.GetComponent<Cobweb>()){
            Stop();
        }
        
        return base.applyDamage (dmg, p1, p2, damageValue, poiseDamageValue, t);
    }

    public void ReturnTo(Vector3 p){
    }

	/// <summary>
	/// While the master is returning, the arrow counts as moving at any speed; otherwise it needs a
	/// speed of at least 1. With no master it never counts as moving.
	/// </summary>
	bool isMoving(){
		if(master == null)
			return false;

		if(master.IsReturning())
			return true;

		if(body.velocity.magnitude < 1.0f)
			return false;
		
		return true;
	}

	public void Stuck(Vector3 p){
	}

	public override void Stop ()
	{
		base.Stop ();
        currentSpeed = 0;
      // The first particle system found is moved into the room contents and its TimedDelete is
      // enabled, so the trail outlives the arrow.
      ParticleSystem pSys = GetComponentInChildren<ParticleSystem>();
      if(pSys){
          pSys.gameObject.transform.SetParent(GameRoom.GetCurrentContents());
          pSys.Stop();
          TimedDelete t = pSys.GetComponent<TimedDelete>();
          if(t){
              t.enabled = true;
          }
      }
		Destroy(base.gameObject);
	}

	public override void FullyCharged (string soundId = "ArrowFullyCharged")
	{
		// Particles start only on the first full charge, not on repeated calls.
		if(!fullyCharged){
			base.FullyCharged (soundId);
			for(int i = 0; i < pSys.Length; i++){
				pSys[i].Play();
			}
		}
		
	}

    public override void Shoot (Vector3 dir, float power = 1)
    {
		base.Shoot (dir, power);
		// Captured after base.Shoot, as is initialVector below. The arrow is then flattened by
		// maintainElevation and stepped one unit along its velocity, and that spot becomes
		// startPos.
		originalShootVector = dir;
		shotTimer = 0.1f;
        currentSpeed = shootSpeed;
		initialVector = shootVector;
        onFire = false;
        TimedDelete t = GetComponent<TimedDelete>();
        if(t){
            t.enabled = true;
        }
        maintainElevation();
		transform.position += body.velocity.normalized;
        startPos = transform.position;
		// When startTimer runs out 0.2 s after the shot, FixedUpdate reports HitWall to the master
		// once.
		startTimer = 0.2f;

		currentRoom = GameRoom.currentRoom;
		
    }

    protected override Vector3 homing(Vector3 dir)
    {
        // Homing applies only when homingAngle exceeds 0.1; otherwise the direction passes through
        // unchanged.
        if(homingAngle > 0.1f)
            return getHomingVector(dir,homingLayers,homingAngle, 50);
        return dir;
    }
    private float startTimer;

    private FireLamp theLamp;

    protected override void maintainElevation(){
        if(body){
          RaycastHit hit;
          // Probes from one physics step ahead. If the arrow is not rising and ground lies within
          // one unit below, it snaps to 1 unit above the hit point and stops falling. Otherwise,
          // while falling, it sinks 6 units per second.
          Vector3 v4 = transform.position + ((body.velocity)*Time.fixedDeltaTime);
          if(body.velocity.y <= 0 && Physics.Linecast(v4,v4-Vector3.up, out hit,(int)Globals.instance.solidLayers)){
              transform.position = new Vector3(transform.position.x, hit.point.y+1, transform.position.z);
                fall = false;
          }else if(fall){
              transform.position = new Vector3(transform.position.x, transform.position.y-(Time.fixedDeltaTime*6), transform.position.z);
          }
			// Vertical velocity is zeroed unless returning is set. Because returning is cleared
			// right after, a set flag lasts for one call only.
			if(!returning)
          	body.velocity = new Vector3(body.velocity.x,0,body.velocity.z);

			returning = false;
        }
    }

    protected override void Update() {
        base.Update();

        updateScale();
		// Jitters the visual root per axis by up to 0.4 times returnStuckTimer; for example, a
		// timer of 0.5 gives offsets within ±0.2, and above 0.2 the screen shakes at 5 times the
		// timer.
		temp.x = UnityEngine.Random.Range(-1.0f,1.0f)*returnStuckTimer * 0.4f;
		temp.y = UnityEngine.Random.Range(-1.0f,1.0f)*returnStuckTimer * 0.4f;
		temp.z = UnityEngine.Random.Range(-1.0f,1.0f)*returnStuckTimer * 0.4f;

		visualRoot.localPosition = temp;

		if(returnStuckTimer > 0.2f){
			ScreenShake.ShakeXY(returnStuckTimer*5.0f,returnStuckTimer*5.0f,5,0,null);
		}

		// Once shotTimer has run out, coming within 2 units of the master detaches every particle
		// system with emission off and a 2 s TimedDelete, then destroys the arrow and calls
		// Returned.
		if(shotTimer <= 0 && master != null){
			if(Vector3.Distance(transform.position, master.transform.position) < 2.0f){
				for(int i = 0; i < pSys.Length; i++){
					pSys[i].transform.SetParent(GameRoom.GetCurrentContents());
					var em = pSys[i].emission;
					em.rateOverTime = 0;

				}

				for(int i = 0; i < pSys.Length; i++){
					TimedDelete td = pSys[i].gameObject.GetComponent<TimedDelete>();
					if(td){
						td.enabled = true;
						td.timer = 2.0f;
					}
				}
				Destroy(gameObject);
				master.Returned();
			}
		}else{
			shotTimer -= Time.deltaTime;
		}

		// currentRoom is set in Shoot; entering another room destroys the arrow.
		if(currentRoom != null && currentRoom != GameRoom.currentRoom){
			Destroy(gameObject);
		}
    }

	private void updateScale(){
		if(body != null){
			currentScale.x = currentScale.y = currentScale.z = 1;

			// The speed ratio drives the stretch: at full shootSpeed, z is 1 + 1.5 = 2.5; at half
			// speed it is 1.75.
			float elapsedTime = body.velocity.magnitude/shootSpeed;
			currentScale.z = 1 + maxScale.z*elapsedTime;

			transform.localScale = currentScale*scaleModifierUse;

			float goal = 1.0f;

			if(scaleModifier > goal){
				scaleModifier -= Time.deltaTime*2;
			}
			
			if(scaleModifier < goal){
				scaleModifier = Mathf.Lerp(scaleModifier, goal, Time.deltaTime*10);
			}
			scaleModifierUse = Mathf.Lerp(scaleModifierUse, scaleModifier, Time.deltaTime*35);


			// Velocity is rebuilt from shootVector and speed every frame, so the heading changes
			// only through shootVector.
			body.velocity = shootVector*speed;
		}else{
			// Without a body, charge fills over 0.5 s. At 1 it is doubled to 2 for the visuals, so
			// the scale jumps from about 0.32–0.4 to 0.64–0.8, and the light, _Glow and _MainGlow
			// switch to their high values.
			if(charge < 1.0f){
				charge += Time.deltaTime/0.5f;
			}

			float charge2 = charge;
			
			if(charge2 >= 1){
				charge2 = 2;
			}
			currentScale.x = charge2*0.8f + UnityEngine.Random.Range(0,0.2f)*(charge2);
			currentScale.y = currentScale.z = currentScale.x;

			transform.localScale = currentScale*0.4f;
			if(lightSource){
				if(charge2 < 1){
				 	 lightSource.intensity = 0.2f;	
				}else{
				 	 lightSource.intensity = 1.0f;	
				}
			}

			for(int i = 0; i < mRend.Length; i++){
				if(mRend[i] != null){
					if(charge2 < 1){
					 	 mRend[i].material.SetFloat("_Glow", 1);	
					}else{
					 	 mRend[i].material.SetFloat("_Glow", 3);	
					}
				}
			}

			for(int i = 0; i < mRend2.Length; i++){
				if(mRend2[i] != null){
					if(charge2 < 1){
					     mRend2[i].material.SetFloat("_MainGlow", 8);	
					}else{
					     mRend2[i].material.SetFloat("_MainGlow", 16);	
					}
				 	 
				}
			}
		}
	}

	float charge;

	public LayerMask enemyLayer;

	private float lastDamagedTimer;
	private Damageable lastDamaged;

    protected override void FixedUpdate(){
		base.FixedUpdate();
		if(returnHeld > 0){
			returnHeld --;
		}else{
			returnStuckTimer = 0;
		}

		// lastDamaged is forgotten one second after it was set.
		if(lastDamagedTimer > 0){
			lastDamagedTimer -= Time.fixedDeltaTime;
			if(lastDamagedTimer <= 0){
				lastDamaged = null;
			}
		}

		if(startTimer > 0){
			startTimer -= Time.fixedDeltaTime;
			if(startTimer <= 0){
				oneCollision = true;
				master.HitWall();
			}
		}

		if(isMoving()){
			alive = true;
		}else{
			alive = false;
		}

		// Sweeps a sphere of radius 1 over the distance the body covers this step, on enemyLayer
		// only.
		if(body != null && isMoving()){
			RaycastHit[] hit = Physics.SphereCastAll(body.position,1.0f,body.velocity.normalized,body.velocity.magnitude*Time.fixedDeltaTime, enemyLayer);
			if(hit != null){
				for(int i = 0; i < hit.Length; i++){
					FireLamp f = hit[i].collider.GetComponent<FireLamp>();
					// The lamp already lit is skipped entirely, so it is neither re-lit nor
					// snapped to again.
					if(f != null && f == theLamp)
						continue;
					Damageable d = hit[i].collider.gameObject.GetComponent<Damageable>();
					Debug.Log("COL_CAST: " + hit[i].collider.gameObject.name);

					// The target from the last second and targets already in dmgHomedList are
					// skipped.
					if(d != null && d == lastDamaged)
						continue;
					
					if(dmgHomedList.Contains(d))
						continue;

					if(d != null){

						// Damage needs a vulnerable target (or ignoreInvul) that accepts
						// damageType; with zero damage, only poise damage is applied and no rehome
						// happens.
						if(!d.IsInvul() || ignoreInvul){

							if(d.CanGetHitByDamageType(damageType)){

								if(damage > 0){
								
									float dmgVal = damage;
									if(EnchantController.instance){
										EnchantController.instance.GetArrowDamageType(damageType);
										dmgVal = EnchantController.instance.ArrowDamageModifier(damage);
									}

									GameTools.WaitFrames(2);
									spawnSlashLine(hit[i].point);

									// Runs before d is added to dmgHomedList, because rehome skips
									// listed targets; the fresh target is passed so it is ignored
									// when choosing the next one.
									rehome(d);
									applyDamage(d, hit[i].point - shootVector, hit[i].point, dmgVal, poiseDamage, damageType);
								}else{
									applyDamage(d, hit[i].point - shootVector, hit[i].point, 0, poiseDamage, damageType);
								}
								
								dmgHomedList.Add(d);

								createSpark(base.transform.position,-body.velocity.normalized,false);
								SoundEngine.Switch("ArrowCollision", "Enemy", gameObject);
								SoundEngine.Event(wwiseArrowHit, gameObject);
								
		                        if(EnchantController.instance){
		                            EnchantController.instance.ActiveAbility(d, damage);
		                        }
								lastDamaged = d;
								lastDamagedTimer = 1;
							}
						}
					}

					if(f != null){
						// A lamp snaps the arrow one unit above it, plus one step along
						// shootVector. Only a lamp that differs from theLamp is turned on and
						// plays the wall sound.
						transform.position = f.transform.position + Vector3.up + shootVector*Time.fixedDeltaTime;
						if(f != theLamp){
							theLamp = f;
							f.TurnOn(false);
							SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
							SoundEngine.Event(wwiseArrowHit, gameObject);
							
						}
					}

					if(d != null){
						
						GrandmaFireDetector gf = d.GetComponent<GrandmaFireDetector>();
						if(gf){
							// Moving against the detector's normal, with a dot below -0.2,
							// triggers it and stops the arrow; a head-on hit gives -1.
							float dotP = Vector3.Dot(body.velocity.normalized, gf.GetNormal());
							Debug.Log("DETECTOR DOT: " + dotP);

							if(dotP < -0.2f){
								Debug.Log("DETECTOR DOT: FIRE IN THE HOLE");
								gf.FireInTheHole();
								Stop();
							}
						}
					}

				}
            }
        }
    }

    private void rehome(Damageable ignore = null){
		if(!dmgHomedList.Contains(ignore)){
			Debug.Log("Homed rehome");
			// Homes from the launch direction, flattens the result to the ground plane and resets
			// the velocity along it at speed.
			Vector3 dir = GameTools.GetHomingVector(this,originalShootVector,homingLayers,homingAngle*1.0f,20, damageType, 2.5f, ignore);
			dir.y = 0;
			shootVector = dir.normalized;
			body.velocity = shootVector*speed;

			Debug.Log("REHOMED: " + body.velocity);
		}

    }

    protected override void fireCheck(){
    }

    protected override void destroySelf(Collision col)
	{
		Debug.Log("Contacts: " + col.contactCount);
		// Needs at least one contact point.
		deathContactPoint = col.contacts[0].point;

		collidedWith(col);
		

		Damageable d = col.collider.gameObject.GetComponent<Damageable>();
		// The target damaged within the last second is ignored after the master has been told.
		if(d != null && d == lastDamaged)
			return;

		FireLamp f = col.collider.gameObject.GetComponent<FireLamp>();

		Debug.Log("Collision: " + col.gameObject.name + " at pos: " + col.contacts[0].point);

		// With no Damageable, or an invulnerable one without ignoreInvul, an arrow moving faster
		// than 1 triggers the enchant arrow ability.
		if(!d || d.IsInvul() && !ignoreInvul){
			if(body.velocity.magnitude > 1.0f && EnchantController.instance){
				EnchantController.instance.ActiveArrowAbility(base.transform.position, shootVector, this);
			}
		}
		
		// Anything that cannot take damageType and is not a lamp counts as a wall. Damageables
		// that accept the type, and lamps, leave the arrow flying for the sweep to handle.
		if(d == null || !d.CanGetHitByDamageType(damageType)){
			if(f == null){

				Debug.Log("Other: " + col.gameObject.name);
				Debug.Log("c pos: " + base.transform.position);
				
				if(master){
					
					master.HitWall();
				}

				float dotP = Vector3.Dot(col.contacts[0].normal,body.velocity);
				Debug.Log("DOT: " + dotP);

				// Impact effects play only when the relative speed exceeds 1, but the arrow stops
				// either way.
				if(col.relativeVelocity.magnitude > 1.0f){
					lastDamaged = null;
					oneCollision = true;
					createSpark(base.transform.position,initialVector.normalized,false);
					ScreenShake.ShakeXY(6,6,8,0,null);
					SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
					SoundEngine.Event(wwiseArrowHit, gameObject);
				}

				Stop();
			}
		}
    }

    private Vector3 getPointOnLine(){
		Vector3 lineToPoint = startPos - base.transform.position;
		// Projects the current position onto the launch line through startPos, when initialVector
		// has unit length.
		return startPos - Vector3.Dot(lineToPoint, initialVector)*initialVector;
	}
	
	public void DestroyThis(){
		// Destroys the arrow with an upward spark, without detaching the particles as Stop does.
		createSpark(base.transform.position, Vector3.up);
		Destroy(gameObject);
	}
}
