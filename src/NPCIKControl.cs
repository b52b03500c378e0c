/*
 * Turns a character's head toward a point through Final IK by moving a private target object,
 * which Start hands to a LookAtIK or BipedIK solver. Each frame, Update chooses the point to look
 * at: the shared focus point when allowed, otherwise the player if within range. LookAt eases the
 * target toward that point and records a wanted weight. decayWeight then blends the solver weight
 * toward that wish, or lets it fall away when nothing asked for it this frame.
 */
using UnityEngine;
using UnityEngine.Events;
using RootMotion.FinalIK;

public class NPCIKControl : MonoBehaviour
{
    /// <summary>
    /// Static, so one focus point set from anywhere is shared by every character whose canLookFocus
    /// is on.
    /// </summary>
    public static Transform focusPoint;

    public Vector3 lookOffset;
	public bool onlyForward;
	public float weightMod = 0.5f;

    public float range = 20f;
    public float lookSpeed = 24f;

    LookAtIK ikScript;
    GameObject lookTarget;
    BipedIK bipedScript;

    float lookWeight;
    float targetWeight;

    bool on = true;

    public bool canLookFocus;
    float onTween;


    // Start is called before the first frame update
    void Start()
    {
        ikScript = GetComponent<LookAtIK>();
        bipedScript = GetComponent<BipedIK>();
        // Starts one unit in front of and one unit above the root; after that LookAt only moves it
        // by interpolation.
        lookTarget = new GameObject("_PLAYER_look_target");
        lookTarget.transform.position = transform.position + transform.forward + Vector3.up;

        if (ikScript)
            ikScript.solver.target = lookTarget.transform;

        if (bipedScript)
            bipedScript.solvers.lookAt.target = lookTarget.transform;
    }

    void OnDestroy()
    {
        if (lookTarget != null)
            Destroy(lookTarget);
    }

    public Transform GetLookTarget()
    {
        return lookTarget.transform;
    }

    public void LookAtPlayer(bool value)
    {
        on = value;
    }

    // Update is called once per frame
    void Update()
    { 
        // Ramps between 0 and 1 at 5 per second, so LookAtPlayer fades the look in or out over 0.2
        // seconds.
        if (on)
            onTween += Time.deltaTime * 5f;
        else
            onTween -= Time.deltaTime * 5f;
        if (onTween > 1f)
            onTween = 1f;
        if (onTween < 0f)
            onTween = 0f;
        
        
        if(onTween > 0f)
        {
            if (canLookFocus && focusPoint != null)
            {
                LookAt(focusPoint.position, weightMod * onTween);
            }
            else if (PlayerGlobal.instance != null)
            {
                float d = (PlayerGlobal.instance.transform.position - transform.position).magnitude;
                if (d < range)
                {
                    // Weight falls linearly with distance: with range 20 and the player 5 away, d
                    // becomes 0.75, and with weightMod 0.5 and onTween 1 the wanted weight is
                    // 0.375.
                    d = 1 - (d / range);
                    if (d < 0)
                        d = 0;
                    LookAt(PlayerGlobal.instance.transform.position, d * weightMod * onTween);
                }
            }
        }
        decayWeight();
    }

    public void LookAt(Vector3 pos, float weight = 1f)
    {
        if (lookTarget != null)
        {
            if (onlyForward)
            {
                Vector3 dir = pos - transform.position;
                dir.Normalize();
                float forwardDot = Vector3.Dot(dir, transform.forward);
                // Remaps the dot from -1..1 to 0..1: a point straight ahead keeps full weight, one
                // to the side halves it, one behind zeroes it.
                forwardDot = (forwardDot + 1f) * 0.5f;
                weight *= forwardDot;
            }

            // Covers deltaTime*lookSpeed of the gap each frame, 0.4 at 60 fps with lookSpeed 24;
            // lookOffset is added to whatever position is passed.
            lookTarget.transform.position = Vector3.Lerp(lookTarget.transform.position, pos + lookOffset, Time.deltaTime * lookSpeed);
            targetWeight = weight;
        }
    }

    /// <summary>
    /// The solvers receive last step's weight, which then eases toward targetWeight. targetWeight
    /// is cleared, so LookAt must run every frame to hold the look, otherwise the weight drops by
    /// one per second.
    /// </summary>
    void decayWeight()
    {
        if (ikScript)
            ikScript.solver.IKPositionWeight = lookWeight;
        if (bipedScript)
            bipedScript.solvers.lookAt.IKPositionWeight = lookWeight;

        if (targetWeight > 0)
        {
            lookWeight = Mathf.Lerp(lookWeight, targetWeight, Time.deltaTime);
            targetWeight = 0;
        }
        else if (lookWeight > 0)
        {
            lookWeight -= Time.deltaTime;
        }
    }

    Vector3 getNeutralLookPos()
    {
        return transform.position + transform.forward;
    }

    /// <summary>
    /// Clamps to 0..1 and writes to the BipedIK solver when present, else to LookAtIK.
    /// </summary>
    public void SetWeight(float w)
    {
        if (w > 1f)
            w = 1f;
        if (w < 0f)
            w = 0f;

        if (bipedScript)
            bipedScript.solvers.lookAt.SetLookAtWeight(w);
        else if (ikScript)
            ikScript.solver.SetLookAtWeight(w);
    }

    public float GetWeight()
    {
        if (bipedScript)
            return bipedScript.solvers.lookAt.IKPositionWeight;
        else if (ikScript)
            return ikScript.solver.IKPositionWeight;
        return 0f;
    }

    public void PlaySound(string id)
    {
        SoundEngine.Event(id, gameObject);
    }
}
