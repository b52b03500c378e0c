/*
 * Calls CancelEmerge on every ShortcutDoor in allDoors in one call.
 */
using Cinemachine;
using UnityEngine;

public class RebellionCutscene : MonoBehaviour
{
    public ShortcutDoor[] allDoors;

    public void CloseAll()
    {
        for (int i = 0; i < allDoors.Length; i++)
        {
            allDoors[i].CancelEmerge();
        }
    }
}
