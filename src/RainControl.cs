/*
 * Keeps this object 60 units above the camera rig every frame, so the rain moves with the view.
 */
using UnityEngine;

public class RainControl : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        transform.position = CameraMovementControl.instance.transform.position + Vector3.up * 60;
    }
}
