/*
 * Component with Separate and Rejoin calls; neither body does any work.
 */
using UnityEngine;

public class RedeemerFoot : MonoBehaviour
{
    Transform parent;

    public void Separate()
    {

    }

    public void Rejoin()
    { 

    }
}
