/*
 * Plays a music event, counts the beats Wwise reports, and exposes the count through a static
 * instance that SoundToggleKey polls. Play runs when the lock's keys open, either after the
 * initial wait or through doUnlock, and it retries on each physics step if the post fails.
 */
using UnityEngine;

public class SoundBeatTracker : BaseLock {
    public static SoundBeatTracker instance;

    public string eventName;
    int beatCount;

    bool retry;
    /// <summary>
    /// At the default 0.02 s physics step, 120 steps is about 2.4 seconds before the first attempt
    /// to play.
    /// </summary>
    int waitFrames = 120;
    
    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        if(instance == this) {
            instance = null;
        }
    }

    protected override void Start() {
        base.Start();
    }

    void FixedUpdate() {
        if(waitFrames > 0) {
            waitFrames--;
            if(waitFrames == 0) {
                if(KeysAreUnlocked()) {
                    Play();
                }
            }
        }
        // Retries on every physics step until PostEvent returns a valid playing id.
        if(retry) {
            Play();
        }
    }

    public void Play() {
        retry = false;
        // The count restarts at zero on every replay, so listeners see a change and may count it
        // as a beat.
        beatCount = 0;
        Debug.Log("SEND MUSIC CUE WAIT");
        uint ret = AkSoundEngine.PostEvent(eventName, gameObject, (uint)AkCallbackType.AK_MusicSyncBeat, new AkCallbackManager.EventCallback(this.MusicCallback), null);
        if(ret == AkSoundEngine.AK_INVALID_PLAYING_ID) {
            Debug.Log("INVALID RETRY");
            retry = true;
        }
    }

    void MusicCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo) {
        Debug.Log("BEAT: " + beatCount);
        // Called once per music beat by Wwise.
        beatCount++;
    }

    public void Stop() {
        // Stops the sounds, unregisters from Wwise and destroys the object; the instance is
        // cleared in OnDestroy.
        AkSoundEngine.StopAll(gameObject);
        AkSoundEngine.UnregisterGameObj(gameObject);
        Destroy(gameObject);
    }

    public int GetBeat() {
        return beatCount;
    }

    protected override void doUnlock() {
        base.doUnlock();
        Play();
    }
}
