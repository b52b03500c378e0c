/*
 * Moves the player through doors, either to another scene or to a linked door in the same scene.
 * The static currentTargetDoor carries the target door ID across a scene load. On arrival, the
 * door whose doorId matches, or the default door when the ID is "_debug", places the player at its
 * first child and clears the ID so no other door acts on it. Touching a door pauses input, walks
 * the player toward its second child and starts a fade-out. From there, loadNextScene hands off to
 * GameSceneManager, while siteToSite waits in FixedUpdate for the fade to end and then calls
 * teleportThroughThisDoor on the linked door.
 */
using RPGM.Gameplay;
using UnityEngine;

public class DoorTrigger : MonoBehaviour
{
    /// <summary>
    /// Static, so the value outlives the scene that set it and is read by the Awake of doors in the
    /// next scene.
    /// </summary>
    public static string currentTargetDoor;
    public static bool spawnedAtDoor;
    public Color fadeColor = Color.black;

    public float fadeOutTime = 0.5f;
    public float fadeInTime = 0.5f;

    public string wwiseProgressionState = "LevelProgress";

    public bool defaultDoor;
    public string doorId;

    public string sceneToLoad;

    public string targetDoor;
    public float walkSpeed = 0.2f;

    public string wwiseLevelArea;
    public string wwiseLevelProgress;
    public string wwiseEvent;

    private bool triggered;
    /// <summary>
    /// Counts down in Update to release the screen fade override. Spawning at a door sets it to
    /// 0.001 so it runs out on the first frame it is counted.
    /// </summary>
    private float spawnTimer = 0.1f;
    public float spawnTimerMax = 1f;
    public Transform spawnPoint;
    private Transform walkToPoint;

    public bool callSceneExitWwiseEvent = true;
    public DoorTrigger linkedLocalDoor;
    private ShortcutDoor parentDoor;
    private bool retryInStart;
    private bool didClose;

    public string destroyKey;

    private void Awake()
    {
        if (transform.childCount > 0)
        {
            if (spawnPoint == null) spawnPoint = transform.GetChild(0);

            // An empty doorId never matches, so a door needs an ID to be a spawn target unless it
            // is the default door for "_debug".
            if ((doorId != "" && currentTargetDoor == doorId) || (currentTargetDoor == "_debug" && defaultDoor))
            {
                currentTargetDoor = "";

                if (PlayerGlobal.instance != null)
                {
                    spawnTimer = 0.001f;
                    PlayerGlobal.instance.SetPosition(spawnPoint.position);
                    PlayerGlobal.instance.SetRotation(spawnPoint.rotation);
                    Debug.Log("SPAWNING from : " + doorId + " ppos: " + PlayerGlobal.instance.transform.position);
                    PlayerGlobal.instance.UnPauseInput_Cutscene();
                    PlayerGlobal.instance.CheckLadderSpawn();
                    spawnedAtDoor = true;
                }
                else
                {
                    // The player object may not exist yet during Awake, so the same placement is
                    // tried again in Start. The Start path also records the spawn pose with
                    // SetSpawnPos.
                    retryInStart = true;
                }

                if (EnvironmentMeshControl.instance) EnvironmentMeshControl.instance.GenerateMeshColliders();
            }
        }

        if (transform.childCount > 1) walkToPoint = transform.GetChild(1);

        parentDoor = GetComponentInParent<ShortcutDoor>();

        // A non-empty destroyKey that is unlocked in the save removes this door's whole parent
        // object, shortcut door included.
        if(destroyKey != "" && GameSave.GetSaveData().IsKeyUnlocked(destroyKey))
        {
            Destroy(transform.parent.gameObject);
        }
    }

    private void Start()
    {
        if (retryInStart)
        {
            Debug.Log("LOAD DOOR (START): " + doorId + " currentTargetDoor: " + currentTargetDoor);
            currentTargetDoor = "";

            if (PlayerGlobal.instance != null)
            {
                spawnTimer = 0.001f;
                PlayerGlobal.instance.SetPosition(spawnPoint.position);

                PlayerGlobal.instance.SetRotation(spawnPoint.rotation);

                PlayerGlobal.SetSpawnPos(spawnPoint.position, spawnPoint.rotation);

                Debug.Log("SPAWNING from : " + doorId + " ppos: " + PlayerGlobal.instance.transform.position);
                PlayerGlobal.instance.UnPauseInput_Cutscene();

                PlayerGlobal.instance.CheckLadderSpawn();

                spawnedAtDoor = true;
            }
        }


    }

    private void teleportThroughThisDoor()
    {

        // The linked door restarts its own override countdown, so its Update releases the override
        // fade that FixedUpdate switched on before calling here.
        spawnTimer = 0.001f;
        if (spawnPoint == null) spawnPoint = transform.GetChild(0);

        if (PlayerGlobal.instance != null)
        {
            currentTargetDoor = "";
            PlayerGlobal.instance.SetPosition(spawnPoint.position);

            PlayerGlobal.instance.SetRotation(spawnPoint.rotation);


            // The camera is moved with the player so the fade-in does not show it travelling
            // across the level.
            CameraMovementControl.instance.SetPosition(spawnPoint.position, lockToPos: true);

            Debug.Log("SPAWNING from : " + doorId + " ppos: " + PlayerGlobal.instance.transform.position);

            PlayerGlobal.instance.UnPauseInput_Cutscene();
        }

        ScreenFade.instance.FadeIn(fadeInTime);

        // When this door sits under a ShortcutDoor, that door opens as the player arrives.
        if (parentDoor)
        {
            parentDoor.StartOpen();
        }
        else
        {
            Debug.Log("Parent shortcut door not found");
        }
    }

    private int framesPassed;

    private void Update()
    {
        // The first five frames after the door exists are skipped before spawnTimer starts to
        // count.
        if (framesPassed < 5)
        {
            framesPassed++;
        }
        else
        {
            if (spawnTimer > 0f)
            {
                spawnTimer -= Time.deltaTime;
                if (spawnTimer <= 0f)
                {
                    // This call only happens when the countdown crosses zero. Setting spawnTimer
                    // straight to 0 in other places stops the countdown without making it.
                    ScreenFade.instance.SetOverrideFade(false);
                }
            }
        }
    }

    private bool siteToSiteActive;
    private void FixedUpdate()
    {
        // walkToPoint is the second child, so a door with one child triggers without the scripted
        // walk.
        if (triggered && walkToPoint != null)
        {
            PlayerGlobal.instance.Cutscene_MoveTo(walkToPoint.position, walkToPoint.position, walkSpeed);
        }

        // Waits for the fade-out started by siteToSite to finish. With no linked door, triggered
        // is reset without moving the player.
        if (siteToSiteActive && !ScreenFade.instance.IsFading())
        {
            ScreenFade.instance.SetOverrideFade(true);
            siteToSiteActive = false;
            if (linkedLocalDoor)
            {
                linkedLocalDoor.teleportThroughThisDoor();
            }

            triggered = false;

            spawnTimer = 0f;
        }
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Zeroing the timer here stops the countdown without the SetOverrideFade(false) call that
    /// Update makes when the timer runs out.
    /// </summary>
    public void ClearSpawnTimer()
    {
        spawnTimer = 0f;
    }

    private void OnEnable()
    {
    }

    private void OnTriggerEnter(Collider collider)
    {
        Debug.Log("TRIGGERDOOR: " + name + " time: " + spawnTimer + " triggered: " + triggered);

        // triggered latches, so further contacts are ignored until a site-to-site trip clears it.
        // A scene load never clears it on this instance.
        if (!triggered)
        {
            PlayerInputControl inputControl = collider.gameObject.GetComponent<PlayerInputControl>();
            // Only colliders that carry PlayerInputControl count as the player.
            if (inputControl != null)
            {
                inputControl.PauseInput(true);

                Debug.Log("Hit door trigger - ID: " + doorId + " Move to Scene: " + sceneToLoad);
                triggered = true;

                // A linked door takes priority over sceneToLoad. An empty sceneToLoad also takes
                // the site-to-site path.
                if (linkedLocalDoor || sceneToLoad == "")
                {
                    siteToSite();
                }
                else
                {
                    loadNextScene();
                    if (callSceneExitWwiseEvent) SoundEngine.Event("SceneExit", gameObject);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // This runs for any collider leaving the trigger, not only the player.
        spawnTimer = 0f;
    }

    private void loadNextScene()
    {
        // The destination scene's door whose doorId equals targetDoor will spawn the player.
        currentTargetDoor = targetDoor;

        var forceThroneRoomLoad = false;
        // The throne-room override applies when none of the first three keys is unlocked and at
        // least one of the last three is. For example, only "c_frogdead" unlocked forces it.
        if (!GameSave.GetSaveData().IsKeyUnlocked("c_met_lod") &&
            !GameSave.GetSaveData().IsKeyUnlocked("c_oldcrowdead") &&
            !GameSave.GetSaveData().IsKeyUnlocked("door_open_cutscene"))
        {
            if (GameSave.GetSaveData().IsKeyUnlocked("c_grandead") ||
                GameSave.GetSaveData().IsKeyUnlocked("c_frogdead") ||
                GameSave.GetSaveData().IsKeyUnlocked("c_yetidead"))
            {
                forceThroneRoomLoad = true;
            }
        }

        // Only doors under a ShortcutDoor are redirected. The target door ID is replaced after the
        // load call, so the static field holds "sdoor_throne1" when the new scene's doors wake.
        if ((parentDoor != null) & forceThroneRoomLoad)
        {
            Debug.Log("THRONE ROOM OVERRIDE");
            GameSceneManager.LoadSceneFadeOut("lvl_SilentServants", fadeInTime, callSceneExitWwiseEvent);
            currentTargetDoor = "sdoor_throne1";
        }
        else
        {
            GameSceneManager.LoadSceneFadeOut(sceneToLoad, fadeInTime, callSceneExitWwiseEvent);
        }

        // The colour is set before the fade-out starts, and the fade is locked again once the
        // fade-out has started.
        ScreenFade.instance.UnLockFade();
        ScreenFade.instance.SetColor(fadeColor);
        ScreenFade.instance.FadeOut(fadeOutTime);
        ScreenFade.instance.LockFade();

        // Each sound state is only set when its field is non-empty.
        if (wwiseLevelArea != "") SoundEngine.SetState("LevelArea", wwiseLevelArea);
        if (wwiseLevelProgress != "") SoundEngine.SetState(wwiseProgressionState, wwiseLevelProgress);

        if (wwiseEvent != "") SoundEngine.Event(wwiseEvent);
    }

    private void siteToSite()
    {
        Debug.Log("SITE TO SITE TRANSPORT");
        currentTargetDoor = targetDoor;

        siteToSiteActive = true;


        ScreenFade.instance.SetColor(fadeColor);
        ScreenFade.instance.FadeOut(fadeOutTime);

        if (wwiseLevelArea != "") SoundEngine.SetState("LevelArea", wwiseLevelArea);
        if (wwiseLevelProgress != "") SoundEngine.SetState(wwiseProgressionState, wwiseLevelProgress);

        if (wwiseEvent != "") SoundEngine.Event(wwiseEvent);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reopening stops any pending spawn countdown.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        spawnTimer = 0f;
    }
}
