/*
 * Drives a character's head aim through a FinalIK LookAtIK and/or BipedIK by steering a private
 * target object and easing the solver weights. Start makes that target object when there is no
 * solver or no solver target, and assigns it to both solvers. Each frame, Update calls LookAt for
 * the focus transform and/or the player. LookAt moves the target and sets targetWeight for that
 * one frame. decayWeight then writes lookWeight * masterWeight to the solvers, and either eases
 * toward targetWeight or lets the weight decay when no LookAt arrived.
 */
using UnityEngine;

public class AILookAtIK : MonoBehaviour
{
    public Vector3 lookOffset;
    public bool relativeOffset;
    public bool onlyForward;
    Animator anim;
    public RootMotion.FinalIK.LookAtIK ikScript;

    public bool makeSureInPlayerScene;


    GameObject lookTarget;
    RootMotion.FinalIK.BipedIK bipedScript;

    float lookWeight;
    float targetWeight;

    public float range;

    Transform focus;

    public bool alwaysLookAtPlayer;

    public bool invert;

    Vector3 relativeLookPos;

    public float masterWeight = 1f;
    float targetMasterWeight;
    public float lookLerpSpeed = 1f;

    private float lookSpeed = 24;
    private float lookSpeedMulti = 1f;
    public float lookSpeedMultiRecoverSpeed = .5f;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();

        if (anim)
        {
            anim.keepAnimatorControllerStateOnDisable = true;
        }

        if (ikScript == null)
        {
            ikScript = GetComponent<RootMotion.FinalIK.LookAtIK>();

        }

        bipedScript = GetComponent<RootMotion.FinalIK.BipedIK>();




        // If the solver already has a target, lookTarget stays null, and LookAt then changes
        // nothing.
        if (ikScript == null || ikScript.solver.target == null)
        {
            lookTarget = new GameObject("_PLAYER_look_target");

            // Parenting under this character's parent and then detaching leaves the object at root
            // level in that parent's scene rather than the active scene.
            if (makeSureInPlayerScene)
            {
                lookTarget.transform.SetParent(transform.parent);
                lookTarget.transform.SetParent(null);
            }

            // Starts one unit in front of the character and one unit up.
            lookTarget.transform.position = transform.position + transform.forward + Vector3.up;

        }

        if (ikScript && lookTarget)
        {

            ikScript.solver.target = lookTarget.transform;
        }

        if (bipedScript && lookTarget)
        {
            bipedScript.solvers.lookAt.target = lookTarget.transform;
        }

        targetMasterWeight = masterWeight;
    }

    public Transform GetLookTarget()
    {
        if (lookTarget == null)
        {
            return null;
        }

        return lookTarget.transform;
    }

    public void SetAlwaysLookAtPlayer(bool value)
    {
        alwaysLookAtPlayer = value;
    }

    public void SetLookTarget(Transform t, bool setFocus = true)
    {
        if (ikScript)
        {
            ikScript.solver.target = t;
        }

        if (setFocus)
        {
            focus = t;
        }
        else
        {
            focus = null;
        }

    }

    public void SetLookTargetLerped(Transform t, bool setFocus = true)
    {
        if (ikScript)
        {
            ikScript.solver.target = t;
        }

        if (setFocus)
        {
            focus = t;
        }
        else
        {
            focus = null;
        }

        // A multiplier of zero freezes target movement at first. Update raises it by
        // lookSpeedMultiRecoverSpeed per second, so the default 0.5 takes 2 seconds to reach full
        // speed.
        lookSpeedMulti = 0;
    }

    public void ForceLookAtPlayer()
    {
        if (ikScript == null)
        {
            ikScript = GetComponent<RootMotion.FinalIK.LookAtIK>();
        }

        if (lookTarget == null)
        {
            lookTarget = new GameObject("_PLAYER_look_target");
        }
        // Moves the private target to where the solver was looking before the solver is switched
        // to the player.
        if (ikScript && ikScript.solver.target != null)
        {
            lookTarget.transform.position = ikScript.solver.target.position;
        }
        // All weights are set to 1 at once, so there is no fade-in.
        lookWeight = 1f;
        targetMasterWeight = 1f;
        targetWeight = 1f;
        masterWeight = 1f;
        alwaysLookAtPlayer = true;

        if (ikScript)
        {
            ikScript.solver.target = PlayerGlobal.instance.transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (focus != null)
        {
            LookAt(focus.position, 1f);
        }

        // When a focus is also set, both calls run. The player call lerps from where the focus
        // call left the target, and its weight is the one kept.
        if (alwaysLookAtPlayer && PlayerGlobal.instance != null)
        {
            LookAt(PlayerGlobal.instance.transform.position, 1f);
        }


        decayWeight();

        // Eases masterWeight toward the value from SetMasterWeight; the step is lookLerpSpeed
        // times the frame time.
        masterWeight = Mathf.Lerp(masterWeight, targetMasterWeight, Time.deltaTime * lookLerpSpeed);

        if (lookSpeedMulti < 1f)
        {
            lookSpeedMulti += Time.deltaTime * lookSpeedMultiRecoverSpeed;
        }

        if(lookSpeedMulti > 1f)
        {
            lookSpeedMulti = 1f;
        }

    }



    public void LookAt(Vector3 pos, float weight = 1f)
    {
        // A range of 0.1 or less means no distance limit.
        if (range <= .1f || Vector3.Distance(pos, transform.position) < range)
        {
            if (lookTarget != null)
            {
                var dir = pos - transform.position;

                // The point is mirrored through the character to twice the distance behind it. dir
                // keeps the original direction, so onlyForward still measures the real target.
                if (invert)
                {
                    pos = transform.position - dir * 2f;
                }

                if (onlyForward)
                {


                    dir.Normalize();
                    float dot = Vector3.Dot(dir, transform.forward);
                    // Maps the dot product from [-1, 1] to [0, 1]: a target straight ahead keeps
                    // full weight, one to the side gets half, and one directly behind gets zero.
                    dot = (dot + 1f) * .5f;
                    weight *= dot;
                }



                // The target keeps the x and z of the look point, but its height is pinned to the
                // character's y plus lookOffset.y. The x and z of lookOffset are ignored here.
                if (relativeOffset)
                {
                    relativeLookPos = pos;
                    relativeLookPos.y = transform.position.y + lookOffset.y;
                    lookTarget.transform.position = Vector3.Lerp(lookTarget.transform.position,
                        relativeLookPos, Time.deltaTime * lookSpeed* lookSpeedMulti);
                }
                else
                {
                    // The lerp step is deltaTime * 24 * lookSpeedMulti, about 0.4 per frame at 60
                    // fps, so the target closes most of the gap within a few frames.
                    lookTarget.transform.position = Vector3.Lerp(lookTarget.transform.position, pos + lookOffset, Time.deltaTime * lookSpeed * lookSpeedMulti);
                }

               
                targetWeight = weight;
            }
        }

    }

    public void SetLookWeight(float value)
    {
        lookWeight = value;
    }

    /// <summary>
    /// Writes last frame's weight to the solvers and then updates it. targetWeight is cleared after
    /// use, so LookAt has to run every frame to hold the look.
    /// </summary>
    void decayWeight()
    {
        if (ikScript)
        {
            ikScript.solver.IKPositionWeight = lookWeight * masterWeight;
        }

        if (bipedScript)
        {
            bipedScript.solvers.lookAt.IKPositionWeight = lookWeight * masterWeight;
        }


        if (targetWeight > 0f)
        {
            lookWeight = Mathf.Lerp(lookWeight, targetWeight, Time.deltaTime * lookLerpSpeed);

            targetWeight = 0f;
        }
        else
        {
            if (lookWeight > 0f)
            {
                // With no request, the weight falls linearly by 1 per second and can end slightly
                // below zero.
                lookWeight -= Time.deltaTime;
            }

        }
    }

    public void SetMasterWeight(float value)
    {
        targetMasterWeight = value;
    }

    Vector3 getNeutralLookPos()
    {
        return transform.position + transform.forward;
    }





    /// <summary>
    /// Destroys the generated target object and both solver components with this component.
    /// </summary>
    private void OnDestroy()
    {
        if (lookTarget)
        {
            Destroy(lookTarget);
        }

        if (bipedScript)
        {
            Destroy(bipedScript);
        }

        if (ikScript)
        {
            Destroy(ikScript);
        }
    }

    /// <summary>
    /// Clamps to [0, 1] and sets only one solver, with BipedIK taking priority over LookAtIK.
    /// </summary>
    public void SetWeight(float w)
    {
        if (w > 1f)
            w = 1f;
        if (w < 0f)
            w = 0f;


        if (bipedScript)
        {
            bipedScript.solvers.lookAt.SetLookAtWeight(w);
        }
        else if (ikScript)
        {
            ikScript.solver.SetLookAtWeight(w);
        }
    }

    /// <summary>
    /// Reads the same solver SetWeight writes: BipedIK first, then LookAtIK, else 0.
    /// </summary>
    public float GetWeight()
    {
        if (bipedScript)
        {
            return bipedScript.solvers.lookAt.IKPositionWeight;
        }
        else if (ikScript)
        {
            return ikScript.solver.IKPositionWeight;
        }

        return 0f;

    }

    public void PlaySound(string id)
    {
        // Plays the sound with this character's GameObject passed as the emitter.
        SoundEngine.Event(id, gameObject);
    }
}
