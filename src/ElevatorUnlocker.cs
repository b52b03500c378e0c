/*
 * Counts the unlocked keys in keyList. Each time the count rises, two grate rings turn 90 degrees,
 * one after the other. From four keys on, the grate sinks 16 units and the elevator rises into
 * place from 20 units below. Start applies the saved state without animation, so at four or more
 * keys the grate is hidden and the elevator shown at once. counter only grows, so a key that locks
 * again does not undo progress.
 */
using UnityEngine;

public class ElevatorUnlocker : MonoBehaviour {
    public BaseKey[] keyList;

    /// <summary>
    /// A value of 1 means idle. UnlockIncrement sets the first to 0, and the first reaching 1 sets
    /// the second to 0, which is why the rings turn in sequence.
    /// </summary>
    float rotateTween = 1;
    float rotateTween2 = 1;

    public AnimationCurve tweenCurve;

    public float timeToRotate = 2;

    public Transform grateRoot;
    public Transform elevatorRoot;

    Vector3 baseElevatorPos;

    public Transform grateRing1;
    public Transform grateRing2;

    /// <summary>
    /// The highest unlocked count seen so far.
    /// </summary>
    int counter = 0;

    float startAngle1;
    float startAngle2;

    float delayTime;
    public float maxDelay;

    bool end = false;

    void Start () {
        int count = 0;
        for (int i = 0; i < keyList.Length; i++)
        {            
            if (keyList[i].IsUnlocked())
            {
                count++;
            }
        }

        if (count > counter)
        {
            counter = count;
        }

        if (counter >= 4)
        {
            end = true;
        }

        baseElevatorPos = elevatorRoot.position;

        if (end)
        {
            rotateTween = 1;
            rotateTween2 = 1;

            dropTween = 1;
            elevatorSpawnTween = 1;

            grateRoot.gameObject.SetActive(false);
            elevatorRoot.gameObject.SetActive(true);
        }
        else
        {
            elevatorRoot.gameObject.SetActive(false);
        }
    }

    void checkLocks()
    {
        int count = 0;
        for (int i = 0; i < keyList.Length; i++)
        {
            if (keyList[i].IsUnlocked())
            {
                count++;
            }
        }

        if (count > counter)
        {
            counter = count;
            Debug.Log("GRATE: " + counter);
            UnlockIncrement();
        }

        if (counter >= 4 && !end)
        {
            end = true;
            SoundEngine.Event("FortressElevatorActivate", gameObject);
        }
    }
    
    float elevatorSpawnTween;
    float dropTween;

    void Update () {

        // Locks are polled only while both rings are idle, so a new unlock during a turn is
        // counted after it ends.
        if (rotateTween >= 1 && rotateTween2 >= 1)
        {
            checkLocks();
        }
        // maxDelay seconds pass between an unlock and the start of the turn.
        if (delayTime > 0)
        {
            delayTime -= Time.deltaTime;
        }
        else
        {
            if (rotateTween < 1)
            {
                // The sound fires on the first animated frame, the only one where the tween is
                // still exactly 0.
                if (rotateTween <= 0)
                {
                    SoundEngine.Event("FortressElevatorTurn", gameObject);
                }
                rotateTween += Time.deltaTime / timeToRotate;
                // Turns from the angle captured in UnlockIncrement to that angle plus 90, eased by
                // tweenCurve.
                grateRing1.localRotation = Quaternion.Euler(0, Mathf.Lerp(startAngle1, startAngle1 + 90, tweenCurve.Evaluate(rotateTween)), 0);
                if (rotateTween >= 1)
                {
                    rotateTween2 = 0;
                }
            }

            if (rotateTween2 < 1)
            {
                rotateTween2 += Time.deltaTime / timeToRotate;
                grateRing2.localRotation = Quaternion.Euler(0, Mathf.Lerp(startAngle2, startAngle2 + 90, tweenCurve.Evaluate(rotateTween2)), 0);
            }
        }

        // The grate sinks over 2 seconds, and the elevator then rises over 3 seconds, only after
        // the rings have stopped.
        if (rotateTween >= 1 && rotateTween2 >= 1 && end)
        {
            if (dropTween < 1)
            {
                dropTween += Time.deltaTime / 2;
                grateRoot.transform.localPosition = Vector3.down * tweenCurve.Evaluate(dropTween) * 16;
            }
            else
            {
                if (elevatorSpawnTween < 1)
                {
                    elevatorSpawnTween += Time.deltaTime / 3;
                    elevatorRoot.position = baseElevatorPos + Vector3.down * tweenCurve.Evaluate(1 - elevatorSpawnTween) * 20;
                    // Activated on the first rising frame, after its position is already below its
                    // resting point.
                    elevatorRoot.gameObject.SetActive(true);
                }
            }
        }
	}

    public void UnlockIncrement()
    {
        // Restarting captures each ring's current angle, so every turn adds 90 degrees to wherever
        // that ring stopped.
        if (rotateTween > 0)
        {
            rotateTween = 0;
            startAngle1 = grateRing1.localRotation.eulerAngles.y;
            startAngle2 = grateRing2.localRotation.eulerAngles.y;
            delayTime = maxDelay;
        }
    }
}
