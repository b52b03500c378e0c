/*
 * Poses a ragdoll to match another hierarchy. Each bone is paired by name with a transform under
 * target. The clone's root then takes the target's world pose, and each paired bone copies its
 * local position and rotation.
 */
using UnityEngine;

public class RagdollClone : MonoBehaviour
{
    public Transform [] bones;

    public Transform target;

    Transform [] targetBones;

    void Start()
    {
        // Start resolves bones only if Generate has not already done so.
        if(targetBones == null || targetBones.Length == 0)
            getBones();
    }

    /// <summary>
    /// target must be set before getBones, which searches under it.
    /// </summary>
    public void Generate(Transform t)
    {
        target = t;
        getBones();
        copyBones();
    }

    void getBones()
    {
        targetBones = new Transform[bones.Length];

     

        for(int i = 0; i < bones.Length; i++)
        {
            targetBones[i] = getTargetBone(target, bones[i].name);
        }
    }


    void FixedUpdate()
    {
    }

    void copyBones()
    {
        transform.position = target.position;
        transform.rotation = target.rotation;


        for(int i = 0; i < bones.Length; i++)
        {
            // Bones with no match by name keep their current pose.
            if(targetBones[i] != null)
            {
                bones[i].localPosition = targetBones[i].localPosition;
                bones[i].localRotation = targetBones[i].localRotation;
            }
        }
    }

    /// <summary>
    /// Depth-first search that checks each child's name before descending into it. It returns the
    /// first match, or null when target is null or nothing matches.
    /// </summary>
    Transform getTargetBone(Transform target, string name)
    {
        if(target)
        {
            foreach(Transform child in target)
            {
                if(child.name == name)
                {
                    return child;
                }

                Transform test = getTargetBone(child, name);

                if(test != null)
                    return test;
            }
        }

        return null;
    }


 
}
