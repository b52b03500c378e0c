/*
 * Dissolves a spirit mesh and can hand its crown off to another parent. The dissolve amount and
 * source point are pushed every frame through a MaterialPropertyBlock. StartDissolve lowers the
 * amount by dissolveSpeed per second and plays particles for 5 seconds. CrownEnd hides the mesh,
 * stops the animator, and switches to a crown phase in which the dissolve and the particle timer
 * no longer advance.
 */
using UnityEngine;

public class CrowSpiritGlow : MonoBehaviour
{
    public Renderer mesh;
    public Transform dissolvePoint;
    public float dissolveSpeed;
    public ParticleSystem pSys;
    float endTimer;

    bool didEnd;

    /// <summary>
    /// A property block sets the shader values on this renderer without creating a material copy.
    /// </summary>
    MaterialPropertyBlock _properties;
    public float dissolve = 20;
    bool doDissolve;
    Animator anim;

    Vector3 startCrownPos;
    Quaternion startCrownRotation;

    public AnimationCurve crownLerpCurve;
    public AnimationCurve crownJumpCurve;

    bool crownPhase;

    public Transform crownParent;
    public Transform crown;

    float crownStartTween;

    public ParticleSystem flapParticles;

    void OnEnable()
    {
        Debug.Log("Crow spirit on");
    }

    void Start()
    {
        _properties = new MaterialPropertyBlock();
        anim = GetComponent<Animator>();
        updateMaterial(dissolve);
    }

    void Update()
    {
        updateMaterial(dissolve);

        if(crownPhase)
        {
            if(crownStartTween < 1.0f)
            {
                Debug.Log("CROWN: "+crownStartTween);
                // At 0.5 per second, the crown move takes 2 seconds. It blends from the recorded
                // pose to the parent's origin and identity rotation, while the jump curve lifts it
                // along the up axis throughout.
                crownStartTween+=Time.deltaTime*0.5f;

                float jumpFac = crownJumpCurve.Evaluate(crownStartTween);

                crown.localPosition = Vector3.Lerp(startCrownPos+(jumpFac*Vector3.up),Vector3.zero+(jumpFac*Vector3.up),crownLerpCurve.Evaluate(crownStartTween));
                crown.localRotation = Quaternion.Lerp(startCrownRotation,Quaternion.identity,crownLerpCurve.Evaluate(crownStartTween));
            }
        } else
        {
            if(doDissolve)
            {
                dissolve-=Time.deltaTime*dissolveSpeed;

                // didEnd keeps the particles and the 5 second timer from restarting on later
                // frames.
                if(!didEnd)
                {
                    endTimer = 5.0f;
                    didEnd = true;

                    if(pSys)
                    {
                        pSys.Play();
                    }
                }
            }

            if(endTimer>0.0f)
            {
                endTimer-=Time.deltaTime;

                if(endTimer<=0.0f)
                {
                    if(pSys)
                    {
                        pSys.Stop();
                    }
                }
            }
        }
    }

    void updateMaterial(float d)
    {
        mesh.GetPropertyBlock(_properties);
        _properties.SetFloat("_Dissolve",d);
        _properties.SetVector("_SourcePoint",dissolvePoint.position);
        mesh.SetPropertyBlock(_properties);
    }

    public void StartDissolve()
    {
        doDissolve = true;
    }

    public void StartGlow(float t = 5.0f)
    {

    }

    public void CrownEnd()
    {
        if(!crownPhase)
        {
            mesh.enabled = false;
            // The animator is disabled so it no longer overrides the crown's transform.
            anim.enabled = false;

            crown.SetParent(crownParent);

            crownPhase = true;
            crownStartTween = 0;

            // The pose is read after reparenting; SetParent keeps the world pose by default, so
            // the blend starts exactly where the crown was.
            startCrownRotation = crown.localRotation;
            startCrownPos = crown.localPosition;
        }
    }

    public void FlapWings()
    {
    }
}
