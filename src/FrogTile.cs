/*
 * A floor tile that can shake and break in two ways, stay hidden, and fade back in. StartSuck or
 * PrepForExplode arm timer, and Update shakes the mesh until it runs out. The tile then either
 * spawns shrapnel pulled toward the suck target or deals itself explosion damage, which spawns
 * flying debris. Reset shows the tile again, blocks explosion damage for half a second and runs a
 * four second dissolve countdown that takes priority over shaking. IsActive counts a tile only
 * when its mesh is shown and it is not being sucked; FrogFloorHinge and FrogSeptre use this to
 * choose tiles.
 */
using System;
using UnityEngine;

public class FrogTile : Damageable
{
    public float shakeTime;
    public float shakePower;
    public float respawnTime;

    private MeshRenderer mesh;

    private Vector3 offset;

    private float timer;
    private bool dropped;

    public bool startEnabled = true;
    public bool canBeDestroyedByPlayerExplosion = true;

    private TemporaryParticles pSys;


    private float deleteTimer;

    private Vector3 startPos;
    private Vector3 ripPos;
    private float moveTween;
    public AnimationCurve suckCurve;
    public AnimationCurve heightCurve;
    public float liftHeight;
    private float dissolve;
    private float spawnTimer;

    private MaterialPropertyBlock _propBlock;

    private BoxCollider box;
    private GameNode node;

    [HideInInspector]
    public bool externallyUnlocked;

    protected override void Start()
    {
        base.Start();
        init();

        // FrogSeptre sets externallyUnlocked when it resets tiles from an unlocked key, and this
        // setup is then skipped.
        if (!externallyUnlocked)
        {
            if (startEnabled)
            {

                // A radius of 100 around the tile itself is passed to the material before the
                // reset.
                SetOrigin(transform.position, 100);
                Reset();
            }
            else
            {
                setEnable(false);
            }

        }
    }

    bool forceExplosion;
    private bool initialised;
    /// <summary>
    /// Arms a shake of t seconds that ends in self-inflicted explosion damage rather than a suck
    /// break.
    /// </summary>
    public void PrepForExplode(float t)
    {
        timer = t;
        dropped = true;
        forceExplosion = true;
        SoundEngine.Event("SwampKingPlatformRumble", this.gameObject);
    }


    /// <summary>
    /// Caches components and the starting position once. Reset also calls this, because another
    /// component may reset a tile before its Start has run.
    /// </summary>
    void init()
    {
        if (!initialised)
        {

            initialised = true;
            _propBlock = new MaterialPropertyBlock();

            startPos = transform.position;
            mesh = GetComponentInChildren<MeshRenderer>();
            pSys = GetComponentInChildren<TemporaryParticles>();
            box = GetComponent<BoxCollider>();
            node = GetComponentInChildren<GameNode>();
        }
    }

    void startCollapse()
    {
        forceExplosion = false;
        timer = shakeTime;
        dropped = true;
    }



    // Update is called once per frame
    protected virtual void Update()
    {
        if (spawnTimer > 0)
        {
            spawnTimer -= Time.deltaTime;
        }

        // The dissolve countdown lasts four seconds and blocks the shake branch meanwhile; at its
        // end _DissolveAmount is set to 1.
        if (dissolve > 0)
        {
            dissolve -= Time.deltaTime / 4f;
            if (dissolve <= 0)
            {
                dropped = false;
                updateDissolve(true);
            }
        }
        else if (timer > 0)//Shake and wait to explode!
        {
            // While the timer runs, each frame emits particles and sets a fresh random offset of
            // up to shakePower on each axis.
            pSys.Emit(0.8f);

            timer -= Time.deltaTime;

            offset.x = UnityEngine.Random.Range(-shakePower, shakePower);
            offset.y = UnityEngine.Random.Range(-shakePower, shakePower);
            offset.z = UnityEngine.Random.Range(-shakePower, shakePower);
            mesh.transform.localPosition = offset;

            if (timer <= 0)//EXPLODE!
            {
                mesh.transform.localPosition = Vector3.zero;

                ripPos = transform.position;
                // Forced explosions go through ReceiveDamage, so they do nothing if the tile was
                // reset less than half a second ago or is already hidden.
                if (forceExplosion)
                {
                    SoundEngine.Event("SwampKingEmerge", this.gameObject);

                    ScreenShake.ShakeXY(10, 60, 16, 0, null);
                    ReceiveDamage(1, 1, transform.position, transform.position, DamageType.Explosion);
                }
                else
                    destroyTile();
            }
        }
    }

    public void Reset(bool force = false)
    {
        init();
        Debug.Log("Reset FrogTile: " + IsActive() + " mesh? :" + mesh.enabled);

        // A non-forced reset affects only inactive tiles. force re-runs the reset on a tile that
        // is already shown, as loadKey in FrogSeptre does.
        if (!IsActive() | force)
        {
            sucked = false;
            offset.x = offset.y = offset.z = 0;
            mesh.transform.localPosition = offset;
            setEnable(true);

            // Explosion damage is ignored until this runs out.
            spawnTimer = 0.5f;

            dissolve = 1;
            updateDissolve(false);
        }
    }

    void updateDissolve(bool visible)
    {
        mesh.GetPropertyBlock(_propBlock);
        _propBlock.SetFloat("_DissolveAmount", visible? 1: 0);
        mesh.SetPropertyBlock(_propBlock);
    }

    public void SetOrigin(Vector3 p, float r)
    {
        mesh.GetPropertyBlock(_propBlock);
        _propBlock.SetVector("_SourcePoint", p);
        _propBlock.SetFloat("_Radius", r);
        mesh.SetPropertyBlock(_propBlock);
    }

    private Transform suckTransform;
    /// <summary>
    /// Marks the tile as sucked, which makes IsActive false at once. It then starts a shake of
    /// shakeTime seconds, after which destroyTile sends shrapnel toward toPoint.
    /// </summary>
    public void StartSuck(Transform toPoint)
    {
        sucked = true;
        moveTween = 0;
        startCollapse();
        suckTransform = toPoint;
    }
    private bool sucked;
    /// <summary>
    /// Stops a pending shake and clears the sucked state; a tile that has already broken stays
    /// hidden.
    /// </summary>
    public void CancelSuck()
    {
        sucked = false;
        moveTween = 0;
        timer = 0;
        dropped = false;
        offset = Vector3.zero;
        mesh.transform.localPosition = offset;
    }

    public GameObject destroyedTilePrefab;
    public GameObject destroyedTilePrefabExp;

    public bool IsSucked()
    {
        return sucked;
    }
    void destroyTile()
    {
        GameObject go = Instantiate(destroyedTilePrefab, transform.position, transform.rotation);
        SuckShrapnel[] shrap = go.GetComponentsInChildren<SuckShrapnel>();
        for (int i = 0; i < shrap.Length; i++)
        {
            shrap[i].StartSuck(suckTransform, heightCurve, liftHeight, suckCurve);
        }

        SoundEngine.Event("SwampKingPlatformSuckBreak", this.gameObject);

        setEnable(false);
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        // playerBombPrep comes from the base class. When it is set, a tile that forbids player
        // explosions refuses all damage.
        if (playerBombPrep && !canBeDestroyedByPlayerExplosion)
            return false;

        Debug.Log("DMG");
        if (spawnTimer <= 0 && type == DamageType.Explosion && mesh.enabled)
        {
            GameObject go = Instantiate(destroyedTilePrefabExp, transform.position + Vector3.up, transform.rotation);
            Rigidbody[] parts = go.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < parts.Length; i++)
            {
                Vector3 d = parts[i].position - transform.position;
                d.y = 0;
                // Each piece flies outward from the tile and upward. For example, an offset along
                // x gives (1, 0.5, 0) normalized, about (0.89, 0.45, 0), times a speed from 15 to
                // 30.
                parts[i].velocity = (d.normalized + Vector3.up * 0.5f).normalized * UnityEngine.Random.Range(15f, 30f);
                // Integer Random.Range excludes 45, so each spin axis gets a whole number from -45
                // to 44.
                parts[i].angularVelocity = new Vector3(UnityEngine.Random.Range(-45, 45), UnityEngine.Random.Range(-45, 45), UnityEngine.Random.Range(-45, 45));
            }

            setEnable(false);

            SoundEngine.Event("SwampKingPlatformBreak", this.gameObject);
        }

        return true;
    }

    public bool IsActive()
    {
        return mesh != null && mesh.enabled && !sucked;
    }

    /// <summary>
    /// Shows or hides the mesh and collider together, and unlocks or locks the tile's GameNode to
    /// match.
    /// </summary>
    void setEnable(bool m)
    {
        Debug.Log("Mesh Enable: " + m);
        mesh.enabled = m;
        box.enabled = m;
        if (m)
        {
            node.Unlock();
        }
        else
            node.Lock();
    }
}
