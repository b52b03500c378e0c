/*
 * Turns an enemy to stone whenever the player looks at it. It swaps every renderer to
 * statueMaterial, stops the animator, disables the AI brain and movement control, and locks the
 * rigidbody. All of this is restored once the player looks away. Update tests visibility every
 * frame and keeps the statue invulnerable while frozen.
 */
using UnityEngine;

public class AI_Statue : MonoBehaviour
{
    public Material statueMaterial;

    private AI_Brain brain;
    private Animator anim;
    private CharacterMovementControl control;
    private Rigidbody body;
    private Damageable dmg;
    private Renderer[] meshes;

    private bool frozen;
    private Vector3 storedVelocity;
    private RigidbodyConstraints constraints;
    private Material[] baseMaterials;

    void Start()
    {
        brain = GetComponent<AI_Brain>();
        anim = GetComponentInChildren<Animator>();
        control = GetComponent<CharacterMovementControl>();
        body = GetComponent<Rigidbody>();
        dmg = GetComponent<Damageable>();
        meshes = GetComponentsInChildren<Renderer>();
        // The original materials are saved per renderer so unFreeze can put each one back by
        // index.
        baseMaterials = new Material[meshes.Length];
        for (int i = 0; i < meshes.Length; i++)
        {
            baseMaterials[i] = meshes[i].material;
        }
    }

    void Update()
    {
        if (PlayerCanSee(200))
        {
            freeze();
        }
        else
        {
          unFreeze();
        }

        // Invulnerability is refreshed on every frozen frame; unFreeze clears it.
        if (frozen) 
        {
            dmg.SetInvul(1);
        }
    }

    void freeze()
    {
        if (!frozen)
        {
            Debug.Log("M: " + meshes[0].material);
            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].material = statueMaterial;
            }
            Debug.Log("Mnew: " + meshes[0].material);
            frozen = true;
            anim.speed = 0;
            brain.enabled = false;
            control.enabled = false;
            // The previous constraints and velocity are saved here and restored by unFreeze, so
            // the motion resumes as it was.
            constraints = body.constraints;
            body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotation;
            storedVelocity = body.velocity;
            body.velocity = Vector3.zero;
        }
    }

    void unFreeze()
    {
        if (frozen)
        {
            dmg.SetInvul(0);
            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].material = baseMaterials[i];
            }

            frozen = false;
            anim.speed = 1;
            brain.enabled = true;
            control.enabled = true;
            body.constraints = constraints;
            body.velocity = storedVelocity;
        }
    }

    /// <summary>
    /// Returns false while the player is dead; otherwise it tests from one unit above the player's
    /// position.
    /// </summary>
    public bool PlayerCanSee(float fov = 200)
    {
        if (!PlayerGlobal.instance.IsAlive())
        {
            return false;
        }

        Vector3 p = PlayerGlobal.instance.transform.position + Vector3.up;

        return canPlayerSeePoint(p, PlayerGlobal.instance.transform.forward, fov);
    }

    /// <summary>
    /// Below 360, the horizontal angle between the negated player forward and the direction to the
    /// statue must be at most fov/2; with 200 that allows 100 degrees either side. The line from
    /// the eye point to one unit above the statue must then hit no solid layer.
    /// </summary>
    private bool canPlayerSeePoint(Vector3 p, Vector3 pForward, float fov = 360)
    {
        Vector3 check1 = (transform.position - p);
        if (fov < 360)
        {
            check1.y = 0;
            check1.Normalize();

            float ang = Vector3.Angle(-pForward, check1);
            if (ang > fov * 0.5f)
            {
                return false;
            }
        }
        if (Physics.Linecast(p, transform.position + Vector3.up, Globals.instance.solidLayers))
        {
            return false;
        }
        return true;
    }
}
