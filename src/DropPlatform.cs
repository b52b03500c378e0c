/*
 * When the base lock unlocks, the platform comes loose from its parent, is handed to the physics
 * engine and tumbles about a random axis. While falling it darkens, and it destroys itself
 * killTime seconds later. Start records the starting height and the renderer's material, and
 * updateMaterial later uses both to turn fall depth into a white-to-black tint. Drop acts only
 * once, because the dropped flag makes later calls do nothing.
 */
using UnityEngine;

public class DropPlatform : BaseLock {
    Rigidbody body;
    MeshRenderer mesh;

    Vector3 offset;
    Vector3 m_EulerAngleVelocity = new Vector3();
    float timer;

    public float minFallDistance = 0;
    public float maxFallDistance = 0;

    bool dropped;

    float deleteTimer = 0;

    Vector3 startPos;
    Quaternion startRotation;

    /// <summary>
    /// Read through MeshRenderer.material, which gives this renderer its own material instance, so
    /// tinting it leaves other platforms unchanged.
    /// </summary>
    Material baseMaterial;
    float killTime = 5;
    /// <summary>
    /// Counts seconds since the drop; Update destroys the object once this passes killTime.
    /// </summary>
    float deadTimer = 0;

    protected override void doUnlock()
    {
        base.doUnlock();

        Drop();
    }

    protected override void Start()
    {
        base.Start();

        startPos = transform.position;
        startRotation = transform.rotation;

        mesh = GetComponent<MeshRenderer>();
        body = GetComponent<Rigidbody>();

        baseMaterial = mesh.material;
    }

    public void Drop()
    {
        if (!dropped)
        {
            dropped = true;
            // Detaching keeps a moving parent from carrying the body after physics takes over.
            transform.parent = null;
            body.isKinematic = false;
            body.velocity = Vector3.zero;


            m_EulerAngleVelocity.x = Random.Range(-1f, 1f);
            m_EulerAngleVelocity.y = Random.Range(-1f, 1f);
            m_EulerAngleVelocity.z = Random.Range(-1f, 1f);
            // If all three random components came out zero, normalizing would give a zero vector,
            // so Vector3.one supplies a usable axis.
            if (m_EulerAngleVelocity.magnitude <= 0)
            {
                m_EulerAngleVelocity = Vector3.one;
            }
            // Spins at 25 degrees per second about the random axis, or about 0.42 degrees per
            // frame at 60 fps.
            m_EulerAngleVelocity = m_EulerAngleVelocity.normalized * 25f;     
        }
    }

    protected override void Update()
    {
        base.Update();
        if (dropped)
        {
            Quaternion deltaRotation = Quaternion.Euler(m_EulerAngleVelocity * Time.deltaTime);
            body.MoveRotation(body.rotation * deltaRotation);
            updateMaterial();

            deadTimer += Time.deltaTime;
            if (deadTimer > killTime)
            {
                Destroy(gameObject);
            }
        }
    }

    void updateMaterial()
    {
        // Fall depth past minFallDistance, spread over maxFallDistance. With min 2 and max 8, a
        // 6-unit drop gives (6-2)/8 = 0.5, a mid grey.
        float t = (startPos.y - transform.position.y - minFallDistance) / maxFallDistance;
        if (t < 0)
        {
            t = 0;
        }
        else
        {
            if (t > 1)
            {
                t = 1;
            }
        }
        baseMaterial.color = Color.Lerp(Color.white, Color.black, t);
    }
}
