/*
 * Posts its sound event five physics steps after it first runs, and again five steps after each
 * re-enable, because OnDisable resets the countdown.
 */
using UnityEngine;

public class ConstantRangedSound : MonoBehaviour
{
    public string soundId;
    int waitFrames = 5;

    private void Start()
    {
    }

    private void OnDisable()
    {
        waitFrames = 5;
    }

    private void FixedUpdate()
    {
        if(waitFrames > 0)
        {
            waitFrames--;
            if(waitFrames <= 0)
            {
                SoundEngine.Event(soundId, gameObject);
            }
        }
    }
}
