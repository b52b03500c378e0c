/*
 * Bullet variant that turns on physics and its sphere collider when shot, and destroys its own
 * object after the base impact handling. On impact it spawns an upright effect plus an optional
 * mark with random placement and scale, and always plays the snow impact sound.
 */
using UnityEngine;

public class Snowball : Bullet
{
    public float moveToGroundSpeed = 10.0f;

    protected override void Start()
    {
        base.Start();
        body = GetComponent<Rigidbody>();
    }

    public override void Shoot(Vector3 dir, float power = 1)
    {
        Debug.Log("Shoot snowball: " + dir);
        // Fetched again here so Shoot works even if it is called before Start has run.
        body = GetComponent<Rigidbody>();
        body.isKinematic = false;
        var col = GetComponent<SphereCollider>();

        if (col)
        {
            col.enabled = true;
        }

        base.Shoot(dir, power);

        Debug.Log(body.velocity);
    }

    protected override void destroySelf(Collision col)
    {
        base.destroySelf(col);
        Destroy(gameObject);
    }

    protected override void createSpark(Vector3 pos, Vector3 n, bool scorch = false)
    {
        if (impactPrefab)
        {
            Vector3 dif = transform.position - pos;
            // The effect always spawns rotated -90 about x, whatever the surface normal n is.
            Instantiate(impactPrefab, pos, Quaternion.Euler(-90f, 0f, 0f));

            if (scorch && bulletHolePrefab)
            {
                float randSphereRad = 0.1f;

                // The mark is offset up to 0.1 on each axis, faces into the surface through -n,
                // and gets a uniform scale between 0.8 and 1.4.
                var go = Instantiate(bulletHolePrefab, pos + new Vector3(Random.Range(-randSphereRad, randSphereRad), Random.Range(-randSphereRad, randSphereRad), Random.Range(-randSphereRad, randSphereRad)), Quaternion.LookRotation(-n));
                var scale = Random.Range(0.8f, 1.4f);
                go.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        SoundEngine.Event("YetiSnowImpact", gameObject);
    }
}
