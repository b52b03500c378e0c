/*
 * Makes a breakable block that yields only to explosion damage with poiseDmg of at least 2. It
 * then drops its main collider and nav mesh cut, reveals the hidden secret, hides the solid one
 * and launches child rigidbodies as debris, which Update shrinks. A linked BaseKey records the
 * break, so a later Start with the key already unlocked removes the cube at once.
 */
using UnityEngine;

public class SmashCube : Damageable
{
    public MeshRenderer hiddenSecret;
    public GameObject solidSecret;
    public bool startInvisible;
    public BaseKey key;
    Rigidbody[] bodies;
    MeshRenderer[] mesh;
    BoxCollider mainCollider;
    public MeshRenderer shineMesh;
    float shrinkTween = 1f;
    bool destroyed;
    public bool destroyCompletely;
    MeshCollider[] colliders;
    Pathfinding.NavmeshCut navMeshCut;
    MeshRenderer baseMesh;

    Vector3 scale;

    protected override void Start()
    {
        base.Start();
        baseMesh = GetComponent<MeshRenderer>();
        navMeshCut = GetComponent<Pathfinding.NavmeshCut>();
        mainCollider = GetComponent<BoxCollider>();
        bodies = GetComponentsInChildren<Rigidbody>();
        mesh = GetComponentsInChildren<MeshRenderer>();
        // Hides every child renderer, including the debris, then re-enables only the base mesh and
        // shine; debris colliders stay off until the smash.
        for (int i = 0; i < mesh.Length; i++)
        {
            mesh[i].enabled = false;
        }
        if (shineMesh)
        {
            shineMesh.enabled = true;
        }
        baseMesh.enabled = true;
        colliders = GetComponentsInChildren<MeshCollider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
        // A key already unlocked means this cube was broken before, so it applies the broken state
        // and destroys itself.
        if (key && key.IsUnlocked())
        {
            mainCollider.enabled = false;
            if (hiddenSecret)
            {
                hiddenSecret.enabled = true;
            }
            if (solidSecret)
            {
                solidSecret.SetActive(false);
            }
            destroyed = true;
            Destroy(gameObject);
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
    {
        // Any other damage is ignored, though true is returned either way.
        if (type == DamageType.Explosion && poiseDmg>=2f)
        {
            Debug.Log("SMASH CUBE");
            mainCollider.enabled = false;
            if (hiddenSecret)
            {
                hiddenSecret.enabled = true;
            }
            if (solidSecret)
            {
                solidSecret.SetActive(false);
            }
            destroyed = true;
            if (navMeshCut)
            {
                navMeshCut.enabled = false;
            }
            for (int i = 0; i < bodies.Length; i++)
            {
                if (bodies[i]!=null)
                {
                    bodies[i].isKinematic = false;
                    Vector3 dirToDebris = bodies[i].position - hitPos;
                    // Velocity points away from the hit, tilted up by 0.2, times 10: debris one
                    // unit east of the hit gets (10, 2, 0).
                    bodies[i].velocity = (dirToDebris.normalized + Vector3.up * .2f) * 10f;
                    // mesh[0] is the cube's own mesh; the debris meshes follow it.
                    if (i + 1 < mesh.Length)
                    {
                        mesh[i + 1].enabled = true;
                    }
                }              
            }
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = true;
            }
            SoundEngine.Event("CrackedBlockBreak", gameObject);
            baseMesh.enabled = false;
            if (shineMesh)
            {
                shineMesh.enabled = false;
            }
            if (key)
            {
                key.Unlock();
            }
        }
        return true;
    }

    private void Update()
    {
        // Debris shrinks from full size at one unit per second, stopping at half size, or at zero
        // with destroyCompletely, which then destroys the object.
        float destroyTimeScalar = .5f;
        if (destroyCompletely)
        {
            destroyTimeScalar = 0f;
        }
        if (destroyed && shrinkTween>destroyTimeScalar)
        {
            shrinkTween -= Time.deltaTime;
            if (shrinkTween <= destroyTimeScalar)
            {
                shrinkTween = destroyTimeScalar;
                if (destroyCompletely)
                {
                    Destroy(gameObject);
                }
            }
            // The same uniform scale is written to every debris body each frame.
            scale.x = scale.y = scale.z = shrinkTween;
            for (int i = 0; i < bodies.Length; i++)
            {
                bodies[i].transform.localScale = scale;
            }
        }
    }
}
