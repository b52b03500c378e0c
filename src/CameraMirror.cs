/*
 * Places this object as a mirror image of the main camera across the world plane y = 0. The camera
 * is looked up once at Start; each frame its height and pitch are negated while x, z, yaw and roll
 * are copied. For example, a camera at height 5 pitched down 20 degrees gives a mirror at height
 * -5 pitched up 20 degrees.
 */
using UnityEngine;

public class CameraMirror : MonoBehaviour
{
    Camera masterCamera;
    // Start is called before the first frame update
    void Start()
    {
        // Looked up once. If it comes back null, Update leaves this object where it is.
        masterCamera = CameraMovementControl.instance.GetComponentInChildren<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (masterCamera)
        {
            transform.position = new Vector3(masterCamera.transform.position.x,
                masterCamera.transform.position.y * -1,
                masterCamera.transform.position.z);
            transform.rotation = Quaternion.Euler(
                (masterCamera.transform.rotation.eulerAngles.x * -1),
                masterCamera.transform.rotation.eulerAngles.y,
                masterCamera.transform.rotation.eulerAngles.z);
        }
    }
}
