/*
 * A lock that reveals a ghost once its keys unlock. doUnlock shows hidden skinned meshes and
 * starts particles. Update then fades their tint alpha in over delayTime, triggers "dash", and
 * moves the object from p1 to p2 along moveCurve over maxTime. At the end it flashes the screen,
 * unlocks a child key, destroys the key objects, hides itself and saves. Four unscaled seconds
 * later it reparents the child key and destroys itself. Start removes it at once if the child key
 * already reports unlocked.
 */
using UnityEngine;

public class CrowSoulCharge : BaseLock
{
    public Color fadeColor;
    public AnimationCurve moveCurve;
    [Header("Positions")]
    public Transform p1;
    public Transform p2;
    public float maxTime = 1;
    public float delayTime = 1;
    Color tweenColor;
    float introTween;
    float tween;
    BaseKey lightKey;
    Animator anim;
    ParticleSystem particles;
    SkinnedMeshRenderer[] renderers;
    MaterialPropertyBlock _propBlock;
    bool didInit = false;
    float killTimer = 0;


    protected override void Start()
    {
        base.Start();
        init();
        if (lightKey.IsUnlocked(true))
        {
            // The child key is moved out first, because destroying this GameObject would destroy
            // its children too.
            lightKey.transform.SetParent(transform.parent);


            Destroy(gameObject);
        }
    }

    void init()
    {
        if (!didInit)
        {
            didInit = true;
            renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            _propBlock = new MaterialPropertyBlock();
            lightKey = GetComponentInChildren<BaseKey>();
            anim = GetComponent<Animator>();
            particles = GetComponentInChildren<ParticleSystem>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = false;
            }
        }
    }
    protected override void doUnlock()
    {
        init();
        base.doUnlock();
        particles.Play();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = true;
        }
    }



    protected override void Update()
    {
        if(killTimer > 0)
        {
            // Once the finish has run, Update only counts down, so the finish block cannot repeat.
            killTimer -= Time.unscaledDeltaTime;
            if(killTimer <= 0)
            {
                lightKey.transform.SetParent(transform.parent);
                Destroy(gameObject);
            }
            return;
        }
        base.Update();
        if (IsUnlocked())
        {

            if (introTween < 1)
            {
                introTween += Time.deltaTime / delayTime;
                // The trigger fires on the frame introTween passes 1; later frames take the
                // movement branch.
                if (introTween > 1)
                {
                    anim.SetTrigger("dash");
                }

            }
            else
            {
                tween += Time.deltaTime/ maxTime;
                transform.position = Vector3.Lerp(p1.position,p2.position,moveCurve.Evaluate(tween));
                if (tween >= 1)
                {
                    SoundEngine.Event("CrowGhostFlash", gameObject);
                    ScreenFade.instance.SetColor(fadeColor);
                    ScreenFade.instance.FadeIn(2.5f);
                    lightKey.Unlock();
                    // Destroys the key objects the lock was waiting on, skipping empty slots.
                    for (int i=0; i<key.Length; i++)
                    {
                        if(key[i] != null)
                        {
                            Destroy(key[i].gameObject);
                        }
                    }
                    killTimer = 4;
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].enabled = false;
                    }
                    particles.Stop();
                    GameSave.SaveGameState();
                }
            }
        }

        tweenColor.r = fadeColor.r;
        tweenColor.g = fadeColor.g;
        tweenColor.b = fadeColor.b;
        // Alpha goes from 0 to 0.1 with introTween, so 0.5 gives 0.05; while locked, introTween is
        // 0 and the tint is invisible.
        tweenColor.a = Mathf.Lerp(0, 0.1f, introTween);
        // A property block changes the colour for each renderer without creating per-renderer
        // material copies.
        for (int i = 0; i < renderers.Length; i++)
        {
            //Get the current value of the material properties in the renderer.
            renderers[i].GetPropertyBlock(_propBlock);
            //Assign our new value.
            _propBlock.SetVector("_Color", tweenColor);
            //Apply the edited values to the renderer.
            renderers[i].SetPropertyBlock(_propBlock);
        }
    }

}
