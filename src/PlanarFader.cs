/*
 * Fades a planar reflection's strength between 0 and 1 while the player or camera is in this
 * object's colliders. Trigger contacts and a camera distance test each reset a short countdown.
 * FixedUpdate decrements the countdown and moves the fade toward 1 while it is positive and toward
 * 0 once it runs out. The value is passed to the reflection only while the global
 * configReflections flag is set, but the fade keeps moving either way.
 */
using UnityEngine;

public class PlanarFader : MonoBehaviour
{
    public PlanarRealtimeReflection reflectScript;

    public float tweenTime = 0.5f;                        //Time to tween. 

    Collider[] colliders;
    float tween;
    /// <summary>
    /// Any detection sets this to 2, and each FixedUpdate subtracts 1. Trigger callbacks run after
    /// FixedUpdate in a physics step, so a value of 2 keeps the fade rising until a whole step
    /// passes with no detection.
    /// </summary>
    int enterCount;

    bool forcedState;

    Vector3 temp;
    // Call Backs
    // -------------
    void Start()
    {
        colliders = GetComponents<Collider>();

        if (reflectScript)
        {
            //Set the value
            reflectScript.SetReflectionValue(tween);
        }
    }
 
    void OnTriggerStay(Collider other)
    {
        //if the player is inside, set enter count to 2
        if (other.CompareTag("Player"))
        {
            playerIsInside();
        }
    }
    // Functions
    // ----------

    public void SetForcedState(bool value)
    {
        //set a forced true state when the call comes from another script
        forcedState = value;
        if (forcedState)
        {
            // Forcing on skips the fade and jumps straight to full strength. Forcing off only
            // clears the flag, so the fade out starts once the countdown runs out.
            tween = 1f;
            if (reflectScript && PlanarRealtimeReflection.configReflections)
            {
                reflectScript.SetReflectionValue(tween);
            }
        }
    }

    void FixedUpdate()
    {
        // every time that the camera is closer to the colliders than the safety distance, count it as inside
        checkCamera();

        // if force state is true , set the count to 2
        if (forcedState) { enterCount = 2; } 

        // if count is bigger than 0 deacrase by 1
        if (enterCount > 0){enterCount--;}
        //else handle the refelctions image off
        if (enterCount <= 0)
        {
            // handles off max tween 0
            handleOff();
        }
        else
        {
            // handles on max tween 1
            handleOn();
        }
    }

    void playerIsInside()
    {
        // if player is inside, set enter count to 2
        enterCount = 2;
    }
    // the camera counts as inside when it is closer than 0.1 to the closest point of a collider
    void checkCamera()
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i] != null && CameraMovementControl.instance != null)
            {
                temp = colliders[i].ClosestPoint(CameraMovementControl.instance.transform.position);

                // ClosestPoint returns the position itself when it lies inside the collider, so a
                // camera inside gets distance 0 and also counts.
                if (Vector3.Distance(temp, CameraMovementControl.instance.transform.position) < 0.1f)
                {
                    playerIsInside();
                }
            }
        }
    }

    void handleOn()
    {
        // if tween is smaller than 1 increment it by Time.fixedDeltaTime/tweenTime
        if (tween < 1)
        {
            // With tweenTime 0.5 and a 0.02 fixed step, tween rises by 0.04 per step and reaches 1
            // after 25 steps, which is half a second; the fade out below uses the same rate.
            tween += Time.fixedDeltaTime / tweenTime;
            if (tween > 1)
            {
                tween = 1;
            }

            if (reflectScript && PlanarRealtimeReflection.configReflections)
            {
                //update the rellection class with SetReflectionValue
                reflectScript.SetReflectionValue(tween);
            }
        }
    }

    void handleOff()
    {
        if (tween > 0)
        {
            tween -= Time.fixedDeltaTime / tweenTime;
            if (tween < 0)
            {
                tween = 0;
            }

            if (reflectScript && PlanarRealtimeReflection.configReflections)
            {
                //update the rellection class with SetReflectionValue
                reflectScript.SetReflectionValue(tween);
            }
        }
    }
}
