/*
 * A key pot that spawns a chasing projectile above itself when hit. When smashed, it plays an
 * extra sound on top of PotKey's counting.
 */
using UnityEngine;

public class PotSpell : PotKey
{
    public GameObject spellPrefab;

    protected override void hit(Vector3 v)
    {
        // Replaces the base hit entirely, since base.hit is not called.
        spawnSpell(v);
    }

    void spawnSpell(Vector3 v)
    {
        if (spellPrefab)
        {
            SoundEngine.Event("PotGhostAppear", gameObject);
            GameObject spell = Instantiate(spellPrefab, transform.position + Vector3.up, Quaternion.identity);
            
            spell.transform.SetParent(GameRoom.GetCurrentContents());
            ChaserBullet cb = spell.GetComponent<ChaserBullet>();
            // The projectile is parented under the current room and shot along v with a value of
            // 2.
            cb.Shoot(v, 2f);
        }
    }

    protected override void smashedPot()
    {
        base.smashedPot();
        SoundEngine.Event("MagicPotBreak", gameObject);

    }
}
