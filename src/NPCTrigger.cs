/*
 * Starts the target character's conversation when an object tagged Player enters this trigger
 * collider. Because retrigger is false, only the first entry fires it, while count tallies every
 * entry.
 */
using UnityEngine;

public class NPCTrigger : MonoBehaviour
{

    public NPCCharacter target;

    bool retrigger = false;
    int count;


    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (count <= 0 || retrigger)
            {
                if (target)
                {
                    target.Trigger();
                }
            }
            count++;
        }
    }

    public bool IsTriggered()
    {
        return count > 0;
    }


}
