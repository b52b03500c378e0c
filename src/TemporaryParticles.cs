/*
 * Plays timed particle bursts: Emit(t) starts a t-second burst here and on every linked instance.
 * Each frame the emission rate is rate times the curve at the burst's normalised time. A
 * linearAttractor on the same object stays disabled except during a burst. After a burst ends, the
 * last rate set stays in effect until Stop zeroes it.
 */
using UnityEngine;

public class TemporaryParticles : MonoBehaviour
{
    public float rate;
    public AnimationCurve rateOverTime;

    ParticleSystem pSys;

    public TemporaryParticles[] linked;

    ParticleSystem.EmissionModule e;
    float timer;
    float maxTime;
    particleAttractorLinear linearAttractor;

    private void Start()
    {
        pSys = GetComponent<ParticleSystem>();
        e = pSys.emission;
        linearAttractor = GetComponent<particleAttractorLinear>();
        if (linearAttractor)
            linearAttractor.enabled = false;
    }

    void Update()
    {
        if(timer < maxTime)
        {
            timer += Time.deltaTime;
            float p = timer / maxTime;

            // The curve is sampled on 0 to 1 progress: with rate 20 and a curve value of 0.5
            // halfway through, emission is 10 per second.
            e.rateOverTime = (rateOverTime.Evaluate(p)*rate);

            if (linearAttractor)
                linearAttractor.enabled = true;
            if (timer >= maxTime)
            {
                if (linearAttractor)
                    linearAttractor.enabled = false;
            }
        }
    }

    public void Emit(float t)
    {
        timer = 0;
        maxTime = t;
        // Each linked system gets the same duration, so linked bursts run on the same timing.
        for(int i = 0; i < linked.Length; i++)
        {
            linked[i].Emit(t);
        }
    }

    public void Stop()
    {
        // A zero maxTime fails Update's timer < maxTime check, so nothing overwrites the zero rate
        // until the next Emit.
        timer = maxTime = 0;
        e.rateOverTime = 0;
    }

    public void Shake(float p)
    {
        // Scales the shake by p, and the third argument is truncated to an int: p 1 gives 2, 6, 6
        // and p 0.5 gives 1, 3, 3.
        ScreenShake.ShakeXY(2 * p, 6 * p, (int)(6 * p));
    }

}
