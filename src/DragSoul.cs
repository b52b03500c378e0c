/*
 * Makes a chain of transforms trail the first one.
 */
using UnityEngine;

public class DragSoul : MonoBehaviour
{
    public float dragValue = .5f;
    public Transform[] draggers;
    Vector3 diff;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // Starts at 1 because draggers[0] leads and is never moved here.
        for(int i = 1; i < draggers.Length; i++)
        {

            // With dragValue 0.5, a link 2 units behind its leader moves to 1 unit behind each
            // step.
            draggers[i].position = Vector3.Lerp(draggers[i].position, draggers[i-1].position,
                 dragValue);
            diff = draggers[i].position - draggers[i - 1].position;
            // Pulls the link back to at most 0.75 of its own local X scale from the link before
            // it.
            if (diff.magnitude > draggers[i].localScale.x * .75f)
            {
                draggers[i].position = draggers[i - 1].position + diff.normalized * draggers[i].localScale.x * .75f;
            }
        }
    }
}
