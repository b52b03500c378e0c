/*
 * Posts a music event and, on every musical bar reported back by Wwise, tells each SoundSyncKey in
 * syncList to try to unlock.
 */
using UnityEngine;

public class SoundBarSync : MonoBehaviour {

    public string eventName;
    public SoundSyncKey[] syncList;

    public void Play() {
        Debug.Log("SEND MUSIC CUE WAIT");
        // Requests bar-sync callbacks, so MusicCallback runs at the start of each bar for as long
        // as the event plays.
        AkSoundEngine.PostEvent(eventName, gameObject, (uint)AkCallbackType.AK_MusicSyncBar, new AkCallbackManager.EventCallback(this.MusicCallback), this);
    }

    void MusicCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo) {
        for(int i=0; i<syncList.Length; i++) {
            syncList[i].Sync();
        }
    }

}
