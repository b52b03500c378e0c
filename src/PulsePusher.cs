/*
 * While pulsing, repeatedly bursts particles and pushes nearby Player characters outward. Every
 * interval seconds, pulse emits a random number of particles, resets timer to 1 and collects
 * Player-tagged objects with a CharacterMovementControl around the pusher. Between pulses,
 * FixedUpdate moves those cached characters away from the centre each step, shaped by falloff over
 * the pulse. SetPulse(true) from the off state zeroes the timer, so the first pulse fires on the
 * next physics step.
 */
using UnityEngine;
using System.Collections.Generic;

public class PulsePusher : MonoBehaviour
{
    private ParticleSystem particles;
    public float interval;
    public float power = 2f;
    public int maxEmit;
    public int minEmit;
    public float maxRadius;
    public AnimationCurve falloff;
    private List<CharacterMovementControl> characters = new List<CharacterMovementControl>();

    private float timer;
    private bool isPulsing;

    // Use this for initialization
    void Start()
    {
        particles = GetComponentInChildren<ParticleSystem>();
    }

    void FixedUpdate()
    {
        if (isPulsing)
        {
            if (timer > 0f)
            {
                // timer counts from 1 down to 0 as a fraction of interval: with interval 2 and a
                // 0.02 s step it drops by 0.01 per step.
                timer -= Time.fixedDeltaTime/interval;
            }
            if (timer <= 0f)
            {
                pulse();
            }
            for (int i = 0; i < characters.Count; i++)
            {
                Vector3 dif = characters[i].transform.position - transform.position;
                // Strength is inversely proportional to distance, e.g. 2 for maxRadius 6 at 3
                // units, then scaled by power, step time and falloff.
                float defPower = maxRadius / dif.magnitude;
                // falloff is sampled at 1 - timer, which runs from 0 just after a pulse to 1 just
                // before the next.
                characters[i].transform.position += dif.normalized * defPower
                * Time.fixedDeltaTime * falloff.Evaluate(1f - timer) * power;
            }
        }
    }

    public void SetPulse(bool value)
    {
        if(value&&!isPulsing)
        {
            timer = 0f;
        }
        isPulsing = value;
    }

    public bool IsPulsing()
    {
        return isPulsing;
    }

    private void pulse()
    {
        // Random.Range with ints excludes the maximum, so counts run from minEmit to maxEmit - 1.
        particles.Emit(Random.Range(minEmit, maxEmit));
        timer = 1f;
        // The list is rebuilt only here, so a character that leaves the radius keeps being pushed
        // until the next pulse.
        characters.Clear();
        RaycastHit[] hits;
        // Gathers colliders around the pusher by sweeping a maxRadius sphere 0.1 units upward.
        hits = Physics.SphereCastAll(transform.position, maxRadius
            , Vector3.up, 0.1f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.GetComponent<CharacterMovementControl>() && hits[i].collider.gameObject.CompareTag("Player"))
            {
                characters.Add(hits[i].collider.gameObject.GetComponent<CharacterMovementControl>());
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, maxRadius);
    }
}
