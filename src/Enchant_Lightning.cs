/*
 * Draws lightning from a struck point to nearby enemies and damages them once when a shock starts.
 * A shock sweeps a sphere around its origin and deals lightning damage to each living,
 * non-invulnerable, Enemy-tagged target. It records the survivors, or the corpses of those it
 * killed, then enables one pooled bolt per target plus spare bolts. LateUpdate keeps the bolts on
 * their targets and scatters the spares until shockTime runs out, then hides every bolt. Normal
 * hits start the single-target version at half damage; heavy attacks start the area version.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;

public class Enchant_Lightning : _Enchant
{
    public float radius = 8f;
    public float shockTime = 1f;

    public int excessBolts = 4;
    /// <summary>
    /// Random.Range(0, 100) yields 0 to 99, so a spare bolt sparks outward only when that roll
    /// exceeds this value; at the default 100 it never does.
    /// </summary>
    public int randomChance = 100;

    /// <summary>
    /// Transforms the bolts end on, aligned by index with boltList: bolt i serves target i, and the
    /// spare bolts take the indexes after the last target.
    /// </summary>
    private List<Transform> targetList = new List<Transform>();

    private LightningBoltScript[] boltList;

    private float currentRadius;
    private float timer;
    private Vector3 originPos;
    private Vector3 offset;
    
    public override void ActiveAbility(Damageable origin, float damageValue) {
        base.ActiveAbility(origin, damageValue);

        // The chain deals half the damage of the hit that triggered it, e.g. a 20 damage hit
        // shocks for 10 before the magic modifier.
        StartShock(origin, damageValue * 0.5f);
    }

    public override void ActiveHeavyAbility(Vector3 sourcePoint, float damageValue, float range) {
        StartShockAOE(sourcePoint, damageValue, range);
    }

    // Start is called before the first frame update
    void Start()
    {
        // The pool is every LightningBoltScript under this object; every loop caps its index at
        // this length.
        boltList = GetComponentsInChildren<LightningBoltScript>();
    }

    private void LateUpdate() {
        if(timer > 0) {
            // Keeps the origin on weaponBone while that transform exists, so the bolts move with
            // it.
            if(weaponBone != null) {
                originPos = weaponBone.position;
            }

            Vector3 randomPoint = Vector3.zero;
            timer -= Time.deltaTime;
            for(int i = 0; i < targetList.Count; i++) {
                if(i < boltList.Length) {
                    randomPoint.x = Random.Range(-currentRadius, currentRadius);
                    randomPoint.z = Random.Range(-currentRadius, currentRadius);
                    // Normalizing the random flat direction and rescaling it gives a start point
                    // within 0.5 units of the origin.
                    randomPoint = randomPoint.normalized * Random.Range(0, 0.5f);
                    boltList[i].StartObject.transform.position = (originPos + offset) + randomPoint;
                    if(targetList[i] != null) {
                        // Ends two units above the target; if the target is gone, the bolt keeps
                        // its last end point.
                        boltList[i].EndObject.transform.position = (targetList[i].transform.position + (Vector3.up * 2));
                    }
                }
            }

            for(int i = targetList.Count; i < targetList.Count + excessBolts; i++) {
                if(i < boltList.Length) {
                    randomPoint.x = Random.Range(-currentRadius, currentRadius);
                    randomPoint.z = Random.Range(-currentRadius, currentRadius);
                    randomPoint = randomPoint.normalized * Random.Range(0f, 2f);
                    boltList[i].StartObject.transform.position = (originPos + offset) + randomPoint;

                    if(Random.Range(0, 100) > randomChance) {
                        SoundEngine.Event("LightningSpark", PlayerGlobal.instance.gameObject);
                        randomPoint.x = Random.Range(-currentRadius, currentRadius);
                        randomPoint.z = Random.Range(-currentRadius, currentRadius);
                        // A spark ends on a ring between 80% and 100% of the current radius around
                        // the origin, without the height offset.
                        randomPoint = randomPoint.normalized * Random.Range(0.8f * currentRadius, currentRadius);
                        boltList[i].EndObject.transform.position = (originPos + randomPoint);
                    }else {
                        boltList[i].EndObject.transform.position = (originPos);
                    }
                }
            }

            if(timer <= 0) {
                // Hides the whole pool, not only the bolts this shock enabled.
                stopShock();
            }
        }
    }

    private void grabEnemyPositions() {
        Vector3 randomPoint = Vector3.zero;
        // Also takes one frame's time off the timer that the caller has just set.
        timer -= Time.deltaTime;
        for(int i = 0; i < targetList.Count; i++) {
            if(i < boltList.Length) {
                randomPoint.x = Random.Range(-currentRadius, currentRadius);
                randomPoint.z = Random.Range(-currentRadius, currentRadius);
                randomPoint = randomPoint.normalized * Random.Range(0, 2f);
                boltList[i].StartObject.transform.position = originPos + randomPoint;
                if(targetList[i] != null) {
                    boltList[i].EndObject.transform.position = (targetList[i].transform.position + (Vector3.up * 2));
                }else {
                    boltList[i].EndObject.transform.position = originPos;
                }
            }
        }
    }

    public void StartShock(Damageable origin, float damageValue) {
        // weaponBone is pointed at the struck target, so LateUpdate follows it.
        weaponBone = origin.transform;
        
        offset = Vector3.up * 2;
        originPos = origin.transform.position + offset;

        Debug.Log("Start shock");
        targetList.Clear();
        // Clearing the list and hiding the pool first means a new shock fully replaces one that is
        // still running.
        stopShock();

        SoundEngine.Event("LightningSpark", PlayerGlobal.instance.gameObject);
        currentRadius = radius;

        // After a kill, the bolts follow the corpse transform with no height offset, while
        // originPos, used for the sweep, keeps the two-unit lift.
        if(!origin.IsAlive()) {
            Transform corpseBone = origin.GetCorpseTransform();
            offset = Vector3.zero;
            weaponBone = corpseBone;
        }

        // A 0.1 unit sweep with mask -1 and triggers included acts as a near-overlap test on all
        // layers around originPos, so the direction hardly matters.
        RaycastHit[] enemies = Physics.SphereCastAll(originPos, radius, -PlayerGlobal.instance.transform.forward, 0.1f, -1, QueryTriggerInteraction.Collide);

        float finalDamage = damageValue * Inventory.GetMagicDamageModifier();

        for(int i = 0; i < enemies.Length; i++) {
            if(enemies[i].collider.tag == "Enemy") {
                Damageable d = enemies[i].collider.gameObject.GetComponent<Damageable>();

                // Contains stops an enemy with several colliders from being damaged twice; after a
                // kill, the corpse transform is listed instead, so a later collider of the same
                // enemy fails the IsAlive check.
                if(d != null && d.IsAlive() && !d.IsInvul() && !targetList.Contains(d.transform)) {
                    Debug.Log(enemies[i].collider.gameObject.name);

                    d.ReceiveDamage(finalDamage, 0f, PlayerGlobal.instance.transform.position, d.transform.position, Damageable.DamageType.Lightning, 1f);

                    if(d.IsAlive()) {
                        targetList.Add(d.transform);
                    }else {
                        Transform corpseBone = d.GetCorpseTransform();
                        if(corpseBone) {
                            targetList.Add(corpseBone);
                        }
                    }
                    Debug.Log("DO DAMAGE TO: " + d.name);
                }
            }
        }

        // Activates one bolt per target plus the spares, capped by the pool, e.g. 3 targets, 4
        // spares and a 10 bolt pool light 7 bolts.
        for(int i = 0; i < targetList.Count + excessBolts; i++) {
            if(i < boltList.Length) {
                boltList[i].gameObject.SetActive(true);
            }
        }

        timer = shockTime;

        grabEnemyPositions();

        Vector3 randomPoint = Vector3.zero;
        // Gives every active bolt a random first-frame end within radius of the origin,
        // overwriting the target ends just set; LateUpdate puts them back on their targets.
        for(int i = 0; i < targetList.Count + excessBolts; i++) {
            if(i < boltList.Length) {
                randomPoint.x = Random.Range(-radius, radius);
                randomPoint.z = Random.Range(-radius, radius);
                randomPoint = randomPoint.normalized * Random.Range(0, 0.5f);
                boltList[i].StartObject.transform.position = originPos + randomPoint;

                randomPoint.x = Random.Range(-radius, radius);
                randomPoint.z = Random.Range(-radius, radius);
                randomPoint = randomPoint.normalized * Random.Range(0, radius);
                boltList[i].EndObject.transform.position = originPos + randomPoint;
            }
        }
    }

    public void StartShockAOE(Vector3 sourcePoint, float damageValue, float maxRange) {
        // The area version is centred on the given point and range; originPos gets no lift here,
        // while offset still adds two units for LateUpdate.
        offset = Vector3.up * 2;
        originPos = sourcePoint;
        weaponBone = null;

        Debug.Log("Start shock");
        targetList.Clear();
        stopShock();

        currentRadius = maxRange;

        SoundEngine.Event("LightningSpark", PlayerGlobal.instance.gameObject);

        RaycastHit[] enemies = Physics.SphereCastAll(originPos, maxRange, -PlayerGlobal.instance.transform.forward, 0.1f, -1, QueryTriggerInteraction.Collide);

        float finalDamage = (damageValue) * Inventory.GetMagicDamageModifier();

        for(int i = 0; i < enemies.Length; i++) {
            if(enemies[i].collider.tag == "Enemy") {
                Damageable d = enemies[i].collider.gameObject.GetComponent<Damageable>();

                if(d != null && d.IsAlive() && !d.IsInvul() && !targetList.Contains(d.transform)) {
                    Debug.Log(enemies[i].collider.gameObject.name);

                    SoundEngine.Event("LightningDamage", d.gameObject);
                    d.ReceiveDamage(finalDamage, 0f, PlayerGlobal.instance.transform.position, d.transform.position, Damageable.DamageType.Lightning, 1f);
                    if(d.IsAlive()) {
                        targetList.Add(d.transform);
                    } else {
                        Transform corpseBone = d.GetCorpseTransform();
                        if(corpseBone) {
                            targetList.Add(corpseBone);
                        }
                    }
                    Debug.Log("DO DAMAGE TO: " + d.name);
                }
            }
        }

        for(int i = 0; i < targetList.Count + excessBolts; i++) {
            if(i < boltList.Length) {
                boltList[i].gameObject.SetActive(true);
            }
        }

        timer = shockTime;

        grabEnemyPositions();

        Vector3 randomPoint = Vector3.zero;
        // Places up to eight times the spare count; bolts beyond those activated above stay
        // hidden, and their ends land on a ring at 80% to 100% of the range.
        for(int i = 0; i < targetList.Count + (excessBolts*8); i++) {
            if(i < boltList.Length) {
                randomPoint.x = Random.Range(-maxRange, maxRange);
                randomPoint.z = Random.Range(-maxRange, maxRange);
                randomPoint = randomPoint.normalized * Random.Range(0, 0.5f);
                boltList[i].StartObject.transform.position = originPos + randomPoint;

                randomPoint.x = Random.Range(-maxRange, maxRange);
                randomPoint.z = Random.Range(-maxRange, maxRange);
                randomPoint = randomPoint.normalized * Random.Range(maxRange * 0.8f, maxRange);
                boltList[i].EndObject.transform.position = originPos + randomPoint;
            }
        }
    }

    private void stopShock() {
        for(int i = 0;i < boltList.Length;i++) {
            boltList[i].gameObject.SetActive(false);
        }
    }

    private void OnDrawGizmos() {
        Gizmos.DrawWireSphere(originPos, radius);
    }
}
