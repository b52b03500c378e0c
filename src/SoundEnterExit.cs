/*
 * Plays an enter event when the player starts overlapping this trigger, and an exit event once the
 * overlap has stopped for a few physics steps. pCount is a decaying counter: each OnTriggerStay
 * adds 2, capped at 5, and each FixedUpdate removes 1, so it reaches 0 only after the player has
 * left.
 */
using UnityEngine;

public class SoundEnterExit : MonoBehaviour
{
    public string enterId;
    public string exitId;

    int pCount = 0;

    void didEnter()
    {
        if (enterId != "")
            SoundEngine.Event(enterId);
    }

    void didExit()
    {
        // Fires only once the counter has fully drained.
        if (pCount == 0)
            SoundEngine.Event(exitId);
    }

    void FixedUpdate()
    {
        if (pCount > 0)
        {
            --pCount;

            if (pCount <= 0)
                didExit();
        }
    }

	void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            pCount += 2;

            if (pCount >= 5)
                pCount = 5;

            // The count equals exactly 2 only when rising from 0, so the enter event plays once
            // per visit.
            if (pCount == 2)
                didEnter();
        }
    }
}
