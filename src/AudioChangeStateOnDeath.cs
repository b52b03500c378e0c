/*
 * Sets the sound engine state stateId to newState when OnDeath is called on this object.
 */
using UnityEngine;

public class AudioChangeStateOnDeath : MonoBehaviour
{
    public string stateId;
    public string newState;

    public void OnDeath()
    {
        SoundEngine.SetState(stateId, newState);
    }
}
