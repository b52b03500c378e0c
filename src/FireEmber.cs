/*
 * An ember flies along an animation curve from its spawn point toward a random offset, with a
 * small vertical drift of its own. When a short ray finds ground, it becomes a kinematic trigger
 * that burns anything Damageable it touches. Spawn picks the offset. FixedUpdate moves the ember,
 * counts down lifeTime and, once it is dead, shrinks it to nothing before destroying it.
 * LateUpdate keeps a glow on the ground below it that is larger the lower the ember is. WindBlow
 * lets an outside force shift the ember.
 */
using UnityEngine;

public class FireEmber : MonoBehaviour
{
    // Assets
    public AnimationCurve curve;
    public GameObject burnPrefab;

    public MeshRenderer glow;
    public ParticleSystem groundParticles;

    // Internal
    private Rigidbody body;
    private Vector3 vScale;

	// Ember properties
    private Vector3 startPos;
    private Vector3 targetPos;
    private Collider meshCollider;

    public float gravity = 0.1f;
    public float friciton = 0.98f;
    public float lifeTime = 5;

    private float curveTimer = 0f;
    private bool onGround = false;
    /// <summary>
    /// Only y is used. It is added to both startPos and targetPos while airborne, so the whole
    /// curved path first rises (from 0.05) and then sinks.
    /// </summary>
    private Vector3 velocity;

    private bool alive = true;
    private float scale = 1;

    private void Start()
    {
        body = GetComponent<Rigidbody>();
        meshCollider = body.GetComponent<Collider>();
    }

    public void Spawn(float minDistance, float maxDistance, Vector3 spawnScale)
    {
        body = GetComponent<Rigidbody>();

        // Random horizontal direction. The zero check matters because normalizing a zero vector
        // yields zero, which would collapse the target onto the start.
        targetPos = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
        if (targetPos.magnitude <= 0f)
        {
            targetPos = Vector3.right;
        }
        startPos = transform.position;
        velocity.y = 0.05f;
        // A distance is picked between min and max, then stretched per axis. For example,
        // direction (0.6, 0, 0.8), distance 4 and spawnScale (2, 1, 1) give an offset of (4.8, 0,
        // 3.2).
        targetPos = targetPos.normalized * Random.Range(minDistance, maxDistance);
        targetPos.x *= spawnScale.x;
        targetPos.y *= spawnScale.y;
        targetPos.z *= spawnScale.z;
    }

    private void FixedUpdate()
    {
        if (alive)
        {
            // A 0.5-unit downward ray decides landing. onGround is never cleared, so curve motion
            // stops for good; if the ray later misses, the body turns dynamic and physics moves it
            // instead.
            bool isOnGroundNow = Physics.Raycast(transform.position, Vector3.down, 0.5f, Globals.instance.solidLayers);
            if (!isOnGroundNow)
            {
                startPos += velocity;
                targetPos += velocity;

                meshCollider.isTrigger = false;
                body.isKinematic = false;

                groundParticles.Stop();
            }
            else
            {
                onGround = true;

                groundParticles.Play();

                meshCollider.isTrigger = true;
                body.isKinematic = true;
            }

            // Falling drift is capped, because gravity only applies while velocity.y is above
            // -0.1.
            if (velocity.y > -0.1f)
            {
                velocity.y -= gravity * Time.fixedDeltaTime;
            }

            lifeTime -= Time.fixedDeltaTime;
            if (lifeTime <= 0)
            {
                die();
            }

            if (!onGround)
            {
                // curveTimer stops at about one second, so the curve's value there fixes the final
                // offset. Position is written directly rather than through the body.
                if (curveTimer < 1.0f)
                {
                    curveTimer += Time.fixedDeltaTime;
                }
                transform.position = startPos + (curve.Evaluate(curveTimer) * targetPos);
            }
        }
		else
		{
            // A dead ember shrinks by one scale unit per second, so starting from 1 it is
            // destroyed after about a second.
            scale -= Time.fixedDeltaTime;
            vScale.x = vScale.y = vScale.z = scale;
            transform.localScale = vScale;
            if(scale <= 0)
			{
                Destroy(this.gameObject);
			}
		}
    }

    private void LateUpdate()
    {
        updateGroundGlow();
    }

    private void updateGroundGlow()
    {
        RaycastHit tHit;
        bool isOnGroundNow = Physics.Raycast(transform.position, Vector3.down, out tHit, 20, Globals.instance.solidLayers);
        if (isOnGroundNow)
        {
            glow.transform.position = tHit.point + (Vector3.up * 0.1f);

            // Glow size is 16 / distance, with distance floored at 1.5 and the result floored at
            // 2.5, then times 0.7. At 4 units that gives 2.8; at 10 units 1.6 is raised to 2.5,
            // giving 1.75. Ground beyond 20 units leaves the glow in place.
            float distance = tHit.distance;
            if (distance < 1.5f)
            {
                distance = 1.5f;
            }

            float glowVal = 16f / distance;
            if (glowVal < 2.5f)
            {
                glowVal = 2.5f;
            }
            glow.transform.localScale = Vector3.one * glowVal * 0.7f;
        }
    }

    private void die()
    {
        if (alive)
        {
            alive = false;

            ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in ps)
            {
                p.Stop();
            }
        }
    }

	private void OnTriggerEnter(Collider other)
	{
        Damageable d = other.transform.GetComponent<Damageable>();
		// alive stops a dying ember from hitting again. The burn object is parented to the target
		// so it moves with it.
		if (alive && d != null && !d.IsInvul())
		{
            d.ReceiveDamage(1f, 0, transform.position, other.transform.position, Damageable.DamageType.Fire, 1f);

            BurnDebuff spark = Instantiate(burnPrefab, d.transform).GetComponent<BurnDebuff>();
            if (spark)
            {
                spark.Init(d);
            }

            body.isKinematic = true;
            die();
        }
	}

    public void WindBlow(Vector3 v)
    {
        // An airborne ember follows the curve, so wind shifts its target, weighted by the curve
        // value. A kinematic ember is moved directly.
        if (!body.isKinematic)
        {
            targetPos += v * Time.fixedDeltaTime;
        }
        else
        {
            transform.position += v * Time.fixedDeltaTime;
        }
    }
}
