/*
 * Animates a typing crow. typing() pushes a roll transform forward over a randomised line time and
 * fires the "endline" trigger when a line completes. After that, the animation event
 * Anim_ResetTyping slides the roll back quickly. smoking() blends the look IK master weight in or
 * out over 0.8 seconds following Anim_Smoke events, and other animation events play the typewriter
 * sounds.
 */
using UnityEngine;

public class HallCrow : MonoBehaviour
{
    Animator anim;

    public float endLineTime;
    public float endLineTimeRandom;
    float endLineTimer;
    float endLineMaxTime;
    public Transform typingRoll;
    bool resettingTyping;

    public bool smoker;
    private AILookAtIK ik;
    float smokeTween;
    bool smokeDrag;

    public bool slowTyper;

    void Start()
    {
        anim = GetComponent<Animator>();
        // Each line lasts endLineTime plus a random extra up to endLineTimeRandom; for example, 3
        // plus 0 to 1 gives 3 to 4 seconds.
        endLineMaxTime = endLineTime + Random.Range(0f, endLineTimeRandom);
        ik = GetComponent<AILookAtIK>();
    }

    void Update()
    {
        typing();
        smoking();
    }

    void typing()
    {
        if (resettingTyping)
        {
            if (endLineTimer > 0)
            {
                // The rate scales with the line length, so a return from a full line always takes
                // about a third of a second. For example, a line length of 4 drains at 12 per
                // second, and 4 / 12 ≈ 0.33 seconds.
                endLineTimer -= Time.deltaTime * endLineMaxTime * 3;
            }
            else
            {
                // The last step can leave the timer slightly below zero, so the next line starts
                // from there.
                resettingTyping = false;
            }

            float change = endLineTimer / endLineMaxTime;
            if (typingRoll)
            {
                // A full line moves the roll 0.2 units forward along local Z.
                typingRoll.localPosition = Vector3.forward * change * 0.2f;
            }
        }
        else
        {
            // After a line ends the timer is pinned at its maximum, so typing waits here until
            // Anim_ResetTyping starts the return.
            if (endLineTimer < endLineMaxTime)
            {
                endLineTimer += Time.deltaTime;

                if (endLineTimer >= endLineMaxTime)
                {
                    // A new random length is drawn and the timer is set equal to it, so the roll
                    // stays at the full 0.2 offset until the reset.
                    endLineMaxTime = endLineTime + Random.Range(0f, endLineTimeRandom);
                    endLineTimer = endLineMaxTime;
                    anim.SetTrigger("endline");
                }

                float change = endLineTimer / endLineMaxTime;
                if (typingRoll)
                {
                    typingRoll.localPosition = Vector3.forward * change * 0.2f;
                }
            }
        }
    }

    void smoking()
    {
        if (smoker)
        {
            if (smokeDrag)
            {
                if (smokeTween < 1)
                {
                    smokeTween += Time.deltaTime / 0.8f;
                }
                if (smokeTween > 1)
                {
                    smokeTween = 1;
                }
            }
            else
            {
                if (smokeTween > 0)
                {
                    smokeTween -= Time.deltaTime / 0.8f;
                }
                if (smokeTween < 0)
                {
                    smokeTween = 0;
                }
            }
            // Only for smokers, which need an AILookAtIK component; a weight of 1 applies the IK
            // fully and 0 turns it off.
            ik.masterWeight = smokeTween;
        }
    }

    public void Anim_Smoke(int value)
    {
        // Any nonzero value starts a drag and zero ends it.
        smokeDrag = value != 0;
    }

    public void Anim_ResetTyping()
    {
        resettingTyping = true;
    }

    public void Anim_StartTyping()
    {
        if (slowTyper)
        {
            SoundEngine.Event("HallofDoorsTypewriterSlow", gameObject);
        }
        else
        {
            SoundEngine.Event("HallofDoorsTypewriter", gameObject);
        }
    }

    public void Anim_StartReset()
    {
        SoundEngine.Event("HallofDoorsTypewriterReturn", gameObject);
    }
}
