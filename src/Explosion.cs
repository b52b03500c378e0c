/*
 * Explosion effect and damage. doExplode fires the shake, optional lighting effects, damage checks
 * and sound at once. Update then runs a follow-up shake, the light fade and the lifetime, until
 * the object is destroyed or, when pooled, deactivated. Non-pooled instances explode in Start;
 * pooled ones wait for ForceExplode on each reuse. Damage uses two overlap spheres: a general one,
 * and an enemy-only one limited to Damageables flagged for it.
 */
using System;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public AnimationCurve curve;
    public float maxTime = 1f;
    public float screenShake = 1f;
    public float damage = 3f;
    protected float timer;
    private float shakeTimer = 0.15f;
    private Light localLight;
    public float damageRadius;
    public float enemyOnlyDamageRadius;
    public Damageable.DamageType dmgType = Damageable.DamageType.Explosion;
    public bool freezeFrames;
    public GameObject shadowCaster;
    public bool postProcess;
    public bool pooled;
    [HideInInspector]
    public bool playerBomb;

    private bool canDamagePlayer = true;

    public string soundId;

    public LayerMask layerMask;
    public LayerMask enemyLayerMask;

    public void ForceExplode()
    {
        doExplode();
    }

    private void doExplode()
    {
        timer = 0f;
        shakeTimer = 0.15f;
        localLight = GetComponentInChildren<Light>();
        if (freezeFrames) GameTools.WaitFrames(4);
        if (postProcess)
        {
            PostProcessCam_Explode.Explode(0.2f);
            if (localLight != null) localLight.enabled = true;
            if (shadowCaster != null)
            {
                shadowCaster.SetActive(true);
                // Each shadow-casting child is turned on, nudged by up to 2 units on each axis,
                // and then hidden in 30 of 100 cases.
                for (int i = 0; i < shadowCaster.transform.childCount; ++i)
                {
                    shadowCaster.transform.GetChild(i).gameObject.SetActive(true);
                    shadowCaster.transform.GetChild(i).localPosition += new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f));
                    if (UnityEngine.Random.Range(0, 100) < 30) shadowCaster.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            // Room lights go off while the post effect runs, and Update switches them back on once
            // it ends.
            if (GameRoom.currentRoom) GameRoom.currentRoom.LightSwitch(false);
        }

        if (screenShake > 0) ScreenShake.ShakeXY(30 * screenShake, 120 * screenShake, 8, 0, gameObject);

        checkDamage();

        if (soundId != "") SoundEngine.Event(soundId, gameObject);
    }

    protected virtual void Start()
    {
        if (!pooled) doExplode();
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (screenShake > 0)
        {
            shakeTimer -= Time.deltaTime;
            // A second, weaker shake comes 0.15 seconds after the blast; -100 marks it as done so
            // it fires only once.
            if (shakeTimer <= 0 && shakeTimer > -99f)
            {
                shakeTimer = -100f;
                ScreenShake.ShakeXY(12 * screenShake, 12 * screenShake, 12, 0, gameObject);
            }
        }

        timer += Time.deltaTime;
        if (timer > maxTime)
        {
            // Pooled explosions are only deactivated, and ForceExplode resets timer on reuse.
            // Clamping keeps timer / maxTime at 1 for the light curve.
            if (pooled) gameObject.SetActive(false);
            else Destroy(gameObject);
            timer = maxTime;
        }

        if (postProcess)
        {
            if (localLight != null && localLight.enabled && !PostProcessCam_Explode.IsActive())
            {
                localLight.enabled = false;
                if (GameRoom.currentRoom) GameRoom.currentRoom.LightSwitch(true);
                if (shadowCaster != null)
                {
                    shadowCaster.SetActive(false);
                }
            }
        }
        else
        {
            // Intensity follows curve over the lifetime ratio, e.g. curve(0.25) at 0.25 s with
            // maxTime 1.
            if (localLight) localLight.intensity = curve.Evaluate(timer / maxTime);
        }
    }

    /// <summary>
    /// Start runs before the first frame, so calling this right after Instantiate still affects a
    /// non-pooled explosion's damage.
    /// </summary>
    public void SetCanDamagePlayer(bool value = false)
    {
        canDamagePlayer = value;
    }

    private void checkDamage()
    {
        if (damageRadius > 0)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, damageRadius, layerMask);
            Damageable _d;
            Vector3 hit;
            for (int c = 0; c < cols.Length; ++c)
            {
                // The player is skipped only in this general sphere; the enemy-only sphere has no
                // player check.
                if (!canDamagePlayer && cols[c].gameObject.CompareTag("Player"))
                {
                    continue;
                }
                _d = cols[c].GetComponent<Damageable>();
                if (_d)
                {
                    // The hit point is the midpoint between the explosion and the collider's
                    // transform. Poise damage 99 and force 2 are fixed.
                    hit = (transform.position + cols[c].transform.position) * 0.5f;
                    // playerBomb wraps each ReceiveDamage call in SetPlayerBombPrep and
                    // ClearPlayerBombPrep on the target.
                    if (playerBomb) _d.SetPlayerBombPrep();
                    _d.ReceiveDamage(damage, 99, transform.position, hit, dmgType, 2f);
                    if (playerBomb) _d.ClearPlayerBombPrep();
                }
            }
        }

        if (enemyOnlyDamageRadius > 0)
        {
            Debug.Log("CHECK EXP");
            Collider[] cols = Physics.OverlapSphere(transform.position, enemyOnlyDamageRadius, enemyLayerMask);
            Damageable _d;
            Vector3 hit;
            for (int c = 0; c < cols.Length; ++c)
            {
                _d = cols[c].GetComponent<Damageable>();
                // A target inside both spheres that passes both filters is damaged once in each
                // pass.
                if (_d && _d.useLargeExplosionRadius)
                {
                    Debug.Log("HIT EXP: " + _d.name);
                    hit = (transform.position + cols[c].transform.position) * 0.5f;
                    if (playerBomb) _d.SetPlayerBombPrep();
                    _d.ReceiveDamage(damage, 99, transform.position, hit, dmgType, 2f);
                    if (playerBomb) _d.ClearPlayerBombPrep();
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, damageRadius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, enemyOnlyDamageRadius);
    }
}
