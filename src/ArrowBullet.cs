/*
 * Extends Bullet with arrow behaviour. Shoot first bends the direction toward an unlit FireLamp or
 * a homing target, then launches through the base class. Update keeps the model turned to the
 * body's horizontal velocity and animates two pulse meshes. The charge calls (FullyCharged,
 * FullySecondaryCharged, MinCharged) switch these pulses on, and each fades itself out. On
 * collision the destroySelf override routes damage through EnchantController when one exists, or
 * through fire damage plus a BurnDebuff when burning, and treats other contacts as walls before
 * destroying the game object. OnDestroy then sphere-casts at the stored contact point to damage
 * enemies nearby.
 */
using UnityEngine;

public class ArrowBullet : Bullet
{
	private const int noOfRayCasts = 16;
	/// <summary>
	/// Half-width in degrees of the sweep used by GetHomingLanternPosition and getHomingVector; at
	/// 0.1 or below, homing skips the general homing step.
	/// </summary>
	public float homingAngle = 15f;
	public Color color;
	public MeshRenderer pulse;
	public Vector3 pulseScale = new Vector3(1, 1, 1);
	public MeshRenderer pulseMin;
	public bool ignoreInvul;

	/// <summary>
	/// First child MeshRenderer; SetPowerCharge, FullyCharged and SetColor look it up again
	/// themselves when needed.
	/// </summary>
	protected MeshRenderer renderer;
	public MeshRenderer arrowRenderer;

	/// <summary>
	/// Per-renderer material instance returned by renderer.material, so colour and glow edits
	/// affect only this arrow.
	/// </summary>
	Material theMaterial;

	/// <summary>
	/// Progress of the main pulse from 0 to 1; only FullySecondaryCharged resets it.
	/// </summary>
	private float pulseTween;
	float pulseTween2;
    /// <summary>
    /// Divides the pulse's tween rate and multiplies its growth; FullySecondaryCharged sets it to
    /// 2.
    /// </summary>
    float pulseModifier = 1f;

	public string wwiseArrowHit = "ArrowHit";

	[HideInInspector]
	public int bounceCount 	    = 0;

	Renderer[] allRenderers;

	public ParticleSystem fireParticles;

	[HideInInspector]
	public bool hasUpgrade;

	public GameObject slashLinePrefab;

	protected bool fullyCharged = false;
	bool minCharged = false;

	/// <summary>
	/// Layers raycast by the lantern search and willBeOnFire, and passed to
	/// GameTools.GetHomingVector.
	/// </summary>
	public LayerMask homingLayers;

	protected override void Start()
	{
		base.Start();

		renderer = GetComponentInChildren<MeshRenderer>();

		if (renderer)
		{
			theMaterial = renderer.material;
		}

		allRenderers = GetComponentsInChildren<Renderer>();
	}


	protected override void Update()
    {
        if (alive)
        {
			base.Update();

            if (body != null)
            {
				// Yaw from +Z in degrees; adding 180 turns the transform's forward against travel,
				// e.g. velocity (0,0,1) gives yaw 180 and forward -Z.
				float angle = Mathf.Atan2(body.velocity.x, body.velocity.z) * Mathf.Rad2Deg;
				transform.rotation = Quaternion.Euler(0, (angle + 180), 0);
            }
        }

		if (pulse != null && pulse.gameObject.activeSelf)
		{
			// At pulseModifier 1 the tween gains 4 per second, so the pulse lasts 0.25 s; at 2 it
			// lasts 0.5 s.
			pulseTween += Time.deltaTime * 4 / pulseModifier;
			pulse.material.SetColor("_EmissionColor", color * (1 - pulseTween) * 4);
			Color c = color;
			c.a = (1 - pulseTween);
			pulse.material.SetColor("_Color", c);

			// At modifier 1, x scale grows from 0.5 to 1.5 and y from 0.5 to 1.0 (times
			// pulseScale); at modifier 2 they reach 2.5 and 1.5.
			pulse.transform.localScale = new Vector3((0.5f + pulseTween * pulseModifier)*pulseScale.x, (0.5f + pulseTween * 0.5f * pulseModifier) * pulseScale.y, pulseScale.z);
			// The pulse sits at the arrow mesh's local position and slides back along local z by
			// up to 0.4 × pulseScale.z × modifier.
			pulse.transform.localPosition = new Vector3(renderer.transform.localPosition.x, renderer.transform.localPosition.y, renderer.transform.localPosition.z - 0.4f * pulseTween * pulseScale.z * pulseModifier);

			// pulseTween is left at 1 or more here, which is why FullySecondaryCharged zeroes it
			// before showing the pulse again.
			if (pulseTween >= 1)
			{
				pulse.gameObject.SetActive(false);
			}
		}

		if (pulseMin != null && pulseMin.gameObject.activeSelf)
		{
			// The minimum-charge pulse fades over a fixed 0.25 s at half the emission strength and
			// never moves or scales.
			pulseTween2 += Time.deltaTime * 4;
			pulseMin.material.SetColor("_EmissionColor", color * (1 - pulseTween2) * 2);
			Color c = color;
			c.a = (1 - pulseTween2);
			pulseMin.material.SetColor("_Color", c);

			if (pulseTween2 >= 1)
			{
				pulseMin.gameObject.SetActive(false);
			}
		}
	}

	protected override void setOnFire()
	{
		// Guard so the sound, particles and speed change happen once per arrow.
		if (!onFire)
		{
			base.setOnFire();

			SoundEngine.Event("ArrowLit", gameObject);

			if (fireParticles)
			{
				fireParticles.Play();
			}
			// Burning arrows fly at a fixed 60, and the current velocity is rescaled with its
			// direction kept.
			shootSpeed = 60;

			if (body)
			{
				body.velocity = body.velocity.normalized * shootSpeed;
			}
		}
	}

	public override void Shoot(Vector3 dir, float power = 1)
	{
		// Homing runs before base.Shoot so both the Rigidbody velocity and shootVector use the
		// corrected direction.
		dir = homing(dir);
		base.Shoot(dir, power);
		transform.localScale = new Vector3(1, 1, 2);
	}

	/// <summary>
	/// Picks an unlit FireLamp inside the cone only if willBeOnFire says the arrow will be burning
	/// along that line. Otherwise it uses the generic homing vector, or returns dir unchanged when
	/// homingAngle is 0.1 or less.
	/// </summary>
	protected virtual Vector3 homing(Vector3 dir)
	{
		Vector3 hlPos;
		if (GetHomingLanternPosition(dir, out hlPos, homingAngle))
		{
			Vector3 hlDir = (hlPos - transform.position).normalized;

			if (willBeOnFire(hlDir))
			{
				return hlDir;
			}
		}

		if (homingAngle > 0.1f)
		{
			return getHomingVector(dir, homingAngle, 50);
		}
		return dir;
	}

	protected override bool applyDamage(Damageable dmg, Vector3 p1, Vector3 p2, float damageValue, float poiseDamageValue, Damageable.DamageType t)
	{
		if (!alive)
			return false;
		// Example: damageValue 2 with a magic modifier of 1.5 gives d = 3.
		float d = (damageValue * Inventory.GetMagicDamageModifier());
		// The fire branch applies to non-Player targets when the arrow burns, or when the type is
		// Fire and WeaponSwitcher reports the "fire" upgrade. A failed fire hit returns false and
		// never falls back to the base path.
		if (!dmg.gameObject.CompareTag("Player") && (onFire || (t == Damageable.DamageType.Fire && WeaponSwitcher.instance && WeaponSwitcher.instance.IsUpgraded("fire"))))
		{
			bool hasHit = false;
			// This gate reads the field damage, and the call passes the field poiseDamage, not the
			// parameters.
			if (damage > 0)
			{
				hasHit = dmg.ReceiveDamage(d, poiseDamage, p1, p2, Damageable.DamageType.Fire, 1);
			}

			if (hasHit)
			{
				// A BurnDebuff under the target is restarted through Init; a target without one
				// takes only the direct fire hit.
				BurnDebuff burn = dmg.GetComponentInChildren<BurnDebuff>();
				if (burn)
				{
					burn.Init(dmg);
				}

				return true;
			}
		}
		else
		{
			return base.applyDamage(dmg, p1, p2, d, poiseDamage, t);
		}
		return false;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the rest runs first. Fire particles are
	/// detached to outlive the arrow only when they carry a TimedDelete, which is then enabled.
	/// </summary>
	protected virtual void deleteObject()
	{
		Destroy(gameObject);
		if (fireParticles)
		{
			TimedDelete f = fireParticles.gameObject.GetComponent<TimedDelete>();
			if (f)
			{
				fireParticles.gameObject.transform.SetParent(null);
				f.enabled = true;
			}

		}
	}

	/// <summary>
	/// Replaces the base handling entirely. Invulnerable targets return early with the arrow still
	/// alive, and a dodgeable miss may also keep it alive. Every other path destroys the object.
	/// </summary>
	protected override void destroySelf(Collision col)
	{
		if (!alive)
			return;

		checkSpecialCollision(col);

		Damageable dmg = col.collider.gameObject.GetComponent<Damageable>();
		bool hitDealt = false;

		if (dmg)
		{
			if (!dmg.IsInvul() || ignoreInvul)
			{
				RaycastHit rch;
				// The linecast runs from one shootVector behind the arrow to the contact. If it
				// meets a Shield, alive becomes false, so applyDamage below returns false and the
				// hit falls to the dodge or wall branch.
				if (Physics.Linecast(transform.position - shootVector, col.contacts[0].point, out rch))
				{
					if (rch.collider.tag == "Shield")
					{
						alive = false;
					}
				}
				if (damage > 0)
				{
					float d = damage;
					Damageable.DamageType t = Damageable.DamageType.Standard;
                    // Without an EnchantController the type is Standard, not damageType, and the
                    // raw damage is used.
                    if (EnchantController.instance != null)
                    {
                        t = EnchantController.instance.GetArrowDamageType(damageType);
                        d = EnchantController.instance.ArrowDamageModifier(damage);
                    }

                    hitDealt = applyDamage(dmg, col.contacts[0].point - shootVector, col.contacts[0].point, d, poiseDamage, t);
					if (hitDealt)
					{
						spawnSlashLine(col.contacts[0].point);
					}

				}
				else
				{
					// With damage at 0 or below, both applyDamage paths return false, so this
					// always leads to the dodge or wall branch.
					hitDealt = applyDamage(dmg, col.contacts[0].point - shootVector, col.contacts[0].point, 0, poiseDamage, damageType);
				}
				if (hitDealt)
				{
					createSpark(col.contacts[0].point, -shootVector);

					SoundEngine.Switch("ArrowCollision", "Enemy", gameObject);
					SoundEngine.Event(wwiseArrowHit, gameObject);
					if (EnchantController.instance != null)
					{
						// Enchant abilities trigger only on confirmed hits here; hitWall triggers
						// ActiveArrowAbility separately.
						EnchantController.instance.ActiveAbility(dmg, damage);
						EnchantController.instance.ActiveArrowAbility(transform.position, shootVector, this);
					}
				}
				else if (!hitDealt && dmg != null && dmg.canPotentiallyDodge)
				{
					// A true result leaves the arrow alive and flying past the target instead of
					// deleting it.
					if (handleWeirdCollision(col))
					{
						return;
					}
				} 
				else
				{
					hitWall(col);
				}
			}
            else
            {
                return;
            }
		}
		else
		{
			hitWall(col);

		}


		// Stored for checkCollisionsOnDestroy, which runs once the deferred Destroy completes.
		deathContactPoint = col.contacts[0].point;

		deleteObject();

		if (deleter)
			deleter.timer = 1;
		if (particles)
			particles.Stop();

		if (lightSource)
			lightSource.enabled = false;

		Destroy(body);
		collidedWith(col);

		if (pulse)
			pulse.enabled = false;
		if (pulseMin)
			pulseMin.enabled = false;
	}

	/// <summary>
	/// Pushes the body one shootVector forward and returns true so destroySelf keeps the arrow.
	/// </summary>
	protected virtual bool handleWeirdCollision(Collision col)
	{
		body.MovePosition(transform.position + shootVector);

		return true;
	}

	protected virtual void checkSpecialCollision(Collision col)
	{
	}

	/// <summary>
	/// Places the spark 0.1 × shootVector before the contact, facing the surface normal, with
	/// scorch on so a bullet hole may spawn.
	/// </summary>
	protected void hitWall(Collision col)
    {
		if (EnchantController.instance != null)
		{
			EnchantController.instance.ActiveArrowAbility(transform.position, shootVector, this);
		}

		createSpark(col.contacts[0].point - (shootVector * 0.1f), col.contacts[0].normal, true);
		ScreenShake.ShakeXY(6, 6, 8, 0, null);

		SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
		SoundEngine.Event(wwiseArrowHit, gameObject);
	}

	public virtual void Stop()
	{
		body.velocity = Vector3.zero;
	}

	protected virtual void collidedWith(Collision col)
	{

	}

	protected void spawnSlashLine(Vector3 impactPos)
	{
		if (slashLinePrefab)
		{
			Instantiate(slashLinePrefab, impactPos, transform.rotation);
		}
	}

	/// <summary>
	/// Example: value 0.5 gives glow 4 and light intensity 0.5; value 1 gives glow 2; value 0.1
	/// gives glow 1.
	/// </summary>
	public void SetPowerCharge(float value)
	{
		if (renderer == null)
		{
			renderer = GetComponentInChildren<MeshRenderer>();
			if (renderer)
			{
				theMaterial = renderer.material;
			}
		}
		if (renderer != null && theMaterial != null)
		{
			theMaterial.SetColor("_Color", color);
			theMaterial.SetFloat("_Glow", getGlowAmount(value));

			renderer.material = theMaterial;
			if (lightSource)
            {
				lightSource.intensity = value;
				lightSource.color = color;
			}
		}
	}

	float getGlowAmount(float c)
	{
		if (c >= 1) return 2f;
		if (c >= 0.2f) return 4f;
		return 1f;
	}

	/// <summary>
	/// Runs once per arrow. An empty soundId suppresses the sound; emission becomes 3 × color and
	/// the main pulse appears.
	/// </summary>
	public virtual void FullyCharged(string soundId = "ArrowFullyCharged")
	{
		if (!fullyCharged)
		{
			renderer = GetComponentInChildren<MeshRenderer>();
			if (renderer)
			{
				theMaterial = renderer.material;
			}

            fullyCharged = true;

			if (soundId != "")
			SoundEngine.Event(soundId, gameObject);

			if (renderer)
			{
				theMaterial.SetColor("_EmissionColor", color * 3);
				renderer.material = theMaterial;
			}

			if (pulse)
			{
				pulse.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Has no guard, so each call doubles damage again: 4 becomes 8, then 16.
	/// </summary>
	public void FullySecondaryCharged(string soundId = "ArrowFullyCharged_Upgrade")
	{
		damage = damage * 2;
		pulseModifier = 2;

		if (soundId != "")
			SoundEngine.Event(soundId, gameObject);

		if (arrowRenderer)
		{
			arrowRenderer.material.SetFloat("_GlowMulti", 10);
		}

		pulseTween = 0;
		if (pulse)
		{
			pulse.gameObject.SetActive(true);
		}

	}

	public void MinCharged(string soundId = "")
	{
		if (!minCharged)
		{
			minCharged = true;
			if (pulseMin)
			{
				pulseMin.gameObject.SetActive(true);
			}
		}
	}

	public void SetColor(Color c)
	{
		color = c;

		if (theMaterial == null)
		{
			renderer = GetComponentInChildren<MeshRenderer>();
			if (renderer)
			{
				theMaterial = renderer.material;
			}
		}
		if (theMaterial)
		{
			theMaterial.SetColor("_Color", color);
		}
		if (lightSource)
		{
			lightSource.color = color;
		}
	}

	protected virtual Vector3 getHomingVector(Vector3 input, float homingAngle = 15, float maxDist = 50)
	{
		return GameTools.GetHomingVector(this, input, homingLayers, homingAngle, maxDist, damageType);
	}

	protected virtual Vector3 getHomingVector(Vector3 input, LayerMask layer, float homingAngle = 15, float maxDist = 50)
	{
		return GameTools.GetHomingVector(this, input, layer, homingAngle, maxDist, damageType);
	}

	private void OnDestroy()
	{
		checkCollisionsOnDestroy();
	}

	/// <summary>
	/// The sphere of radius 0.5 moves 0.1 along transform.forward from the contact. applyDamage
	/// still checks alive, so damage is dealt only while the arrow counts as alive.
	/// </summary>
	void checkCollisionsOnDestroy()
	{
		if (Globals.instance != null)
		{
			RaycastHit[] arr = Physics.SphereCastAll(deathContactPoint, 0.5f, transform.forward, 0.1f, Globals.instance.enemyLayers);

			for (int i = 0; i < arr.Length; i++)
			{
				// Targets must be tagged Enemy and not invulnerable, and the arrow's damage must
				// be positive.
				if (arr[i].collider.gameObject.tag == "Enemy" && damage > 0)
				{
					Damageable dmg = arr[i].collider.GetComponent<Damageable>();
					if (dmg && !dmg.IsInvul())
					{
						applyDamage(dmg, arr[i].point - shootVector, arr[i].point, damage, poiseDamage, damageType);

					}
				}
			}


		}
	}

	/// <summary>
	/// Fetches renderers itself if called before Start.
	/// </summary>
	public void SetAllRenderersColor(Color c)
	{
		if (allRenderers == null)
			allRenderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < allRenderers.Length; i++)
		{
			allRenderers[i].material.SetColor("_Color", c);
		}
	}

	/// <summary>
	/// Casts 16 yaw-rotated rays, 8 angle steps each tried negative then positive, and returns the
	/// first unlit FireLamp met. Example: homingAngle 15 gives ±1.875, ±3.75 … ±15 degrees;
	/// straight ahead is never cast.
	/// </summary>
	public bool GetHomingLanternPosition(Vector3 input, out Vector3 outPos, float homingAngle = 15, float maxDist = 50)
	{
		LayerMask layer = homingLayers;
		Vector3 dir;

		int arrows = 8;
		float angleFactor = homingAngle / arrows;//Amount of degrees per arrow, in total multiplied by two
		float angle = 0;

		angle = 0;
		for (float j = 0; j < arrows; j += 1)
		{
			angle += angleFactor;
			// i takes only -1 and 1, because the next value, 3, fails the bound.
			for (float i = -1; i < 1.1f; i += 2)//This section of the angle check each arrow one way then the other
			{
				{
					dir = Quaternion.Euler(0, angle * i, 0) * input;

					RaycastHit[] hits = Physics.RaycastAll(transform.position, dir, maxDist, layer);

					// RaycastAll results are not ordered by distance, so the lamp found is the
					// first in the array, not the nearest.
					for (int h = 0; h < hits.Length; h += 1){					
						FireLamp flp = hits[h].collider.gameObject.GetComponent<FireLamp>();
						if (flp && !flp.IsOn())
						{
							outPos = flp.transform.position;
							return true;
						}
					}
				}
			}
		}

		outPos = Vector3.zero;
		return false;
	}

	/// <summary>
	/// True when already burning, or when the first homingLayers hit within 50 units along input is
	/// a FireLamp that IsOn.
	/// </summary>
	bool willBeOnFire(Vector3 input)
    {
		if (onFire) return true;

		LayerMask layer = homingLayers; 
		RaycastHit rch;
		if (Physics.Raycast(transform.position, input, out rch, 50, layer))
		{
			FireLamp flp = rch.collider.gameObject.GetComponent<FireLamp>();
			if (flp && flp.IsOn())
			{
				return true;
			}
		}

		return false;
	}
}
