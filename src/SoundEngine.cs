/*
 * Static wrapper around AkSoundEngine used throughout the game to post events, switches, states,
 * triggers, positions and RTPC values. Calls that take an optional game object fall back to the
 * player's object when given null.
 */
using UnityEngine;

public class SoundEngine {
    static bool initialised;
    static ConsoleCommands debugOutput;

    // Sends a sound event through Wwise
    public static void Event(string name, GameObject obj = null) {
        // An empty event name is treated as "no sound", so callers can leave the inspector field
        // blank.
        if(name == "") {
            return;
        }
        
        // Falls back to the player, then to Globals; if neither exists, obj is still null when
        // posted.
        if(obj == null) {
            if(PlayerGlobal.instance != null) {
                obj = PlayerGlobal.instance.gameObject;
            }
            else if (Globals.instance != null) {
                obj = Globals.instance.gameObject;
            }
        }

        AkSoundEngine.PostEvent(name, obj);
    }

    public static void Switch(string name, string state, GameObject obj = null) {
        if(obj == null) {
            // Unlike Event, this falls back to the player only, with no Globals fallback.
            obj = PlayerGlobal.instance.gameObject;
        }
        AkSoundEngine.SetSwitch(name, state, obj);
    }

    public static void SetState(string name, string state, bool force = false)
    {
        AkSoundEngine.SetState(name, state);
    }

    public static void Trigger(string name, GameObject obj = null) {
        if(obj == null) {
            obj = PlayerGlobal.instance.gameObject;
        }
        AkSoundEngine.PostTrigger(name, obj);
    }

    public static void SetPosition(GameObject obj, Vector3 pos) {
        AkSoundEngine.SetObjectPosition(obj, pos, Vector3.forward, Vector3.up);
    }
    public static void SetPosition(GameObject obj, Vector3 pos, Vector3 forward) {
        AkSoundEngine.SetObjectPosition(obj, pos, forward, Vector3.up);
    }
    public static void SetFloat(string name, float value, GameObject obj = null) {
        if(obj == null) {
            // Without an object the RTPC is set globally rather than on one emitter.
            AkSoundEngine.SetRTPCValue(name, value);
        }
        else {
            AkSoundEngine.SetRTPCValue(name, value, obj);
        }
    }

    public static bool IsInitialised() {
        return initialised;
    }

    public static void SetInitialised() {
        // Only sets the game's own flag; it does not check or change the engine's state, which
        // AkIsInitialised reports.
        initialised = true;
    }

    public static bool AkIsInitialised() {
        return AkSoundEngine.IsInitialized();
    }

    public static void ShowSoundEvents(ConsoleCommands c)
    {
        debugOutput = c;
    }

}
