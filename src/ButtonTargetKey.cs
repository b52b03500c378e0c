/*
 * Pressing the linked button runs the base trigger, then unlocks the BaseKey on this object.
 */
using UnityEngine;

public class ButtonTargetKey : ButtonTarget {
    BaseKey key;

    void Start() {
        key = GetComponent<BaseKey>();
    }

    public override void Trigger() {
        base.Trigger();
        key.Unlock();
    }
}
