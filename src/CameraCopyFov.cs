/*
 * Copies mainCam's field of view onto this object's Camera every frame; mainCam must be assigned.
 */
using UnityEngine;

public class CameraCopyFov : MonoBehaviour
{
   Camera thisCam;
   public Camera mainCam;

   // Start is called before the first frame update
   void Start()
   {
      thisCam = GetComponent<Camera>();
   }

   // Update is called once per frame
   void Update()
   {
      thisCam.fieldOfView = mainCam.fieldOfView;
   }
}
