/*
 * Forwards this option's activation to the master object as a Unity message named by actionId;
 * nothing happens when no master is set.
 */
using UnityEngine;

public class UIAction : UIOption
{
    public string actionId;

    public override void Action()
    {
        if (master) {
            master.SendMessage(actionId);
        }
    }
}
