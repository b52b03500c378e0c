/*
 * Ties an enemy to its siblings, the brains listed in siblings. The first of them to engage wakes
 * all the others, once.
 */
using UnityEngine;

public class AI_Sibling : MonoBehaviour
{
    public AI_Brain[] siblings;

    bool awake;

    public void WakeSiblings()
    {
        if (awake || siblings == null)
            return;

        // Everyone is marked awake first, so the siblings' own engage calls do not wake the group
        // again.
        awake = true;
        for (int i = 0; i < siblings.Length; i++)
        {
            if (siblings[i])
            {
                AI_Sibling other = siblings[i].GetComponent<AI_Sibling>();
                if (other)
                    other.awake = true;
            }
        }

        for (int i = 0; i < siblings.Length; i++)
        {
            if (siblings[i] && siblings[i].gameObject != gameObject && siblings[i].IsAlive())
            {
                siblings[i].WakeSibling();
            }
        }
    }
}
