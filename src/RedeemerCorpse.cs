/*
 * Plays the boss's death collapse. Each Rigidbody in bodies stops being kinematic once a scaled
 * timer passes its matching dropTime, with a sound for each piece. When every piece has dropped,
 * the renderers in meshes switch to their matching materials and a dissolve value rises by a
 * quarter per second, reaching the shader once it is positive. At 1 the object is destroyed and
 * its BaseKey is unlocked.
 */
using UnityEngine;

public class RedeemerCorpse : MonoBehaviour
{
    public Rigidbody[] bodies;
    /// <summary>
    /// Matched to bodies by index, and materials to meshes by index, so each pair must be at least
    /// as long as its partner.
    /// </summary>
    public float[] dropTime;
    /// <summary>
    /// Divides elapsed time: a value of 2 doubles every drop time.
    /// </summary>
    public float timeScaler = 1f;
    public Renderer[] meshes;
    public Material[] materials;

    float timer = 0f;
    Renderer[] mesh;
    /// <summary>
    /// Starting at −0.1 delays the visible dissolve by 0.4 s; the full fade takes 4.4 s.
    /// </summary>
    float dissolve = -0.1f;
    MaterialPropertyBlock _propBlock;
    BaseKey completeKey;

    // Use this for initialization
    void Start () 
    {
        completeKey = GetComponent<BaseKey>();
        mesh = GetComponentsInChildren<Renderer>();
        _propBlock = new MaterialPropertyBlock();
        for (int j = 0; j < mesh.Length; j++)
        {
            if (mesh[j])
            {
                mesh[j].GetPropertyBlock(_propBlock);
                // Clears the crack effect on every child renderer.
                _propBlock.SetFloat("_Cracked", 0f);
                mesh[j].SetPropertyBlock(_propBlock);
            }

        }
	}
    bool matSwitch = false;

    // Update is called once per frame
    void Update () 
    {
        // Stays true only if every piece's time has passed, so an empty bodies array starts
        // dissolving on the first frame.
        var dropped = true;
        timer += Time.deltaTime / timeScaler;

        for (int i = 0; i < bodies.Length; i++)
        {
            if (timer > dropTime[i])
            {
                if (bodies[i].isKinematic)
                {
                    bodies[i].isKinematic = false;
                    SoundEngine.Event("RedeemerDeath_PieceDetach", gameObject);
                }
            }
            else
            {
                dropped = false;
            }
        }

        if (dropped)
        {
            if (!matSwitch)
            {
                Debug.Log("Dissolve begin");
                SoundEngine.Event("RedeemerDeath_DissolveStart", gameObject);
                matSwitch = true;
                for (int j = 0; j < meshes.Length; j++)
                {
                    meshes[j].material = materials[j];
                }
            }

            dissolve += Time.deltaTime / 4f;
            if (dissolve > 0f)
            {
                for (int j = 0; j < meshes.Length; j++)
                {
                    meshes[j].material.SetFloat("_DissolveAmount", dissolve);
                }
            }

            if (dissolve >= 1f)
            {
                Destroy(this.gameObject);
                completeKey.Unlock();
            }
        }

    }
}
