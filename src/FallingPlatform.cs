/*
 * A platform that collapses when the player lands on it and later respawns. A player collision
 * starts an optional delay, then a shake phase that jitters the mesh and emits particles. After
 * the shake, the rigidbody is released to fall and spin while its colour darkens with the fall
 * distance. After respawnTime the platform snaps back to its start pose and dissolves in with the
 * respawn material before it can fall again. Disabling the object or calling ForceReset restores
 * it at once.
 */
using UnityEngine;

public class FallingPlatform : MonoBehaviour
{
    public float shakeDelay;
    public float shakeTime;
    public float shakePower;

    public float minFallDistance;
    public float maxFallDistance;

    public float respawnTime;
    public Material respawnMaterial;

    Rigidbody body;
    MeshRenderer mesh;

    Vector3 offset;
    Vector3 m_EulerAngleVelocity;

    float timer;

    bool dropped;

    TemporaryParticles pSys;
    float deleteTimer;

    Vector3 startPos;
    Quaternion startRotation;

    Material baseMaterial;

    float delayTimer;
    float deadTimer;

    float dissolve;
    MaterialPropertyBlock _propBlock;
    // Start is called before the first frame update
    bool didInit;
    void Start()
    {
        didInit = true;
        _propBlock = new MaterialPropertyBlock();
        startPos = transform.position;
        startRotation = transform.rotation;
        mesh = GetComponentInChildren<MeshRenderer>();
        body = GetComponent<Rigidbody>();
        pSys = GetComponentInChildren<TemporaryParticles>();
        // Reading mesh.material gives this renderer its own material instance, so the darkening in
        // updateMaterial affects only this platform.
        baseMaterial = mesh.material;
    }

    /// <summary>
    /// Set by ForceReset for half a second so that a fresh contact does not trigger the platform
    /// straight away.
    /// </summary>
    float cannotFallCooldown;

    private void OnCollisionEnter(Collision collision)
    {
        if (!dropped)
        {
            if (cannotFallCooldown <= 0)
            {
                // While the Lightfoot enchant is active, landing never starts a collapse.
                if (!(EnchantController.instance && EnchantController.instance.Lightfoot()))
                {
                    Debug.Log("COLLISION: " + collision.gameObject.name);
                    if (collision.gameObject.CompareTag("Player"))
                    {
                        delayTimer = shakeDelay;
                        SoundEngine.Event("FallingPlatformStart", gameObject);
                        // dropped is set at trigger time, so further collisions during the delay
                        // and shake are ignored.
                        dropped = true;
                        if (shakeDelay <= 0)
                        {
                            startCollapse();
                        }
                    }
                }
            }
        }
    }

    void startCollapse()
    {
        // A nonzero timer starts the shake branch in Update.
        timer = shakeTime;
        dropped = true;
    }

    private void OnDisable()
    {
        if (didInit)
        {
            hardReset();
        }
    }

    void hardReset()
    {
        // Reset returns the pose and starts a dissolve-in. The lines below cancel that dissolve
        // and restore the base material, so a hard reset is instant.
        Reset();
        if (pSys)
        {
            pSys.Stop();
        }
        delayTimer = 0;
        timer = 0;
        dissolve = 0;
        updateDissolve();
        dropped = false;
        mesh.material = baseMaterial;
    }

    public void ForceReset()
    {
        cannotFallCooldown = 0.5f;
        hardReset();
    }

    void Update()
    {
        // The branches below run one phase per frame, in order of priority: dissolve-in, trigger
        // delay, shake, then falling.
        if (cannotFallCooldown > 0)
        {
            cannotFallCooldown -= Time.deltaTime;
        }
        if (dissolve > 0)
        {
            // Dissolve drops from 1 to 0 in half a second. Only then is dropped cleared, so the
            // platform cannot be triggered while it is fading in.
            dissolve -= Time.deltaTime / 0.5f;
            updateDissolve();
            if (dissolve <= 0)
            {
                dropped = false;
                mesh.material = baseMaterial;
            }
        }
        else if (delayTimer > 0)
        {
            delayTimer -= Time.deltaTime;
            if (delayTimer <= 0)
            {
                startCollapse();
            }
        }
        else if (timer > 0)
        {
            pSys.Emit(0.8f);
            timer -= Time.deltaTime;
            offset.x = Random.Range(-shakePower, shakePower);
            offset.y = Random.Range(-shakePower, shakePower);
            offset.z = Random.Range(-shakePower, shakePower);
            mesh.transform.localPosition = offset;
            // When the shake ends, the mesh is recentred and the physics body takes over.
            if (timer <= 0)
            {
                mesh.transform.localPosition = Vector3.zero;
                body.isKinematic = false;
            
            m_EulerAngleVelocity.x = Random.Range(-1f,1f);
            m_EulerAngleVelocity.y = Random.Range(-1f,1f);
            m_EulerAngleVelocity.z = Random.Range(-1f,1f);

                // A zero vector would normalise to zero and give no spin, so it is replaced with a
                // fixed direction.
                if (m_EulerAngleVelocity.magnitude <= 0)
                {
                    m_EulerAngleVelocity = Vector3.one;
                }
                // A random axis is set at 25 degrees per second, applied each frame through
                // MoveRotation while the platform falls.
                m_EulerAngleVelocity = m_EulerAngleVelocity.normalized * 25;
                SoundEngine.Event("FallingPlatformFall", gameObject);
            }
        }
        else if (dropped)
        {
            Quaternion deltaRotation = Quaternion.Euler(m_EulerAngleVelocity * Time.deltaTime);
            body.MoveRotation(body.rotation * deltaRotation);
            updateMaterial();
            deadTimer += Time.deltaTime;
            // deadTimer counts from the moment the platform is released, so respawnTime is
            // measured from the start of the fall.
            if (deadTimer > respawnTime)
            {
                Reset();
            }
        }
    }

    void updateMaterial()
    {
        // Maps the distance fallen to the range 0 to 1 between the two limits. With limits 2 and
        // 10, a fall of 6 gives (6-2)/8 = 0.5, a mid grey.
        float height = startPos.y - transform.position.y - minFallDistance;
        height /= (maxFallDistance - minFallDistance);
        if (height < 0)
        {
            height = 0;
        }
        else if (height > 1)
        {
            height = 1;
        }

        baseMaterial.color = Color.Lerp(Color.white, Color.black, height);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + Vector3.down * minFallDistance, new Vector3(8, 1, 8f));
        Gizmos.DrawWireCube(transform.position + Vector3.down * maxFallDistance, new Vector3(8, 1, 8f));
    }

    public void Reset()
    {
        transform.position = startPos;
        transform.rotation = startRotation;

        baseMaterial.color = Color.white;

        deadTimer = 0;
        body.isKinematic = true;
        body.velocity = Vector3.zero;
        mesh.material = respawnMaterial;
        dissolve = 1;
        updateDissolve();
        // Randomises the dissolve texture offset so each respawn shows a different pattern.
        respawnMaterial.SetTextureOffset("_DissolveTex", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
    }

    void updateDissolve()
    {
        mesh.GetPropertyBlock(_propBlock);
        _propBlock.SetFloat("_DissolveAmount", dissolve);
        mesh.SetPropertyBlock(_propBlock);
    }
}
