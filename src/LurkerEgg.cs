/*
 * Makes a damageable egg that bursts once: it spawns contentsPrefab launched away from a source
 * point, spawns explodePrefab, then destroys itself. A burst comes from the Lurker, the egg's own
 * death, or half a second of contact with the player.
 */
using UnityEngine;

public class LurkerEgg : DamageableCharacter
{
    public GameObject contentsPrefab;
    public GameObject explodePrefab;

    private bool didExplode;
    private float collideTimer;
    
    public void Explode(Vector3 source, float modifier =1f)
    {
        if (!didExplode)
        {
            didExplode = true;
            Vector3 dir = transform.position - source;
            dir.Normalize();
            // The jitter is added after normalizing; SpawnFromEgg normalizes the direction again.
            dir.x += Random.Range(-0.1f, 0.1f);
            dir.z += Random.Range(-0.1f, 0.1f);
            // Atan2(x, z) gives the yaw from +z, turning the spawned object toward its launch
            // direction.
            float rot = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            GameObject go = Instantiate(contentsPrefab, transform.position, Quaternion.Euler(0f, rot, 0f));
            go.transform.SetParent(GameRoom.GetCurrentContents());
            AI_Lurker spider = go.GetComponent<AI_Lurker>();
            if (spider)
            {
                spider.SpawnFromEgg(dir, modifier);
            }
            Instantiate(explodePrefab, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    protected override void onDeathActions()
    {
        base.onDeathActions();
        // The source is set about 2 units below the egg, so the contents launch mostly upward at
        // 0.6 strength.
        Vector3 _rand = new Vector3(Random.Range(-0.5f, 0.5f), -2f, Random.Range(-0.5f, 0.5f));
        Explode(transform.position + _rand, 0.6f);
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.rigidbody != null && collision.rigidbody.CompareTag("Player") && !didExplode)
        {
            // Contact time builds only while a player body stays touching; with 0.02 s steps it
            // bursts after 25 steps.
            collideTimer += Time.fixedDeltaTime;
            if (collideTimer >= 0.5f)
            {
                SoundEngine.Event("LurkerDodge", gameObject);
                Explode(collision.rigidbody.position, 0.5f);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody != null && collision.rigidbody.CompareTag("Player"))
        {
            // Each new contact restarts the half-second count.
            collideTimer = 0f;
        }
    }
}
