/*
 * Handles the death of a head part. It first puts the linked AI into headless mode, then runs the
 * base death and hides the head meshes. Finally it spawns a smashed-head prefab with randomized
 * motion and moves this object to the Corpses layer.
 */
using UnityEngine;

public class DamageableHead : DamageableCharacter
{
    public Transform smashedHead;

    public GameObject smashedHeadPrefab;

    public AI_HeadRoller livingAi;

    public RangedActivationCheck rangeChecker;


    public override void Die()
    {
        // If the linked AI is no longer alive, the whole death handling is skipped.
        if(livingAi != null)
        {
            if(!livingAi.IsAlive())
                return;

            livingAi.DestroyHead();
        }
     
        base.Die();

        // deregister with range checker

        if(rangeChecker != null && mesh != null)
        {
            for(int i = 0; i < mesh.Length; i++)
            {
                rangeChecker.RemoveMesh(mesh[i]);
            }
        }


        for(int i = 0; i < mesh.Length; i++)
        {
            mesh[i].enabled = false;
            
        }


        

        if(smashedHeadPrefab)
        {
            // The prefab takes the AI's rotation when one is linked. A smashedHead transform, if
            // set, overrides its pose after physics are applied.
            GameObject spawnedHead = Instantiate(smashedHeadPrefab, transform.position, 
                (livingAi == null) ? transform.rotation : livingAi.transform.rotation);

            spawnedHead.transform.SetParent(GameRoom.GetCurrentContents());
            applyPhysics(spawnedHead);

            if(smashedHead)
            {
                spawnedHead.transform.rotation = smashedHead.rotation;
                spawnedHead.transform.position = smashedHead.position;
            }
        }

        gameObject.layer = LayerMask.NameToLayer("Corpses");
    }

    /// <summary>
    /// Each active rigidbody gets this part's velocity (Vector3.up if there is no rigidbody) scaled
    /// by 0.5 to 1.5, so (0,4,0) becomes between (0,2,0) and (0,6,0). Each also gets a random
    /// integer torque from -1000 to 999 per axis.
    /// </summary>
    void applyPhysics(GameObject target)
    {
        Rigidbody [] bodies = target.GetComponentsInChildren<Rigidbody>();

        Vector3 vel = Vector3.up;

        if(rigidBody != null)
        {
            vel = rigidBody.velocity;
        }

        for(int i = 0; i < bodies.Length; i++)
        {
            if(bodies[i].gameObject.activeInHierarchy)
            {
                bodies[i].velocity = vel * Random.Range(0.5f, 1.5f);
                bodies[i].AddTorque(Random.Range(-1000, 1000), Random.Range(-1000, 1000), Random.Range(-1000, 1000));
            }
        }

    }

    /// <summary>
    /// Empty override without a base call, so the base class's death actions do not run for the
    /// head.
    /// </summary>
    protected override void onDeathActions()
    {
    }
}
