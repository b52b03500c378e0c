/*
 * Trigger volumes that fade the HBAO base colour toward the area's own colour. The static
 * currentArea means only entering a different area restarts the fade. Start relies on
 * CameraMovementControl.instance already being set.
 */
using UnityEngine;

public class AOArea : MonoBehaviour
{
   public Color color;
   public float fadeTime;
   private float timer;
   private HBAO aoControl;
   private HBAO_Core.AOSettings aoSettings;
   private Color startColor;
   private static AOArea currentArea;

   private void OnDestroy()
   {
      if (currentArea == this)
      {
         currentArea = null;
      }
   }

   private void Start()
   {
      aoControl = CameraMovementControl.instance.GetComponentInChildren<HBAO>();
      aoSettings = aoControl.aoSettings;
   }

   private void OnTriggerEnter(Collider other)
   {
      if (currentArea != this)
      {
         currentArea = this;
         if (aoControl == null)
         {
            aoControl = CameraMovementControl.instance.GetComponentInChildren<HBAO>();
         }
         aoSettings = aoControl.aoSettings;

         startColor = aoControl.aoSettings.baseColor;

         // timer runs from 1 to 0 over fadeTime seconds: with fadeTime 2, after one second it is
         // 0.5 and the colour is halfway. A fadeTime of 0 drives timer to negative infinity, which
         // is clamped to 0, so the colour jumps at once.
         timer = 1f;
      }
   }

   private void Update()
   {
      //Set the AmbientOcclusion effect's color
      if (timer > 0f && currentArea == this)
      {
         timer -= Time.deltaTime / fadeTime;
         if (timer < 0f)
         {
            timer = 0f;
         }


         aoSettings.baseColor = Color.Lerp(startColor, color, 1f - timer);
         aoControl.aoSettings = aoSettings;
      }
   }
}
