/*
 * Placed in scenes where a death offers a retry, such as boss arenas. DeathText asks
 * RespawnPromptScene whether the current scene has one and then opens its retry prompt. Retry loads
 * this scene again with the player at retrySpawnID; Leave respawns at the save's spawn point as
 * any other death does. Both let the enemies, paused while the prompt was open, run again.
 */
using UnityEngine;

public class RespawnPrompter : MonoBehaviour
{
    public static RespawnPrompter instance;

    public string retrySpawnID = "";

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static bool RespawnPromptScene()
    {
        return instance != null && instance.isActiveAndEnabled;
    }

    public void Retry()
    {
        AI_Brain.Resume();
        LevelSpawn.currentSpawnID = retrySpawnID;
        DoorTrigger.currentTargetDoor = "";
        GameSceneManager.LoadScene(GameSceneManager.GetCurrentSceneName());
    }

    public void Leave()
    {
        AI_Brain.Resume();
        if (GameSceneManager.instance)
        {
            GameSceneManager.instance.Respawn();
        }
    }
}
