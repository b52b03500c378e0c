/*
 * For its first five physics steps, a player standing in this trigger snaps the linked elevator to
 * the top or bottom end chosen by forceTop; after that the trigger has no effect.
 */
using UnityEngine;

public class ElevatorSpawnCheck : MonoBehaviour
{
    int checkFrames = 5;

    private void FixedUpdate()
    {
        if (checkFrames > 0)
        {
            checkFrames--;
        }
    }

    public Elevator elevator;
    public bool forceTop;
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (checkFrames > 0)
            {
                if (elevator != null)
                {
                    if (forceTop)
                        elevator.ForceTop();
                    else
                        elevator.ForceBottom();
                }
            }
        }
    }
}
