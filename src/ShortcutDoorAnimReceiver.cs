/*
 * Relays each Anim_ call it receives to the same-named method on the assigned ShortcutDoor, so
 * these calls can arrive on an object other than the door.
 */
using UnityEngine;

public class ShortcutDoorAnimReceiver : MonoBehaviour
{
    public ShortcutDoor door;
    public void Anim_DoorClosed()
    {
        door.Anim_DoorClosed();
    }

    public void Anim_DoorOpen()
    {
        door.Anim_DoorOpen();
    }

    public void Anim_DoorDropSlam()
    {
        door.Anim_DoorDropSlam();
    }

}
