/*
 * Unlocks the key on this object when the SoundBarSync calls Sync on a bar and every key in
 * keyList is unlocked. As a fallback, once all listed keys are open, FixedUpdate runs down
 * backupTimer and unlocks the key anyway, so the puzzle finishes even if bar callbacks never
 * arrive.
 */
using UnityEngine;

public class SoundSyncKey : MonoBehaviour {
    public BaseKey[] keyList;
    BaseKey theKey;
    public float backupTimer = 5;

    bool done;

    // Start is called before the first frame update
    void Start() {
        theKey = GetComponent<BaseKey>();
    }

    void FixedUpdate() {
        // Null entries are skipped, so an empty or all-null keyList counts as fully unlocked.
        for(int i=0; i<keyList.Length; i++) {
            if(keyList[i] != null) {
                if(keyList[i].IsLocked()) {
                    return;
                }
            }
        }

        // The timer only runs on steps where every listed key is open; it is never reset, so time
        // spent open adds up across separate openings.
        backupTimer -= Time.fixedDeltaTime;
        if(backupTimer <= 0) {
            // Once the timer runs out, Unlock is called again on every physics step.
            theKey.Unlock();
        }

    }

    public void Sync() {
        if(!done) {
            for(int i=0; i<keyList.Length; i++) {
                if(keyList[i] != null) {
                    if(keyList[i].IsLocked()) {
                        return;
                    }
                }
            }
            theKey.Unlock();
        }
    }
}
