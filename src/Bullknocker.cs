/*
 * An enemy fades in, drops, lands, and then waits for a trigger before it charges. Nothing happens
 * until the initial delay runs out; after that the appear sound plays and the door fades in over
 * 0.5 s. Anim_Land sets finishedDrop and turns on the solid collider. Only then is a pending
 * Trigger acted on: runDelay counts down, then doTrigger swaps colliders, starts the run and the
 * particles, and un-dissolves the bull over 0.25 s.
 */
using UnityEngine;

public class Bullknocker : MonoBehaviour
{
    /// <summary>
    /// One block is reused for every renderer. Reading it back before each write keeps the other
    /// per-renderer values on it.
    /// </summary>
    MaterialPropertyBlock _propBlock;
    [HideInInspector()]
    public SkinnedMeshRenderer[] door;
    [HideInInspector()]
    public SkinnedMeshRenderer[] bull;

    Animator anim;
    float fadeIn = 0f;
    float startMove = 0f;

    bool canDamage = false;

    public float delay = 0f;

    public float runDelay;

    ParticleSystem particles;

    public BoxCollider dmgBox;
    public BoxCollider solidBox;

    bool dropped;
    bool doneTrigger;
    bool finishedDrop;

    public float glowMax = 2f;

    public GameObject rootBone;

    private void Start()
    {
        _propBlock = new MaterialPropertyBlock();
        anim = GetComponent<Animator>();

        // The bull starts fully dissolved; the door starts just past dissolved with full glow.
        setDissolveBull(1.5f, 0f);
        setDissolveDoor(1.05f, 1f);

        dmgBox.enabled = false;
        solidBox.enabled = false;

        particles = GetComponentInChildren<ParticleSystem>();
    }

    bool playedFadeSound;

    bool isTriggered=false;

    void Update()
    {
        // This delay holds back everything below, sound included, until it reaches zero.
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }

        if (!playedFadeSound)
        {
            playedFadeSound = true;
            SoundEngine.Event("Lord_BullKnockerAppear", rootBone);
        }

        if (!dropped)
        {
            anim.SetTrigger("drop");
        }
        if (fadeIn < 1f)
        {
            // Reaches 1 in 0.5 s, taking door dissolve and glow from 1 to 0. At 0.25 s both are
            // 0.5.
            fadeIn += Time.deltaTime / 0.5f;
            if (fadeIn >= 1f)
            {
                fadeIn = 1f;
            }
            setDissolveDoor(1f - fadeIn, 1f - fadeIn);
        }

        if (finishedDrop)
        {
            // A Trigger that arrives before landing is remembered and acted on here once
            // finishedDrop is set.
            if (isTriggered)
            {
                if (runDelay > 0f)
                {
                    runDelay -= Time.deltaTime;
                }
                else
                {
                    doTrigger();
                }
            }

            if (startMove > 0f)
            {
                // Falls from 1 to 0 over 0.25 s. Glow is multiplied by glowMax here and again in
                // setDissolveBull, so with glowMax 2 it starts at 4.
                startMove -= Time.deltaTime / 0.25f;
                if (startMove < 0f)
                {
                    startMove = 0f;
                }
                setDissolveBull(startMove, startMove * glowMax);
            }
        }
    }

    public void Trigger()
    {
        isTriggered = true;
    }

    void doTrigger()
    {
        // Update keeps calling this every frame after runDelay runs out; the flag makes the charge
        // start only once.
        if (!doneTrigger)
        {
            if (LodChase.instance)
            {
                LodChase.instance.FireFingerGun();
            }

            doneTrigger = true;
            canDamage = true;
            startMove = 1f;
            anim.SetTrigger("run");
            // The solid box is swapped for the damage trigger so the charging bull hurts the
            // player instead of blocking them.
            solidBox.enabled = false;
            dmgBox.enabled = true;
            particles.Play();
            SoundEngine.Event("Lord_BullKnockerDash", rootBone);
        }
    }

    void setDissolveDoor(float d, float g)
    {
        for (int i = 0; i < door.Length; i++)
        {
            door[i].GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_Dissolve", d);
            _propBlock.SetFloat("_GlowStrength", g * glowMax);
            door[i].SetPropertyBlock(_propBlock);
        }
    }

    void setDissolveBull(float d, float g)
    {
        for (int i = 0; i < bull.Length; i++)
        {
            bull[i].GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_Dissolve", d);
            _propBlock.SetFloat("_GlowStrength", g * glowMax);
            bull[i].SetPropertyBlock(_propBlock);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (canDamage && other.CompareTag("Player"))
        {
            DamageablePlayer d = other.GetComponent<DamageablePlayer>();
            if (d)
            {
                d.ReceiveDamage(1f, 1f, transform.position, transform.position);
            }
        }
    }

    /// <summary>
    /// Landing shakes the screen, makes the bull solid, and unlocks the trigger handling in Update.
    /// </summary>
    public void Anim_Land()
    {
        ScreenShake.ShakeXY(4f, 12f, 10);
        solidBox.enabled = true;
        finishedDrop = true;
        SoundEngine.Event("Lord_BullKnockerLand", rootBone);
    }

    /// <summary>
    /// Activates the object and queues the trigger together, so an inactive bull runs its whole
    /// sequence and charges straight after landing.
    /// </summary>
    public void DoActivateTrigger()
    {
        gameObject.SetActive(true);
        Trigger();
    }
}
