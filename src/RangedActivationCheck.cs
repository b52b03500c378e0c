/*
 * Switches a set of scripts, GameObjects, child skinned mesh renderers and the Animator on or off
 * by how far this object is from the camera controller. The check runs on enable and on every
 * physics step. setOn and setOff only call updateState when the state actually flips, so
 * components are toggled once per crossing rather than every step. Initialization is lazy and
 * happens on the first check.
 */
using UnityEngine;

public class RangedActivationCheck : MonoBehaviour
{
    public MonoBehaviour[] scriptList;
    public GameObject[] objectList;

    public float range;
    float sqRange;

    /// <summary>
    /// The range as spawners set it after this object woke; the squared range follows at once.
    /// </summary>
    public float activationRange
    {
        get { return range; }
        set { range = value; sqRange = value * value; }
    }

    public bool cullSkinnedMeshRenderers;

    Animator anim;
    SkinnedMeshRenderer[] meshes;

    bool state = true;

    public bool destroyOnDeactivation;

    public bool useBodyPos;
    Rigidbody body;
    /// <summary>
    /// Once a rigidbody has been seen, its last stored position keeps being used even after body
    /// becomes null.
    /// </summary>
    bool didStoreBodyPos;
    Vector3 storedBodyPos;

    bool didInit;

    void init()
    {
        if(!didInit)
        {
            didInit = true;
            anim = GetComponent<Animator>();

            if(cullSkinnedMeshRenderers)
            {
                meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
            }

            // Comparing squared lengths skips a square root: range 20 gives sqRange 400, so a
            // camera 15 units away (225) is in range and one 21 units away (441) is not.
            sqRange = range * range;

            if(useBodyPos)
            {
                body = GetComponentInChildren<Rigidbody>();
            }

            if(!state)
            {
                updateState();
            }
        }
    }

    /// <summary>
    /// Nulls matching entries so that later toggles skip that renderer; it needs meshes, which is
    /// only filled when cullSkinnedMeshRenderers is set.
    /// </summary>
    public void RemoveMesh(Renderer m)
    {
        int i; for(i=0;i<meshes.Length;i++)
        {
            if(meshes[i] == m)
            {
                meshes[i] = null;
            }
        }
    }

    void OnEnable()
    {
        doRangeCheck();
    }

    void FixedUpdate()
    {
        doRangeCheck();
    }

    Vector3 diff;
    void doRangeCheck()
    {
        init();

        if(CameraMovementControl.instance != null)
        {
            if(useBodyPos)
            {
                if(body != null)
                {
                    didStoreBodyPos = true;
                    storedBodyPos = body.position;
                }

                if(didStoreBodyPos)
                {
                    diff = storedBodyPos - CameraMovementControl.instance.transform.position;
                }
                else
                {
                    diff = transform.position - CameraMovementControl.instance.transform.position;
                }
            }
            else
            {
                diff = transform.position - CameraMovementControl.instance.transform.position;
            }

            if(diff.sqrMagnitude < sqRange)
            {
                setOn();
            }
            else
            {
                setOff();
            }
        }
    }

    void setOn()
    {
        if(state == false)
        {
            state = true;
            updateState();
        }
    }

    void setOff()
    {
        if(state == true)
        {
            state = false;
            updateState();
        }

        // Runs on every out-of-range check, not only on the switch to off.
        if(destroyOnDeactivation)
        {
            Destroy(gameObject);
        }
    }

    void updateState()
    {
        int i; for(i=0;i<scriptList.Length;i++)
        {
            if(scriptList[i] != null)
            {
                scriptList[i].enabled = state;
            }
        }

        for(i=0;i<objectList.Length;i++)
        {
            if(objectList[i] != null)
            {
                objectList[i].SetActive(state);
            }
        }

        if(cullSkinnedMeshRenderers)
        {
            for(i=0;i<meshes.Length;i++)
            {
                if(meshes[i] != null)
                {
                    meshes[i].enabled = state;
                }
            }
        }

        if(anim)
        {
            anim.enabled = state;
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    /// <summary>
    /// With anim set to null, updateState leaves the Animator alone.
    /// </summary>
    public void ClearAnimator()
    {
        anim = null;
    }
}
