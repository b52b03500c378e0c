/*
 * Handles cutscene callbacks for the throne scene. A clap emits particles and plays a sound. A
 * snap opens a door and starts the suction particles half a second later. A put-down detaches a
 * mug and plate and slides them onto their targets. FinishCutscene records the meeting in the
 * save, sets the spawn point and loads the hall scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LodClap : MonoBehaviour
{
    public ParticleSystem particles;
    public ShortcutDoor door;
    public ParticleSystem suckParticles;

    bool end;

    float fadeTimer;
    float suckTimer;

    bool canGo = true;

    public void StopClap()
    {
        // After StopClap, Clap does nothing, but LastClap still plays.
        canGo = false;
    }

    public void Clap()
    {
        if (canGo)
        {
            particles.Emit(10);
            SoundEngine.Event("ThroneScene_Clap", gameObject);
        }
    }

    public void LastClap()
    {
        particles.Emit(10);
        SoundEngine.Event("ThroneScene_Clap", gameObject);
    }

    public void PlaySound(string id)
    {
        SoundEngine.Event(id, gameObject);
    }

    private void Update()
    {
        // Counts down from the 0.5 s set by Anim_Snap, and the suction particles start when it
        // crosses zero.
        if (suckTimer > 0)
        {
            suckTimer -= Time.deltaTime;
            if (suckTimer <= 0)
            {
                suckParticles.Play();
            }
        }
        if (fadeTimer > 0)
        {
            fadeTimer -= Time.deltaTime;
            if (fadeTimer <= 0)
            {
                ScreenFade.instance.SetColor(Color.white, false);
                ScreenFade.instance.FadeOut(1.5f, true);
            }
        }
        else if (end)
        {
            if (!ScreenFade.instance.IsFading())
            {
                GameSave.GetSaveData().SetKeyState("c_met_lod", true);
                LevelSpawn.currentSpawnID = "hod_postlod_spawn";
                GameSceneManager.LoadScene("lvl_HallOfDoors", true);
            }
        }

        if(didPutDown && putDownTween < 1)
        {
            // Slides linearly over half a second from the pose captured in Anim_Putdown.
            putDownTween += Time.deltaTime * 2;
            mugTransform.position = Vector3.Lerp(mugStartPos, mugTarget.position, putDownTween);
            mugTransform.rotation = Quaternion.Lerp(mugStartRot, mugTarget.rotation, putDownTween);
            plateTransform.position = Vector3.Lerp(plateStartPos, plateTarget.position, putDownTween);
            plateTransform.rotation = Quaternion.Lerp(plateStartRot, plateTarget.rotation, putDownTween);
        }
    }

    public void Anim_Snap()
    {
        door.Trigger();
        suckTimer = 0.5f;
    }

    public Transform mugTransform;
    public Transform plateTransform;
    public Transform mugTarget;
    public Transform plateTarget;

    Vector3 mugStartPos;
    Vector3 plateStartPos;
    Quaternion mugStartRot;
    Quaternion plateStartRot;

    bool didPutDown;
    float putDownTween;

    public void Anim_Putdown()
    {
        Debug.Log("Put down mug");
        didPutDown = true;
        // Unparenting first makes the world-space lerp in Update the only thing moving the props;
        // their world pose is captured straight afterward.
        mugTransform.SetParent(null);
        plateTransform.SetParent(null);

        mugStartPos = mugTransform.position;
        mugStartRot = mugTransform.rotation;
        plateStartPos = plateTransform.position;
        plateStartRot = plateTransform.rotation;
    }

    public void FinishCutscene()
    {
        GameSave.GetSaveData().SetKeyState("c_met_lod", true);
        LevelSpawn.currentSpawnID = "hod_postlod_spawn";
        // Stores the saved spawn point as well as the current spawn ID and saves the game state
        // before loading, so the player comes back at the same spawn.
        GameSave.GetSaveData().SetSpawnPoint("lvl_HallOfDoors", "hod_postlod_spawn");
        GameSave.SaveGameState();
        GameSceneManager.LoadScene("lvl_HallOfDoors", true);
    }
}
