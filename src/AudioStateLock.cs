/*
 * When the BaseLock unlocks, sets the sound engine state named by wwiseStateId to wwiseNewState.
 */
using UnityEngine;

public class AudioStateLock : BaseLock
{
    public string wwiseStateId;
    public string wwiseNewState;

    protected override void doUnlock()
    {
        SoundEngine.SetState(wwiseStateId, wwiseNewState);
    }
}
