/*
 * Unlocks a sibling key once any child NPC trigger fires, checked every physics step, then
 * switches the listed objects on or off. If the key is already unlocked at start, the object
 * destroys itself instead of initializing. Once unlocked, disabling it destroys it and sets a
 * sound state.
 */
using UnityEngine;

public class GrandmaActivator : BaseLock {
    private BaseKey thisKey;
    private NPCTrigger[] triggers;

    public GameObject[] activateList;
    public GameObject[] deactivateList;

    protected override void Start() {
        thisKey = GetComponent<BaseKey>();

        if(thisKey.IsUnlocked()) {
            Destroy(gameObject);
        } else {
            base.Start();
        }
    }

    private void OnDisable() {

        if(thisKey != null && thisKey.IsUnlocked()) {
            Destroy(gameObject);

            SoundEngine.SetState("GrandmaHouseLevelArea", "Start", false);
        }
    }

    private void FixedUpdate() {

        if(thisKey.IsLocked()) {

            // The lookup repeats on every step while the array is empty, so triggers that appear
            // as children later are still found.
            if(triggers == null || triggers.Length == 0) {
                triggers = GetComponentsInChildren<NPCTrigger>();
            }

            if(isTriggered()) {
                thisKey.Unlock();
            }
        } 
    }

    protected override void doUnlock() {

        // Null entries in either list are skipped.
        for(int i = 0; i < activateList.Length; i++) {
            if(activateList[i] != null) {
                activateList[i].SetActive(true);
            }
        }

        for(int i = 0; i < deactivateList.Length; i++) {
            if(deactivateList[i] != null) {
                deactivateList[i].SetActive(false);
            }
        }
    }

    protected override void forceOpen() {
        base.forceOpen();

        // Forcing the lock open also applies the activate and deactivate lists.
        doUnlock();
    }

    private bool isTriggered() {
        // One firing trigger is enough. With no triggers the result is false, so the key stays
        // locked.
        for(int i = 0; i < triggers.Length; i++) {
            if(triggers[i].IsTriggered()) {
                return true;
            }
        }
        return false;
    }
}
