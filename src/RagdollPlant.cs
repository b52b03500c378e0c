/*
 * Fades a plant ragdoll by raising a _Decay shader value on all its skinned meshes through a
 * shared property block, then destroys it.
 */
using UnityEngine;


public class RagdollPlant : MonoBehaviour
{
    public GameObject[] survivingObjects;

    SkinnedMeshRenderer[] meshes;
    EnemyDrop drop;

    bool initialisedRagdoll;
    private Rigidbody body;

    MaterialPropertyBlock _propBlock;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        // The guard lets other code call Init before Start, to reach GetBody early, without
        // collecting components twice.
        if (!initialisedRagdoll)
        {
            initialisedRagdoll = true;
            drop = GetComponentInChildren<EnemyDrop>();
            meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
            body = GetComponentInChildren<Rigidbody>();
            _propBlock = new MaterialPropertyBlock();
        }
    }

    public Rigidbody GetBody()
    {
        return body;
    }

    float decay;

    private void Update()
    {
        updateDead();
        
    }

    void updateDead()
    {
        // decay grows by half the elapsed frame time each frame, so it rises by 0.5 per second
        // and the object is destroyed after about four seconds.
        if (decay < 2)
        {
            decay += Time.deltaTime / 2;
            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].GetPropertyBlock(_propBlock);
                _propBlock.SetFloat("_Decay", decay);
                meshes[i].SetPropertyBlock(_propBlock);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
