/*
 * Steps the post-processing depth-of-field focus through dofFocus, one transform per NextDofFocus
 * call; once the list is used up, every further call clears the focus by passing null.
 */
using UnityEngine;

public class DofFocusList : MonoBehaviour
{
    public Transform[] dofFocus;
    public float speed = 1f;
    int index;

    public void NextDofFocus()
    {
        if(PostprocessingControl.instance != null)
        {
            if(index < dofFocus.Length)
            {
                PostprocessingControl.instance.SetFocusPoint(dofFocus[index], speed);
            }
            else
            {
                PostprocessingControl.instance.SetFocusPoint(null, speed);
            }
            index++;
        }
    }
}
