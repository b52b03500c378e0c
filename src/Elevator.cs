/*
 * Moves a platform between a start position and a bottom position, driven by key objects. While
 * idle, FixedUpdate polls the enter, call and toggle keys and starts a trip; Update then lowers
 * the door over doorCloseTime, moves the platform over timeToMove through movementCurve, and on
 * arrival flips direction and raises the door again. goingUp holds the direction of the next or
 * running trip: false means towards the bottom. ForceTop, ForceBottom and checkSpawnPosition snap
 * the platform to one end without a trip.
 */
using UnityEngine;

public class Elevator : MonoBehaviour
{
    public Transform door;

    /// <summary>
    /// Door local positions: open at y 2.5, closed at y -0.5; Start stores closed minus open, (0,
    /// -3, 0), in doorDiff.
    /// </summary>
    Vector3 doorUpPos = new Vector3(0f, 2.5f, 0f);
    Vector3 doorDownPos = new Vector3(0f, -0.5f, 0f);

    public GameObject doorCollider;

    protected Vector3 doorDiff;

    public AnimationCurve doorDropCurve;
    public AnimationCurve doorOpenCurve;

    public BaseKey enterKey;
    public BaseKey exitKey;
    public BaseKey callDownKey;
    public BaseKey callUpKey;

    /// <summary>
    /// Door progress from 0 (open) to 1 (closed); a trip only moves once it reaches 1.
    /// </summary>
    float doorTimer = 0.0f;
    public float doorCloseTime = 0.25f;

    bool active;
    bool goingUp;

    public Transform bottom;

    public GameRoom startRoom;
    public GameRoom endRoom;

    protected Vector3 startPos;
    protected Vector3 endPos;

    public bool screenShake = true;

    public float timeToMove;
    public AnimationCurve movementCurve;
    public bool invertDownCurve;

    /// <summary>
    /// The end sound fires when this many seconds of travel remain.
    /// </summary>
    float elevatorFinishedSyncTime = 0.5f;

    /// <summary>
    /// 0 at startPos, 1 at endPos; going up moves it towards 0.
    /// </summary>
    protected float elevatorTween;
    Rigidbody body;

    MeshRenderer[] meshes;

    /// <summary>
    /// Optional BaseKey on this object; unlocked at every trip start, and when present it must be
    /// unlocked for the end room to count in shouldBeActive and checkRoom.
    /// </summary>
    BaseKey masterKey;
    public BaseKey toggleKey;

    public string startElevatorSound;
    public string endElevatorSound;
    bool playedElevatorFinished;
    public Transform startTransform;
    bool didInit;
    bool activeObject;

    /// <summary>
    /// Guarded so ForceTop and ForceBottom can run before Start; positions, body and meshes are
    /// captured once. startTransform, when set, replaces the object's own position as the tween's
    /// zero point.
    /// </summary>
    void init()
    {
        if (!didInit)
        {
            if (startTransform)
            {
                startPos = startTransform.position; ;
            }
            else
            {
                startPos = transform.position;
            }
            endPos = bottom.position;
            body = GetComponent<Rigidbody>();
            meshes = GetComponentsInChildren<MeshRenderer>();
            didInit = true;
        }
    }

    protected virtual void Start()
    {
        doorDiff = doorDownPos - doorUpPos;
        init();

        activeObject = true;
        masterKey = GetComponent<BaseKey>();
        // Unlocked at start, but since goingUp begins false FixedUpdate ignores it until the
        // direction flips.
        if (callUpKey)
        {
            callUpKey.Unlock();
        }
    }

    /// <summary>
    /// Starts a trip only once while idle: enables the door collider, restarts door progress, hides
    /// and locks the enter key, locks the call key for the opposite direction so the next trip
    /// needs it unlocked again, and unlocks the key for this direction.
    /// </summary>
    void enterElevator()
    {
        if (!active)
        {
            playedElevatorFinished = false;
            active = true;

            if (startElevatorSound != "")
                SoundEngine.Event(startElevatorSound, gameObject);

            if (doorCollider)
                doorCollider.gameObject.SetActive(true);

            doorTimer = 0f;
            // With doorCloseTime at zero or below the door counts as closed at once, and Update
            // never divides by it.
            if (doorCloseTime <= 0f)
            {
                doorTimer = 1f;
            }
            if (enterKey)
            {
                enterKey.Lock();
                enterKey.gameObject.SetActive(false);
            }
            if (goingUp)
            {
                if (callDownKey)
                    callDownKey.Lock();
                if (callUpKey)
                    callUpKey.Unlock();
            }
            else
            {
                if (callUpKey)
                    callUpKey.Lock();
                if (callDownKey)
                    callDownKey.Unlock();
            }
            if (masterKey)
            {
                masterKey.Unlock();
            }
        }
    }

    /// <summary>
    /// Leaves doorTimer at 1 so Update reopens the door, and flips goingUp so the next trip
    /// returns.
    /// </summary>
    void elevatorFinished()
    {
        if (active)
        {
            active = false;

            if (doorCollider)
                doorCollider.gameObject.SetActive(false);

            doorTimer = 1f;
            goingUp = !goingUp;
        }
    }

    /// <summary>
    /// Polls only while idle. callDownKey starts a trip only when the next trip is down and
    /// callUpKey only when it is up; an unlocked toggleKey asks for the bottom and a locked one for
    /// the top.
    /// </summary>
    void FixedUpdate()
    {
        if (!active)
        {
            if (enterKey && enterKey.IsUnlocked())
            {
                enterElevator();
            }
            if (callDownKey && callDownKey.IsUnlocked())
            {
                if (!goingUp)
                    enterElevator();
            }
            if (callUpKey && callUpKey.IsUnlocked())
            {
                if (goingUp)
                    enterElevator();
            }
            if (toggleKey)
            {
                if (toggleKey.IsUnlocked())
                {
                    if (!goingUp)
                        enterElevator();
                }
                else
                {
                    if (goingUp)
                        enterElevator();
                }
            }

            // Brings the hidden enter key back, locked, once exitKey is locked again.
            if (enterKey)
            {
                if (!enterKey.gameObject.activeInHierarchy)
                {
                    if (exitKey)
                    {
                        if (exitKey.IsLocked())
                        {
                            enterKey.Lock();
                            enterKey.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Enables the meshes only while shouldBeActive holds, touching renderers only when that state
    /// changes, then snaps the platform by room when masterKey is absent or unlocked.
    /// </summary>
    private void checkRoom()
    {
        if (!shouldBeActive())
        {
            if (activeObject)
            {
                for (int i = 0; i < meshes.Length; i++)
                {
                    meshes[i].enabled = false;
                }
                activeObject = false;
            }
        }
        else
        {
            if (!activeObject)
            {
                for (int i = 0; i < meshes.Length; i++)
                {
                    meshes[i].enabled = true;
                }
                activeObject = true;
            }
        }

        if (masterKey == null || masterKey.IsUnlocked())
        {
            checkSpawnPosition();
        }
    }

    /// <summary>
    /// Snaps to the end matching the player's room: the start room sets tween 0 with goingUp false,
    /// the end room tween 1 with goingUp true; nothing changes if goingUp already matches.
    /// </summary>
    void checkSpawnPosition()
    {
        if (GameRoom.currentRoom != null)
        {
            if (GameRoom.currentRoom == startRoom)
            {
                if (goingUp == true)
                {
                    goingUp = false;
                    elevatorTween = 0f;
                    transform.position = startPos + (endPos - startPos) * (invertDownCurve ? 1f - movementCurve.Evaluate(1f - elevatorTween) : movementCurve.Evaluate(elevatorTween));
                }
            }
            else
            {
                if (GameRoom.currentRoom == endRoom)
                {
                    if (goingUp == false)
                    {
                        goingUp = true;
                        elevatorTween = 1f;
                        transform.position = startPos + (endPos - startPos) * (invertDownCurve ? 1f - movementCurve.Evaluate(1f - elevatorTween) : movementCurve.Evaluate(elevatorTween));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places the platform at the start end with the same curve formula updateMovement uses, calls
    /// elevatorFinished, which only acts on a running trip, then sets goingUp false so the next
    /// trip goes down.
    /// </summary>
    public void ForceTop()
    {
        init();
        elevatorTween = 0f;

        if (invertDownCurve)
        {
            Vector3 diff = endPos - startPos;
            // Mirrored curve, 1 - curve(1 - t), the form used for downward trips.
            transform.position = startPos + diff * (1f - movementCurve.Evaluate(1f - elevatorTween));
        }
        else
        {
            Vector3 diff = endPos - startPos;
            transform.position = startPos + diff * (movementCurve.Evaluate(elevatorTween));
        }
        elevatorFinished();
        goingUp = false;
    }

    /// <summary>
    /// Mirror of ForceTop: places the platform at the bottom end and leaves goingUp true so the
    /// next trip goes up.
    /// </summary>
    public void ForceBottom()
    {
        init();
        elevatorTween = 1f;
        if (invertDownCurve)
        {
            Vector3 diff = endPos - startPos;
            transform.position = startPos + diff * (1f - movementCurve.Evaluate(1f - elevatorTween));
        }
        else
        {
            Vector3 diff = endPos - startPos;
            transform.position = startPos + diff * (movementCurve.Evaluate(elevatorTween));
        }
        elevatorFinished();
        goingUp = true;
    }

    /// <summary>
    /// While active the door closes first and the platform moves only after doorTimer reaches 1;
    /// while idle the door reopens.
    /// </summary>
    protected virtual void Update()
    {
        if (active)
        {
            if (doorTimer < 1f)
            {
                doorTimer += Time.deltaTime / doorCloseTime;
                if (doorTimer >= 1f)
                {
                    doorTimer = 1f;
                    if (screenShake)
                        ScreenShake.ShakeXY(2f, 5f, 6);
                }
                if (door)
                    door.localPosition = doorUpPos + doorDropCurve.Evaluate(doorTimer) * (doorDiff);
            }
            else
            {
                updateMovement();
            }
        }
        else
        {
            if (doorTimer > 0f)
            {
                // Opening always takes 0.5 seconds, independent of doorCloseTime.
                doorTimer -= Time.deltaTime / 0.5f;
                if (doorTimer <= 0f)
                {
                    doorTimer = 0f;
                }
                if(door)  
                door.localPosition = doorUpPos + doorOpenCurve.Evaluate(doorTimer) * (doorDiff);
            }
        }
    }

    /// <summary>
    /// Advances elevatorTween by deltaTime / timeToMove in the trip direction, plays the end sound
    /// once when elevatorFinishedSyncTime seconds remain, and on arrival clamps, shakes and
    /// finishes the trip. Example: timeToMove 4 going down fires the sound when tween reaches
    /// 0.875, after 3.5 of 4 seconds.
    /// </summary>
    void updateMovement()
    {
        if (goingUp)
        {
            if (elevatorTween > 0f)
            {
                elevatorTween -= Time.deltaTime / timeToMove;
                if (!playedElevatorFinished && elevatorTween * timeToMove <= elevatorFinishedSyncTime)
                {
                    playedElevatorFinished = true;
                    if (endElevatorSound != "")
                        SoundEngine.Event(endElevatorSound, gameObject);
                }
                if (elevatorTween <= 0f)
                {
                    elevatorTween = 0f;
                    if (screenShake)
                        ScreenShake.ShakeXY(2f, 5f, 6);
                    elevatorFinished();
                }
                // With invertDownCurve, going up uses the curve directly and going down uses 1 -
                // curve(1 - t), so both directions cover distance over time with the same profile.
                if (invertDownCurve)
                {
                    Vector3 diff = endPos - startPos;
                    transform.position = startPos + diff * (movementCurve.Evaluate(elevatorTween));
                }
            }
        }
        else
        {
            if (elevatorTween < 1f)
            {
                elevatorTween += Time.deltaTime / timeToMove;
                if (!playedElevatorFinished && elevatorTween * timeToMove >= (timeToMove) - elevatorFinishedSyncTime)
                {
                    playedElevatorFinished = true;
                    if (endElevatorSound != "")
                        SoundEngine.Event(endElevatorSound, gameObject);
                }
                if (elevatorTween >= 1f)
                {
                    elevatorTween = 1f;
                    if (screenShake)
                        ScreenShake.ShakeXY(2f, 5f, 6);
                    elevatorFinished();
                }
                if (invertDownCurve)
                {
                    Vector3 diff = endPos - startPos;
                    transform.position = startPos + diff * (1f - movementCurve.Evaluate(1f - elevatorTween));
                }
            }
        }
        // Without invertDownCurve both directions use the curve directly, and the placement runs
        // even when tween already sits at an end.
        if (!invertDownCurve)
        {
            Vector3 diff = endPos - startPos;
            transform.position = startPos + diff * (movementCurve.Evaluate(elevatorTween));
        }
    }

    /// <summary>
    /// True while the player is in the start room, in the end room with masterKey absent or
    /// unlocked, or while a trip runs.
    /// </summary>
    bool shouldBeActive()
    {
        if ((GameRoom.currentRoom == startRoom) || (GameRoom.currentRoom == endRoom && (masterKey == null || masterKey.IsUnlocked())) || active)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
