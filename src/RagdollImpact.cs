/*
 * Plays an impact sound on each collision of a ragdoll part, first passing the relative collision
 * speed as a sound parameter. Either step is skipped when its id is empty.
 */
using UnityEngine;

public class RagdollImpact : MonoBehaviour
{
    public string impactSoundId = "";
    public string velocityId = "";

    public int limiter;

    private bool stop = false;

    private void OnCollisionEnter(Collision collision)
    {
        if (!stop)
        {
            if (velocityId != "")
            {
                SoundEngine.SetFloat(velocityId, collision.relativeVelocity.magnitude, gameObject);
            }
            if (impactSoundId != "")
            {
                SoundEngine.Event(impactSoundId, gameObject);
            }
        }
        // A positive limiter allows that many sounding collisions; for example, 3 plays three and
        // then stops. Zero or less means no limit.
        if (limiter > 0)
        {
            limiter--;
            if (limiter <= 0)
            {
                stop = true;
            }
        }
    }
}
