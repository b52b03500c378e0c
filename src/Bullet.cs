/*
 * Base projectile. Shoot fetches the Rigidbody, sets velocity and marks the bullet alive.
 * FixedUpdate keeps it at a steady height, counts down pooled deactivation and sweeps ahead for
 * FireLamps to catch or pass on fire. Collisions reach destroySelf, which damages a Damageable
 * through applyDamage or treats the contact as a wall. It then either schedules deactivation for
 * pooled bullets or removes this component and the Rigidbody. Pooled bullets reuse one impact
 * object that PreSpawn creates.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
	public Damageable.DamageType damageType;
    public float shootSpeed;
	public GameObject impactPrefab;
	public GameObject bulletHolePrefab;

	public float damage= 1;
	public float poiseDamage = 0.5f;
	public bool fall;
	public float fallSpeed = 1;
	public float radius = 1;

	/// <summary>
	/// Set by Shoot, cleared by destroySelf; gates collision handling and elevation upkeep.
	/// </summary>
	protected bool alive;
	private float energyOffset;

	/// <summary>
	/// Travel direction as given to Shoot or set by ChangeDirection and Reflect; used to offset hit
	/// points behind contacts.
	/// </summary>
	protected Vector3 shootVector;
    /// <summary>
    /// shootSpeed × power; ChangeDirection and Reflect reuse it.
    /// </summary>
    protected float speed;
	protected TimedDelete deleter;
	protected ParticleSystem particles;
	protected Rigidbody body;
	protected MeshRenderer meshRenderer;
    protected Light lightSource;

	public string soundHitEventId = "ArrowHit";

    protected bool onFire;
	/// <summary>
	/// Lets a pool call PreSpawn early without Start creating a second impact object.
	/// </summary>
	bool didPreSpawn = false;

	protected Vector3 deathContactPoint;

	public bool pooled = false;
	/// <summary>
	/// Seconds until a pooled bullet deactivates; 0 means no countdown.
	/// </summary>
	float poolStopTimer = 0;

	public bool isFromPlayer = false;
	GameObject pooledImpact;

	protected virtual void Start()
    {
		deleter = GetComponent<TimedDelete>();
		particles = GetComponentInChildren<ParticleSystem>();
		meshRenderer = GetComponentInChildren<MeshRenderer>();
		lightSource = GetComponentInChildren<Light>();

		speed = shootSpeed;

		if (!didPreSpawn)
		{
			PreSpawn();
		}
	}

	/// <summary>
	/// Non-pooled bullets only set the flag; pooled ones get one inactive impact instance.
	/// </summary>
	public void PreSpawn()
	{
		didPreSpawn = true;

		if (pooled)
		{
			pooledImpact = Instantiate(impactPrefab, transform.position, Quaternion.identity);
			pooledImpact.SetActive(false);
		}
	}

	protected virtual void Update()
	{
		
	}

	protected virtual void FixedUpdate()
	{
		if (alive)
			maintainElevation();

		if (poolStopTimer > 0)
        {
			poolStopTimer -= Time.fixedDeltaTime;
			// destroySelf sets 1, so at a 0.02 s step the object deactivates after 50 steps.
			if (poolStopTimer <= 0)
            {
				gameObject.SetActive(false);
            }
        }

		// Runs even when not alive, so a bullet that has stopped can still catch or spread fire.
		fireCheck();
	}

	protected virtual void fireCheck()
    {
		if (body != null)
		{
			LayerMask layer = LayerMask.GetMask(new string[] { "NoArrows" });

			// Sweeps a radius-1 sphere along exactly one step of travel, e.g. speed 30 at 0.02 s
			// covers 0.6 units. A lit lamp sets the bullet on fire; later unlit lamps in the same
			// array are triggered once it burns.
			RaycastHit[] arr = Physics.SphereCastAll(body.position, 1, body.velocity.normalized, (body.velocity.magnitude) * Time.fixedDeltaTime, layer);

			if (arr != null)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					FireLamp flp = arr[i].collider.GetComponent<FireLamp>();
					if (flp)
					{
						if (flp.IsLit())
						{
							setOnFire();
						}
						else if (onFire)
						{
							flp.ArrowTrigger();
						}
					}
				}
			}


		}
		else
		{
			LayerMask layer = LayerMask.GetMask(new string[] { "NoArrows" });

			// Without a Rigidbody, a thin sphere covers 0.5 units forward from a point 2 units
			// behind the transform.
			RaycastHit[] arr = Physics.SphereCastAll(transform.position - transform .forward * 2, 0.1f, transform.forward, 0.5f, layer);

			if (arr != null)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					FireLamp flp = arr[i].collider.GetComponent<FireLamp>();
					if (flp)
					{
						if (flp.IsLit())
						{
							setOnFire();
						}
						else if (onFire)
						{
							flp.ArrowTrigger();
						}
					}
				}
			}

		}
	}

	protected virtual void setOnFire()
	{
		onFire = true;
		Debug.Log("SET ON FIRE");
	}

	public virtual void Shoot(Vector3 dir, float power = 1)
    {
		// body stays null until Shoot, which is why other methods test it.
		body = GetComponent<Rigidbody>();
		// Example: shootSpeed 40, power 0.5 gives speed 20; dir's length also scales the velocity.
		speed = shootSpeed * power;
		body.velocity = dir * speed;
		shootVector = dir;

		alive = true;
		if (pooled)
		{
			// Turns back on the visuals that destroySelf disabled on a pooled bullet.
			if (particles) particles.Play();
			if (meshRenderer) meshRenderer.enabled = true;
			if (lightSource) lightSource.enabled = true;
		}

		TimedDelete del = GetComponent<TimedDelete>();
		if (del)
			del.enabled = true;
    }

	public virtual void ChangeDirection(Vector3 newDir, float multiplier = 1)
    {
		// Flattens to the horizontal plane, and enforces a floor that persists: speed 12 becomes
		// 20, so multiplier 1.5 gives velocity 30.
		newDir.y = 0;
		shootVector = newDir.normalized;

		if (speed < 20)
			speed = 20;
		if (body)
			body.velocity = newDir.normalized * speed * multiplier;
	}

	protected virtual void OnCollisionEnter(Collision col)
	{
		// Bumpers are skipped on enter and handled in OnCollisionStay through GetHit every step of
		// contact.
		if (alive && !col.collider.gameObject.GetComponent<Bumper>())
			destroySelf(col);
	}

    protected virtual void OnCollisionStay(Collision col)
    {
        if (alive)
        {
            Bumper b = col.collider.gameObject.GetComponent<Bumper>();
            if (b)
            {               
                b.GetHit(this, col);
                return;
            }

            destroySelf(col);
        }
    }

	/// <summary>
	/// Probes below the predicted next position. Moving level or down over solid ground within
	/// radius snaps the bullet to radius above the hit. At or below player height plus 1 it stops
	/// falling; otherwise a falling bullet drops 6 × fallSpeed units per second.
	/// </summary>
	protected virtual void maintainElevation()
    {
        if (body)
        {
			RaycastHit rch;
			Vector3 pos = transform.position + body.velocity * Time.fixedDeltaTime;
			if (body.velocity.y <= 0 && Physics.Linecast(pos, pos - Vector3.up * radius, out rch, Globals.instance.solidLayers))
			{
				transform.position = new Vector3(transform.position.x, rch.point.y + 1 * radius, transform.position.z);
				fall = false;
			}
			else if (transform.position.y <= PlayerGlobal.instance.transform.position.y + 1)
			{
				fall = false;
			}
			else if (fall)
			{
				transform.position = new Vector3(transform.position.x, transform.position.y - Time.fixedDeltaTime * 6 * fallSpeed , transform.position.z);

			}
			// Vertical velocity is always zeroed, so only the steps above change height.
			body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
		}
    }

	public void Reflect(Vector3 normal)
    {
		// Vector3.Reflect expects a unit normal; a longer normal scales the result.
		Vector3 v = Vector3.Reflect(shootVector, normal);
		shootVector = v;
		body.velocity = shootVector * speed;
	}

	private void OnDrawGizmos()
    {
		if (body)
		{
			// Draws a one-unit line down from the predicted position, near the probe in
			// maintainElevation.
			Vector3 pos = transform.position + body.velocity * Time.fixedDeltaTime;
			Gizmos.DrawLine(pos, pos - Vector3.up);
		}
	}

	protected virtual void destroySelf(Collision col)
	{
		Debug.Log("HIT: " + col.gameObject.name);

		Damageable dmg = col.collider.gameObject.GetComponent<Damageable>();
		// Invulnerable Damageables are handled like walls.
		if (dmg && !dmg.IsInvul())
		{
			bool hitDealt = false;
			if (damage > 0)
			{
				hitDealt = applyDamage(dmg, col.contacts[0].point - shootVector, col.contacts[0].point, damage, poiseDamage, damageType);
			}
			
			// An unconfirmed hit returns with the bullet still alive, so OnCollisionStay retries
			// it.
			if (!hitDealt) return;

			Debug.Log("HIT CONF: " + col.gameObject.name);

			createSpark(col.contacts[0].point, -shootVector);

			SoundEngine.Switch("ArrowCollision", "Enemy", gameObject);
			if (soundHitEventId != "")
				SoundEngine.Event(soundHitEventId, gameObject);

		}
		else
		{
			destroyOnWall(col);
		}

		deathContactPoint = col.contacts[0].point;
		if (pooled)
        {
			poolStopTimer = 1;
        }
		else
        {
			// Removes only this component; TimedDelete, when present, gets timer 1.
			Destroy(this);
			if (deleter)
				deleter.timer = 1;
			Destroy(body);
		}

		if (particles)
			particles.Stop();
		if (meshRenderer)
			meshRenderer.enabled = false;
		if (lightSource)
			lightSource.enabled = false;
		// Cleared last so later contacts in this frame are ignored.
		alive = false;
	}

	protected virtual bool applyDamage(Damageable dmg, Vector3 p1, Vector3 p2, float damageValue, float poiseDamageValue, Damageable.DamageType t)
	{
		if (damage > 0)
		{
			// playerDamageOnly targets accept only bullets with isFromPlayer set; the gate also
			// reads the field damage.
			if (!dmg.playerDamageOnly || isFromPlayer)
				return dmg.ReceiveDamage(damageValue, poiseDamageValue, p1, p2, t);
		}

		return false;
	}

	protected virtual void destroyOnWall(Collision col)
    {
		createSpark(col.contacts[0].point - (shootVector * 0.1f), col.contacts[0].normal, true);

		float pcent = 1;
		if (pcent > 0)
        {
			
			ScreenShake.ShakeXY(1 * pcent, 2 * pcent, 8, 0, gameObject);
		}

		SoundEngine.Switch("ArrowCollision", "Wall", gameObject);
		if (soundHitEventId != "")
			SoundEngine.Event(soundHitEventId, gameObject);
	}

	protected virtual void createSpark(Vector3 pos, Vector3 n, bool scorch = false)
	{
		// Reuses the single pooled impact object, so a second spark moves the first one.
		if (pooled)
        {
			Debug.Log("SPARK IMPACT POOLED: " + pos);
			pooledImpact.transform.position = pos;
			pooledImpact.transform.rotation = Quaternion.LookRotation(n);
			pooledImpact.gameObject.SetActive(true);

			Explosion exp = pooledImpact.GetComponent<Explosion>();
			if (exp)
			{
				exp.ForceExplode();
			}
		}
		else if (impactPrefab)
		{
			GameObject impact = Instantiate(impactPrefab, pos, Quaternion.LookRotation(n));
			impact.transform.SetParent(GameRoom.GetCurrentContents());

			if (scorch && bulletHolePrefab)
			{
				float hDist = 0.1f;
				// Bullet holes are jittered up to 0.1 on each axis, face -n, and are scaled
				// uniformly between 0.8 and 1.4.
				GameObject bHole = Instantiate(bulletHolePrefab, pos + new Vector3(Random.Range(-hDist, hDist), Random.Range(-hDist, hDist), Random.Range(-hDist, hDist)), Quaternion.LookRotation(-n));
				bHole.transform.SetParent(GameRoom.GetCurrentContents());
				float scale = Random.Range(0.8f, 1.4f);
				bHole.transform.localScale = new Vector3(scale, scale, scale);
			}
		}

	}

	public void SetLightIntensity(float intensity, float range)
	{
		lightSource.intensity = intensity;
		lightSource.range = range;
	}

	public Vector3 GetVelocity()
	{
		return body.velocity;
	}

	public bool IsAlive()
	{
		return alive;
	}
}
