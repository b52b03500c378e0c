/*
 * Posts one Wwise event when any collider enters this trigger and another when it leaves, and the
 * events play on the default object that SoundEngine chooses.
 */
using UnityEngine;

public class SoundBox : MonoBehaviour {
    public string eventOnEnter;
    public string eventOnExit;

    void OnTriggerEnter(Collider other) {
        if(eventOnEnter != "") {
            SoundEngine.Event(eventOnEnter);
        }
    }

    void OnTriggerExit(Collider other) {
        if(eventOnExit != "") {
            SoundEngine.Event(eventOnExit);
        }
    }
}
