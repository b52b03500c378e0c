/*
 * On each footstep, probes straight down for solid ground and names the surface by the hit
 * renderer's material, or by the object's name when there is no renderer. EnvironmentMeshControl
 * maps that name to a ground sound and a particle ID. The sound goes to the GroundMaterial switch
 * before the step event plays, and the dust comes from the generator whose id matches.
 */
using UnityEngine;

public class FootStepDetector : MonoBehaviour
{
    [System.Serializable]
    public struct ParticleName
    {
        public string id;
        public ParticleSystem particles;
        public int quantity;
    }

    public string soundStepEventId = "Step";

    public ParticleName[] particleGenerators;

    public void Step()
    {
        RaycastHit hitInfo;
        // The line runs from one unit above to one unit below the pivot, so ground farther than a
        // unit down gives no sound or dust.
        if (Physics.Linecast(transform.position + Vector3.up, transform.position - Vector3.up, out hitInfo, Globals.instance.solidLayers))
        {
            string text = hitInfo.collider.gameObject.name;
            Renderer component = hitInfo.collider.gameObject.GetComponent<Renderer>();
            if (component)
            {
                text = component.material.name;
            }
            string gr_value = EnvironmentMeshControl.instance.GetSoundID(text);
            SoundEngine.Switch("GroundMaterial", gr_value, gameObject);
            // An empty event id still sets the ground switch but plays no step.
            if (soundStepEventId != "")
            {
                SoundEngine.Event(soundStepEventId, gameObject);
            }
            string particleID = EnvironmentMeshControl.instance.GetParticleID(text);
            if (particleID != "")
            {
                spawnParticle(particleID);
            }
        }
    }

    /// <summary>
    /// Only the first generator whose id matches emits; an unknown id emits nothing.
    /// </summary>
    private void spawnParticle(string id)
    {
        int num = 1;
        for (int i = 0; i < particleGenerators.Length; i++)
        {
            if (particleGenerators[i].id == id)
            {
                num = particleGenerators[i].quantity;
                particleGenerators[i].particles.gameObject.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
                // The integer overload's upper bound is exclusive, so this always emits exactly
                // quantity particles.
                particleGenerators[i].particles.Emit(Random.Range(num, num + 1));
                break;
            }
        }
    }
}
