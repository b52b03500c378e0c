/*
 * Manages a dead enemy's ragdoll. After six seconds of physics it strips joints, bodies and
 * colliders so the corpse stays where it lies. It can also dissolve the corpse through a shader
 * value, drop a soul, and remove it. Init caches child components and per-renderer material copies
 * once and must run before FixedUpdate or updateDissolve use them; Start calls it, but it can be
 * called earlier. Both the freeze and the dissolve can reach end(), which moves survivingObjects
 * out before the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollControl : MonoBehaviour
{
    private List<Material> materials = new List<Material>();
    private float physicsKillTimer = 6.0f;
    /// <summary>
    /// Starts at -1 so the shader value stays at 0 for the first 1.5 s of dissolving.
    /// </summary>
    private float dissolve = -1.0f;
    public static bool dissolveCorpses = false;
    private bool localDissolve = false;
    public bool destroyOnDissolve = true;

    public GameObject[] survivingObjects;

    SkinnedMeshRenderer[] renderers;
    MeshRenderer[] stdRenderers;
    EnemyDrop drop;

    private bool initialisedRagdoll = false;

    private Rigidbody body;
    private Rigidbody[] bodies;
    private Collider[] colliders;
    private Joint[] joints;

    public bool separateSurvivngObjects = false;

    private RagdollWaterChecker[] totalWcList;
    private RagdollImpact[] impactList;

    private int phase = 0;

    private bool droppedSoul = false;
    private bool done = false;

    private void Awake()
    {
        // The static setting is copied on Awake, so this ragdoll keeps dissolving even if the flag
        // is cleared later.
        localDissolve = dissolveCorpses;
    }

    // Start is called before the first frame update
    void Start()
    {
        Init();
        ParticleSystem glows = GetComponent<ParticleSystem>();
        if(glows != null)
        {
            glows.Play();
        }
    }

    public void Init()
    {
        if (!initialisedRagdoll)
        {
            // The guard makes repeated calls do nothing.
            bodies = GetComponentsInChildren<Rigidbody>();
            initialisedRagdoll = true;

            drop = GetComponentInChildren<EnemyDrop>();
            renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            stdRenderers = GetComponentsInChildren<MeshRenderer>();
            totalWcList = GetComponentsInChildren<RagdollWaterChecker>();
            impactList = GetComponentsInChildren<RagdollImpact>();

            Bounds ragdollBounds = new Bounds(Vector3.zero, Vector3.one * 15);
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderer.materials returns per-renderer instances. They are collected so the
                // dissolve can drive them and OnDestroy can free them.
                for (int j = 0; j < renderers[i].materials.Length; j++)
                {
                    materials.Add(renderers[i].materials[j]);
                }
                // Every skinned renderer gets the same fixed 15-unit box around its local origin
                // for culling.
                renderers[i].localBounds = ragdollBounds;
            }
            for (int i = 0; i < stdRenderers.Length; i++)
            {
                for (int j = 0; j < stdRenderers[i].materials.Length; j++)
                {
                    materials.Add(stdRenderers[i].materials[j]);
                }
            }

            // GetBody returns this first Rigidbody found, which may be on this object or a child.
            body = GetComponentInChildren<Rigidbody>();
            colliders = GetComponentsInChildren<Collider>();
            joints = GetComponentsInChildren<Joint>();
        }
    }

    public Rigidbody GetBody()
    {
        return body;
    }

    private void OnDestroy()
    {
        // Only the renderers still under this object; survivingObjects moved out by end() keep theirs.
        Renderer[] current = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < current.Length; i++)
        {
            Material[] mats = current[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                if (materials.Contains(mats[j]))
                {
                    Destroy(mats[j]);
                }
            }
        }
    }

    private void removeJoints()
    {
        // Falls back to a fresh lookup if Init never ran or found no joints.
        if(joints == null || joints.Length == 0)
        {
            joints = GetComponentsInChildren<Joint>();
        }
        for (int i = 0; i < joints.Length; i++)
        {
            if (joints[i] != null)
            {
                joints[i].connectedBody = null;
                Destroy(joints[i]);
            }
        }
    }

    private void FixedUpdate()
    {
        if (physicsKillTimer > 0)
        {
            physicsKillTimer -= Time.fixedDeltaTime;
            if(physicsKillTimer <= 0)
            {
                // Joints are removed before the rigidbodies below because a Joint requires the
                // Rigidbody on its object.
                removeJoints();
                if(separateSurvivngObjects)
                {
                    end();
                    // Colliders are looked up again after end() reparents survivingObjects, so the
                    // survivors' colliders are not destroyed.
                    colliders = GetComponentsInChildren<Collider>();
                }
                for (int i = 0; i < totalWcList.Length; i++)
                {
                    if (totalWcList[i] != null)
                    {
                        Destroy(totalWcList[i]);
                        totalWcList[i] = null;
                    }
                }
                for (int i = 0; i < impactList.Length; i++)
                {
                    if (impactList[i] != null)
                    {
                        Destroy(impactList[i]);
                    }
                }
                for (int i = 0; i < bodies.Length; i++)
                {
                    if(bodies[i] != null)
                    {
                        // Each body is stopped and frozen before removal, leaving the limbs where
                        // they lie.
                        bodies[i].velocity = Vector3.zero;
                        bodies[i].constraints = RigidbodyConstraints.FreezeAll;
                        Destroy(bodies[i]);
                    }
                }
                for (int i = 0; i < colliders.Length; i++)
                {
                    Destroy(colliders[i]);
                }
                // Disabling stops Update too; a dissolve running from the start has already
                // finished at 3 s.
                this.enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // done stops the dissolve after end(), which matters when destroyOnDissolve is false and
        // the object remains.
        if (dissolveCorpses || localDissolve)
        {
            if (!done)
            {
                updateDissolve();
            }
        }
    }

    private void updateDissolve()
    {
        float result = 0;
        // dissolve rises from -1 to 1 at 1/1.5 per second. The shader value is 0 until 1.5 s, the
        // soul drops at 0.6 (2.4 s), and end runs at 1 (3 s).
        dissolve += Time.deltaTime / 1.5f;

        if (dissolve < 0)
        {
            result = 0;
        }
        else
        {
            result = dissolve;
        }

        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].SetFloat("_DissolveAmount", result);
        }
        if (dissolve >= 0.6f && !droppedSoul)
        {
            dropSoul();
        }
        if (dissolve >= 1)
        {
            end();
        }
    }

    private void dropSoul()
    {
        // The flag is set even without an EnemyDrop, so the drop is attempted only once.
        if (drop != null)
        {
            drop.DropSoul();
        }
        droppedSoul = true;
    }

    private void end()
    {
        for (int i = 0; i < survivingObjects.Length; i++)
        {
            // Survivors move to this object's parent so they outlive the Destroy below.
            survivingObjects[i].transform.SetParent(transform.parent);
        }
        if (destroyOnDissolve)
        {
            Destroy(gameObject);
        }
        done = true;
    }
}
