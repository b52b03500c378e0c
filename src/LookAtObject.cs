/*
 * Turns this object every frame so that its forward axis points at lookAtObject.
 */
using UnityEngine;

public class LookAtObject : MonoBehaviour
{
    public Transform lookAtObject;

    void Update()
    {
        transform.rotation = Quaternion.LookRotation(lookAtObject.position - transform.position);
    }
}
