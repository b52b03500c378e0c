/*
 * Places the player at this point when a scene starts, if spawnID matches the spawn ID held in
 * LevelSpawn or in the save data. Awake either stores the pose for a player not yet created or
 * moves the existing player, and can start the injured-fall get-up. Start then activates the
 * GameRoom two levels up. Update fires the spawn sound events once the sound engine and the player
 * both exist, and plays the fall sound once after that. Any instance with offMapRespawnPoint set
 * returns a player who falls below lowestY, whether or not it was chosen.
 */
using RPGM.Gameplay;
using UnityEngine;
using UnityEngine.Playables;

public class ForceSpawnPoint : MonoBehaviour
{
    public string spawnID;
    public string overrideSpawnDoor = "";

    public bool spawnInjuredFalling;
    public PlayableDirector timeline;
    public CutsceneControlRealKeys forceLock;
    public bool forcePlayerHasControl;

    private bool justStarted;

    private bool useThis;



    public string wwiseFallSoundId;
    public string wwiseLandSoundId;

    private bool playedInjuredFallSound;

    public bool offMapRespawnPoint;
    public float lowestY = -100f;

    protected virtual void Awake()
    {
        // Both comparisons need a non-empty ID equal to spawnID, so a point with an empty spawnID
        // is never chosen.
        if ((LevelSpawn.currentSpawnID != "" && LevelSpawn.currentSpawnID == spawnID) ||
            (GameSave.GetSaveData().GetSpawnID() != "" &&
             GameSave.GetSaveData().GetSpawnID() == spawnID))
        {
            if (spawnID != "")
            {
                // The spawn ID is consumed here. With the default empty overrideSpawnDoor it is
                // cleared; otherwise it is replaced by that value.
                LevelSpawn.currentSpawnID = overrideSpawnDoor;
            }
        }
        else
        {
            Debug.Log("CurrentSpawnID: " + LevelSpawn.currentSpawnID + " vs " + spawnID + " saved: " +
                      GameSave.GetSaveData().GetSpawnID());
            // Returning early leaves useThis false, so Start skips room activation and Update
            // skips the fall sound.
            return;
        }

        useThis = true;
        justStarted = true;

        if (forceLock) forceLock.ForceCheck();
        if (CameraMovementControl.instance) CameraMovementControl.instance.BecomeActive();

        if (PlayerGlobal.instance == null)
        {
            // With no player yet, only the spawn pose is stored, for the player that will be
            // created later.
            PlayerGlobal.SetSpawnPos(transform.position, transform.rotation);

            if (spawnInjuredFalling)
            {
                // When a timeline is given, input stays locked after the get-up, presumably for
                // the timeline to manage.
                if (timeline != null) PlayerGlobal.SetGetUpDontUnlockInput();
                PlayerGlobal.SpawnInjuredFalling(Vector3.zero, timeline);

                PlayerGlobal.SetInjuredLandingSound(wwiseLandSoundId);

                if (PlayerGlobal.instance) PlayerGlobal.instance.PauseInput_Talk();
            }
        }
        else
        {
            PlayerGlobal.instance.SetPosition(transform.position);
            // An existing player is reset to identity rotation and unit scale. Only the
            // injured-fall case then copies this point's rotation.
            PlayerGlobal.instance.transform.rotation = Quaternion.identity;
            PlayerGlobal.instance.transform.localScale = new Vector3(1f, 1f, 1f);

            if (spawnInjuredFalling)
            {
                PlayerGlobal.instance.SetRotation(transform.rotation);
                Debug.Log("GETUP PLAYER ROT: " + PlayerGlobal.instance.transform.rotation);

                if (timeline != null) PlayerGlobal.SetGetUpDontUnlockInput();
                PlayerGlobal.SpawnInjuredFalling(Vector3.zero, timeline);
                PlayerGlobal.SetInjuredLandingSound(wwiseLandSoundId);
                PlayerGlobal.instance.PauseInput_Talk();
            }
        }
    }

    private void Start()
    {
        var room = getSpawnRoom();
        if (useThis && room)
        {
            Debug.Log("ROOM: " + room);
            room.ActivateRoom();
        }

        // This runs even when this point was not chosen.
        if (forcePlayerHasControl && PlayerGlobal.instance)
        {
            PlayerGlobal.instance.UnPauseInput_Cutscene();
        }
    }

    protected virtual void Update()
    {
        if (justStarted)
        {
            // Sound start is retried every frame until both the Wwise engine and the player exist.
            // It then fires "Spawn" and "LevelStart" once.
            if (AkSoundEngine.IsInitialized() && PlayerGlobal.instance != null)
            {
                Debug.Log("START SOUND ENGINE");
                SoundEngine.SetInitialised();
                SoundEngine.Event("Spawn", gameObject);
                SoundEngine.Event("LevelStart");
                justStarted = false;
            }
        }else if (spawnInjuredFalling)
        {
            if (useThis)
            {
                // The fall sound plays at most once, and only on a frame after justStarted has
                // been cleared, because of the else-if above.
                if (!playedInjuredFallSound)
                {
                    playedInjuredFallSound = true;
                    if (wwiseFallSoundId != "")
                    {
                        SoundEngine.Event(wwiseFallSoundId);
                        
                    }
                }
            }
        }

        if (offMapRespawnPoint && PlayerGlobal.instance != null)
        {
            // Falling below lowestY, -100 by default, snaps the player back to this point's
            // position.
            if (PlayerGlobal.instance.transform.position.y < lowestY)
            {
                PlayerGlobal.instance.SetPosition(transform.position);
            }
        }
    }

    /// <summary>
    /// Returns the GameRoom on this object's grandparent. It returns null when there are fewer than
    /// two ancestors or the grandparent has no GameRoom.
    /// </summary>
    private GameRoom getSpawnRoom()
    {
        if (transform.parent != null)
        {
            if (transform.parent.parent != null)
            {
                return transform.parent.parent.GetComponent<GameRoom>();
            }
        }

        return null;
    }
}
