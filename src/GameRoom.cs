using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class GameRoom : MonoBehaviour
{
    public static GameRoom currentRoom = null;
    public string wwiseLevelStateName = "LevelArea";
    public string wwiseLevelArea = "";
    public string wwiseLevelStateName2 = "";
    public string wwiseLevelArea2 = "";
    public ParticleDecalPool bloodDecalsPool;
    public bool outSideRoom = false;
    public bool hideInOutside = false;
    public Color ambientLightColor;
    public Color ambientLightNightColor;
    public Color voidColor;
    public Color voidColorNight;
    public Color fogColor;
    public float fogNear;
    public float fogRange;
    public GameRoom[] connectingRooms;
    public bool alwaysKeepLightsOn = false;
    public GameObject[] voidHiders;
    public MonoBehaviour[] activateObjects;
    public GameObject[] activateGameObjects;
    public float roomBaseCameraFov = 7f;

    public GameObject contents;
    public Vector3 windVector;

    [HideInInspector]
    public static float overrideFadeTime = 0;

    Light[] lights;
    bool[] lightStates;
    float[] lightIntensities;

    Collider[] colliders;
    public ShortcutDoor shortcutDoor;
    Camera internalCamera;
    CutSceneCamera cutSceneCam;

    #region ROOM_CREATION

    void OnDestroy()
    {
        if (currentRoom == this)
        {
            currentRoom = null;
        }
    }

    void Awake()
    {
        GameRoomManager.Add(this);
    }

    void Start()
    {
        if (windVector.magnitude <= 0)
            windVector = Vector3.left;

        init();
    }

    #endregion

    public static Transform GetCurrentContents()
    {
        if (currentRoom != null)
            if (currentRoom.contents != null)
                return currentRoom.contents.transform;
        return null;
    }

    void init()
    {
        if (doneInit == false)
        {
            doneInit = true;

            //cache lights
            cutSceneCam = GetComponentInChildren<CutSceneCamera>();


            lights = GetComponentsInChildren<Light>();
            lightStates = new bool[lights.Length];
            lightIntensities = new float[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                lightStates[i] = lights[i].enabled;
                lightIntensities[i] = lights[i].intensity;
                lights[i].enabled = IsCurrentRoom();
            }

            internalCamera = GetComponentInChildren<Camera>();
            if (internalCamera != null)
                if (internalCamera.tag == "CutsceneCam")
                    internalCamera = null;

            useMainCamera();

            colliders = GetComponents<Collider>();

            if (currentRoom == null && outSideRoom == true)
            {
                EnterRoom();
            }
        }
    }

    public void ClearOnFadeActivationFlag()
    {
        activateOnFade = false;
    }

    void Update()
    {
        if (fogColor.a > 0 && IsCurrentRoom())
        {
            float l = CameraMovementControl.instance.transform.position.y;
            PostprocessingControl.instance.SetFogStartDistance(fogNear + l);
        }
    }

    void setInsideRoomCount(int value)
    {
        insideThisRoom = value;
    }

    void OnDisable()
    {
        setInsideRoomCount(0);
    }

    void FixedUpdate()
    {

        if (insideThisRoom > 0)
        {
            insideThisRoom--;
            if (insideThisRoom <= 0)
            {
                GameRoomManager.ExitRoom(this);
            }
        }
        if (insideThisRoom > 0 && PlayerGlobal.instance.gameObject.activeInHierarchy == false)
        {
            setInsideRoomCount(0);
        }

        if (activateOnFade && !ScreenFade.instance.IsFadingOut())
        {
            becomeActiveRoom();

            if (!ScreenFade.instance.overrideFade)
            {
                startedFade = false;
                if (!ScreenFade.instance.IsFadeLocked())
                {
                    Debug.Log("Fade in room: " + this.name);
                    ScreenFade.instance.SetColor(Color.black, false);
                    if (overrideFadeTime > 0)
                        ScreenFade.instance.FadeIn(overrideFadeTime, false);
                    else
                        ScreenFade.instance.FadeIn(fadeTime, false);
                }
            }
        }
    }

    public bool IsCurrentRoom()
    {
        return currentRoom == this;
    }

    void fadeOldRoomAndBecomeActive()
    {
        if (shortcutDoor != null && shortcutDoor.IsUnlocked())
        {
            shortcutDoor.SetAsRespawnDoor();
        }

        GameRoom previousRoom = currentRoom;
        if (ScreenFade.instance != null)
            Debug.Log("Fade out and enter new room: " + ScreenFade.instance.IsFaderVisible() + " " + ScreenFade.instance.IsFading());
        if (ScreenFade.instance != null && !ScreenFade.instance.overrideFade)
        {
            startedFade = true;
            if (!ScreenFade.instance.IsFading())
            {
                ScreenFade.instance.SetColor(Color.black, false);
                if (overrideFadeTime > 0)
                    ScreenFade.instance.FadeOut(overrideFadeTime);
                else
                    ScreenFade.instance.FadeOut(fadeTime);
            }
            GameRoomManager.ClearOnFadeActivationFlag(this);
            activateOnFade = true;
        }
        else
        {
            becomeActiveRoom();
        }

        if (previousRoom != null)
            if (previousRoom.outSideRoom && !outSideRoom)
            {
                SoundEngine.Switch("RoomState", "Inside", PlayerGlobal.instance.gameObject);
            }
            else if (!previousRoom.outSideRoom && outSideRoom)
            {
                SoundEngine.Switch("RoomState", "Outside", PlayerGlobal.instance.gameObject);
            }
    }

    void OnTriggerEnter(Collider col)
    {
    }

    void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            insideThisRoom += 2;
            if (insideThisRoom > 5)
                insideThisRoom = 5;

            if (insideThisRoom == 2)
            {
                if (GameRoomManager.CheckIfShouldTransitionBetweenRooms())
                    EnterRoom();
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
    }

    public void EnterRoom()
    {
        if (currentRoom != this || currentTargetRoom != null)
        {
            currentTargetRoom = this;
            Debug.Log("Entering room: " + this.name);
            if (currentRoom != null)
                Debug.Log("ThisRoom: " + this.name + " curr: " + currentRoom.name);
            GameRoomManager.EnterRoom(this);

            fadeOldRoomAndBecomeActive();
        }
        else
        {
            if (currentRoom == this)
            {
                Debug.Log("Tried to re-enter active room");
                GameRoomManager.ForceActiveOnFadeOff(currentRoom);
            }
        }
    }
    public void ActivateRoom()
    {
        GameRoomManager.EnterRoom(this);
        becomeActiveRoom();
    }

    public void LightSwitch(bool active)
    {
        if (active)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i] != null)
                    lights[i].enabled = lightStates[i];
            }
        }
        else
        {
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i] != null)
                    lights[i].enabled = false;
            }
        }
    }

    public bool PlayerIsInRoom()
    {
        return insideThisRoom > 0;
    }

    public bool CollisionCheckPlayerInside()
    {
        if (colliders == null)
            colliders = GetComponents<Collider>();

        if (PlayerGlobal.instance != null && colliders != null)
        {
            Vector3 p = PlayerGlobal.instance.transform.position + Vector3.up;

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].isTrigger)
                    if (colliders[i].bounds.Contains(p))
                        return true;
            }
        }
        else
        {
            Debug.Log("ROOM Collision check - no colliders, or player null ");
            Debug.Log("ROOM Collision check: has colliders?:" + (colliders != null) + " player: " + (PlayerGlobal.instance != null));
        }

        return false;
    }

    public bool PointInsideRoom(Vector3 p)
    {
        if (colliders.Length == 0)
            return true;

        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].isTrigger)
                if (colliders[i].bounds.Contains(p))
                    return true;
        }
        return false;
    }

    public void ForceActiveOnFadeOff()
    {
        activateOnFade = false;
    }

    bool activateOnFade = false;
    const float fadeTime = 0.1f;

    private int insideThisRoom = 0;

    int startCounter = 0;

    bool doneInit;
    public static bool startedFade;

    static GameRoom currentTargetRoom;

    void becomeActiveRoom()
    {
        init();

        if (wwiseLevelArea != "")
            SoundEngine.SetState(wwiseLevelStateName, wwiseLevelArea, false);

        if (wwiseLevelArea2 != "")
            SoundEngine.SetState(wwiseLevelStateName2, wwiseLevelArea2, false);

        currentTargetRoom = null;
        activateOnFade = false;
        Debug.Log("Override ambience: " + this.name);

        if (LightNight.nightTime)
        {
            if (ambientLightNightColor.a > 0)
            {
                RenderSettings.ambientLight = ambientLightNightColor;
            }
            else if (LightNight.instance)
            {
                RenderSettings.ambientLight = LightNight.instance.nightAmbience;
            }
            else
            {
                RenderSettings.ambientLight = EnvironmentMeshControl.instance.defaultSceneAmbientLight;
            }
            Debug.Log("AmbientLight Set: " + RenderSettings.ambientLight);
        }
        else
        {
            if (ambientLightColor.a > 0)
            {
                RenderSettings.ambientLight = ambientLightColor;
            }
            else
            {
                RenderSettings.ambientLight = EnvironmentMeshControl.instance.defaultSceneAmbientLight;
            }
            Debug.Log("AmbientLight Set: " + RenderSettings.ambientLight);
        }

        if (PlayerGlobal.GetCamera())
        {
            if (LightNight.nightTime && voidColorNight.a > 0)
            {
                PlayerGlobal.GetCamera().backgroundColor = voidColorNight;
                Shader.SetGlobalColor("g_NightFadeColor", voidColorNight.linear);
            }
            else
                PlayerGlobal.GetCamera().backgroundColor = voidColor;
        }

        if (PostprocessingControl.instance)
        {
            if (fogColor.a > 0)
            {
                PostprocessingControl.instance.SetFogColor(fogColor, 0f);
                PostprocessingControl.instance.SetFogVoidColor(voidColor);
                PostprocessingControl.instance.SetFogStartDistance(fogNear);
                PostprocessingControl.instance.SetFogMaxDistance(fogRange);
                PostprocessingControl.instance.SetFogState(true);
            }
            else
            {
                PostprocessingControl.instance.SetFogState(false);
            }
        }

        FovZoom.instance.SetBaseFov(roomBaseCameraFov);

        Debug.Log("Active Room: " + this.name);
        currentRoom = this;
        GameRoomManager.DeactivateAllRooms(this);
        SetContentsActive(true);

        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i])
                lights[i].enabled = lightStates[i];

        }

        for (int i = 0; i < voidHiders.Length; i++)
        {
            voidHiders[i].SetActive(false);
        }

        for (int i = 0; i < activateObjects.Length; i++)
        {
            activateObjects[i].enabled = true;
        }

        if (activateGameObjects != null)
        {
            for (int i = 0; i < activateGameObjects.Length; i++)
            {
                if (activateGameObjects[i] != null)
                    activateGameObjects[i].SetActive(true);
            }
        }

        useInternalCamera();

        if (cutSceneCam != null)
        {
            //Always reset the cutscene cam, so player movement doesn't have to trigger it.
            cutSceneCam.StartCutscene();
        }
    }

    public void DeactivateRoom(bool softOff = false)
    {
        CameraMovementControl.instance.ClearAllFocusPoints(true);

        init();

        onViaConnection = false;
        activateOnFade = false;

        if (outSideRoom)
        {
            SetContentsActive(false);
        }
        else if (softOff)
        {
            onViaConnection = true;
            SetContentsActive(true, false);
        }
        else
        {
            SetContentsActive(false);
        }

        for (int i = 0; i < voidHiders.Length; i++)
        {
            voidHiders[i].SetActive(true);
        }

        for (int i = 0; i < activateObjects.Length; i++)
        {
            activateObjects[i].enabled = false;
        }

        if (activateGameObjects != null)
        {
            for (int i = 0; i < activateGameObjects.Length; i++)
            {
                if (activateGameObjects[i] != null)
                    activateGameObjects[i].SetActive(false);
            }
        }

        if (alwaysKeepLightsOn == false)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i] != null)
                    lights[i].enabled = false;
            }
        }

        useMainCamera();
    }

    public void debugForceExitRoom()
    {
        setInsideRoomCount(0);
    }

    public void Editor_SoftActivate()
    {
    }

    public void Editor_Activate()
    {
        Light[] l = GetComponentsInChildren<Light>();
        foreach (Light light in l)
        {
            light.enabled = true;
        }
    }

    void useInternalCamera()
    {
        if (internalCamera != null)
        {
            Debug.Log("actionCam: " + internalCamera);
            internalCamera.enabled = true;

            if (CameraMovementControl.instance)
            {
                CameraMovementControl.instance.DisableMainCamera();
            }
        }
    }

    void useMainCamera()
    {
        if (internalCamera != null)
        {
            internalCamera.enabled = false;

            if (CameraMovementControl.instance)
            {
                CameraMovementControl.instance.EnableMainCamera(true);
            }
        }
    }

    void SetContentsActive(bool active, bool other = true)
    {
        contents.SetActive(active);
        if (bloodDecalsPool)
        {
            if (active && other)
                bloodDecalsPool.gameObject.SetActive(true);
            else
                bloodDecalsPool.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("<color=red>WARNING: NO BLOOD DECAL FOR ROOM: " + gameObject.name + "</color>");
        }
    }

    GameObject getContentsObject()
    {
        if (contents == null)
        {
            contents = new GameObject("_CONTENTS");
            contents.transform.SetParent(this.transform);
            contents.transform.localPosition = Vector3.zero;
        }
        return contents;
    }

    public void AddObjectsToRoom(GameObject[] objs)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].transform.SetParent(getContentsObject().transform);
        }
    }

    #region DEBUG
    public void RecalcBoxTrigger()
    {
        createDefaultBoxTrigger();
    }

    void createDefaultBoxTrigger()
    {
        Vector3 highest = new Vector3(-9999, -9999, -9999);
        Vector3 lowest = new Vector3(9999, 9999, 9999);
        Vector3 center = Vector3.zero;
        int centerCalcCount = 0;

        MeshFilter[] mesh = GetComponentsInChildren<MeshFilter>();
        Vector3 v;
        for (int i = 0; i < mesh.Length; i++)
        {
            for (int n = 0; n < mesh[i].sharedMesh.vertexCount; n++)
            {
                v = mesh[i].transform.TransformPoint(mesh[i].sharedMesh.vertices[n]);
                if (v.x < lowest.x)
                    lowest.x = v.x;
                if (v.y < lowest.y)
                    lowest.y = v.y;
                if (v.z < lowest.z)
                    lowest.z = v.z;

                if (v.x > highest.x)
                    highest.x = v.x;
                if (v.y > highest.y)
                    highest.y = v.y;
                if (v.z > highest.z)
                    highest.z = v.z;

                center += mesh[i].sharedMesh.vertices[n];
                centerCalcCount++;
            }
        }

        if (centerCalcCount < 4)
            return;

        center /= centerCalcCount;
        BoxCollider[] bcs = GetComponents<BoxCollider>();
        foreach (BoxCollider bc in bcs)
        {
            DestroyImmediate(bc);
        }

        BoxCollider b = gameObject.AddComponent<BoxCollider>();
        Debug.Log("Highest: " + highest);
        Debug.Log("Lowest: " + lowest);
        b.size = (highest - lowest);
        b.center = (lowest) + (b.size * 0.5f) - transform.position;

        b.isTrigger = true;
    }

    #endregion

    #region LIGHT_DIMMING

    public void DimLights(float target, float speed)
    {
        dimLights = true;
        targetLightIntensity = target;
        dimSpeed = speed;
    }

    void updateLightDimming()
    {
        currentLightIntensity = currentLightIntensity + ((targetLightIntensity - currentLightIntensity) * Time.deltaTime * dimSpeed);
        for (int i = 0; i < lightIntensities.Length; i++)
        {
            lights[i].intensity = lightIntensities[i] * currentLightIntensity;
        }

    }

    void resetLightDimming()
    {
        currentLightIntensity = targetLightIntensity = 1f;
        updateLightDimming();
    }

    bool dimLights = false;
    float targetLightIntensity = 1f;
    float currentLightIntensity = 1f;
    float dimSpeed = 1f;
    bool onViaConnection;
    #endregion
}

public class GameRoomManager
{
    public static GameRoom currentRoom;
    public static List<GameRoom> roomList = new List<GameRoom>();

    public static void Init()
    {
        Debug.Log("INIT ROOM SYSTEM");
        roomList.Clear();
    }

    public static void Add(GameRoom gr)
    {
        roomList.Add(gr);
    }

    void OnDestroy()
    {
        roomList.Clear();
        currentRoom = null;
    }

    public static void ClearOnFadeActivationFlag(GameRoom sourceRoom)
    {
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i] != sourceRoom)
                roomList[i].ClearOnFadeActivationFlag();
        }
    }

    public static void ForceActiveOnFadeOff(GameRoom current)
    {
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i] != null)
                if (roomList[i] != current)
                    roomList[i].ForceActiveOnFadeOff();
        }
    }
    #region ROOM ACTIVE STATE CONTROL

    public static void DeactivateAllRooms(GameRoom sourceRoom)
    {
        Debug.Log("Deactivate rooms from: " + sourceRoom.name + " roomcount: " + roomList.Count);
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i] != sourceRoom)
            {
                bool softOff = false;
                for (int j = 0; j < sourceRoom.connectingRooms.Length; j++)
                {
                    if (roomList[i] == sourceRoom.connectingRooms[j])
                    {
                        softOff = true;
                        break;
                    }
                }
                roomList[i].DeactivateRoom(softOff);
            }
        }
    }

    #endregion

    #region OUTSIDE ROOM SETTING

    /// <summary>
    /// Step 1: Activate outside room 
    /// </summary>
    public static void CreateOutsideRoom()
    {
        Debug.Log("CREATE OUTSIDE ROOM");
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].outSideRoom == true)
            {
                roomList[i].ActivateRoom();
                break;
            }
        }
    }

    /// <summary>
    /// Step 2: Deactivate all other rooms from the outside room - now that level is loaded.
    /// </summary>
    public static void InitialiseFromOutsideRoom()
    {
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].outSideRoom == true)
            {
                DeactivateAllRooms(roomList[i]);
                break;
            }
        }
    }
    #endregion

    #region ENTER/EXIT ROOMS
    public static void EnterRoom(GameRoom room)
    {
        currentRoom = room;
        Debug.Log("ENTER ROOM: " + room.name);
    }

    public static void ExitRoom(GameRoom room)
    {
        if (room == currentRoom)
        {
            GameRoom auto = findActiveRoom();

            if (auto != null)
            {
                auto.EnterRoom();
            }
        }
    }

    public static bool CheckIfShouldTransitionBetweenRooms()
    {
        int countPlayerInsideAtThisMoment = 0;
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].PlayerIsInRoom())
                countPlayerInsideAtThisMoment++;

            if (countPlayerInsideAtThisMoment > 1)
                return false;
        }
        return true;
    }

    static GameRoom findActiveRoom()
    {
        GameRoom tempOutside = null;
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].outSideRoom)
            {
                tempOutside = roomList[i];
            }

            if (roomList[i].PlayerIsInRoom())
            {
                return roomList[i];
            }
        }
        return tempOutside;
    }

    public static GameRoom CollisionCheckToFindActiveRoom()
    {
        Debug.Log("CollisionCheckToFindActiveRoom: " + roomList.Count + " pPos: " + PlayerGlobal.instance.transform.position);
        GameRoom tempOutside = null;
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].outSideRoom)
            {
                tempOutside = roomList[i];
            }

            if (roomList[i].CollisionCheckPlayerInside())
            {
                return roomList[i];
            }
        }
        return tempOutside;
    }
    #endregion
}
