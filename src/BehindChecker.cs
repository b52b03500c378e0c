/*
 * Passes the behind flag to the target door whenever any collider enters this trigger.
 */
using UnityEngine;

public class BehindChecker : MonoBehaviour
{
    public OpeningDoor target;
    public ShortcutDoor target2;
    public bool behind;
    private void OnTriggerEnter(Collider other)
    {
        if (target)
            target.SetBehind(behind);
    }
}
