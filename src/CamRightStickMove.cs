/*
 * Turns right-stick input into a smoothed camera offset. Update eases axis toward the stick, or
 * toward zero while the player is missing, dead or input-paused by a cutscene. GetVector scales
 * the result by maxDistance, and CameraMovementControl adds it to the rig position.
 */
using UnityEngine;

public class CamRightStickMove : MonoBehaviour
{

   public float maxDistance = 8f;
   public float speed = 5f;
   private Vector3 axis;
   private float tween;
   public static CamRightStickMove instance;

   private Vector3 axisOverride;
   private float overrideTimer;

   private void Awake()
   {
      instance = this;
   }

   private void OnDestroy()
   {
      if (instance == this)
      {
         instance = null;
      }
   }


   private void Start()
   {

   }

   private void Update()
   {
      if (overrideTimer > 0)
      {
         overrideTimer -= Time.deltaTime;
      }
      if (PlayerGlobal.instance && PlayerGlobal.instance.IsAlive() && !PlayerGlobal.instance.IsInputPausedCutscene())
      {
         // Lerp with Time.deltaTime * speed closes that fraction of the gap each frame: speed 5
         // with 0.02 s frames moves 10% closer.
         axis = Vector3.Lerp(axis, getStickAxis(), Time.deltaTime * speed);
      }
      else
      {
         axis = Vector3.Lerp(axis, Vector3.zero, Time.deltaTime * speed);
      }

      if (axis.magnitude > 0.1f)
      {
         tween = Mathf.Lerp(tween, 1f, Time.deltaTime * 10f);
      }
      else
      {
         if (tween > 0f)
         {
            tween -= Time.deltaTime;
         }
         if (tween < 0f)
         {
            tween = 0f;
         }
      }
   }

   /// <summary>
   /// The override replaces the stick for only 0.1 s, so callers must repeat it every frame to hold
   /// it.
   /// </summary>
   public void OverrideAxis(Vector3 axis)
   {
      axisOverride = axis;
      overrideTimer = 0.1f;
   }


   private Vector3 getStickAxis()
   {
      if (overrideTimer > 0)
      {
         return axisOverride;
      }
      else
      {
         return Buttons.LocalRightAxis3();
      }
   }

   public Vector3 GetVector()
   {
      return axis * maxDistance;
   }
}
