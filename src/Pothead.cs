/*
 * Plays Pothead's particle effects from animation events. Anim_Spill emits a burst of three spill
 * particles, plays the system, and the Update timer stops it two seconds later. The angry
 * particles start and stop on their own events, and startUmbrella fires the "umbrella" trigger at
 * Start.
 */
using UnityEngine;

public class Pothead : MonoBehaviour
{
    public ParticleSystem spillParticles;
    public ParticleSystem angryParticles;
    public bool startUmbrella;

    Animator anim;
    float timer;

    void Start()
    {
        anim = GetComponent<Animator>();
        if (startUmbrella)
        {
            anim.SetTrigger("umbrella");
        }
    }

    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Anim_EndSpill();
            }
        }
    }

    public void Anim_Spill()
    {
        spillParticles.Emit(3);
        spillParticles.Play();
        // Calling Anim_Spill again restarts the full two-second window.
        timer = 2.0f;
    }

    public void Anim_EndSpill()
    {
        spillParticles.Stop();
    }

    public void Anim_StartAngry()
    {
        angryParticles.Play();
    }
    public void Anim_EndAngry()
    {
        angryParticles.Stop();
    }
}
