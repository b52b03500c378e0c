/*
 * Runs a two-stage shortcut door that a ButtonTarget trigger first unlocks, dropping and slamming
 * the door into place, and later opens so the player can walk through. Startup runs once, from
 * Awake or Start, and restores the floored state from the save data. If the player starts within 4
 * units of the door, startup treats this as a spawn here and plays either the hub slam or the
 * walk-out sequence. Update drives the dissolve and glow tweens, the light and the open prompt.
 * FixedUpdate steers the player along the walk and emerge paths and closes the door once the
 * player is more than 10 units away. The animator's events reach the Anim_ methods, which swap
 * render queue, interior objects, collider and slam effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ShortcutDoor : ButtonTarget
{
    /// <summary>
    /// Save key for this door. Trigger saves it as unlocked and as the spawn id, and with "_hub"
    /// appended it records that the player has already spawned on a hub door. An empty value is
    /// treated as locked.
    /// </summary>
    public string keyId;

    public GameObject interals;

    Animator anim;

    public Renderer[] doorMeshes;
    public Renderer keyholeMesh;
    MaterialPropertyBlock _propBlock;

    public float maxGlow = 5.0f;
    public float unlockMaxTime = 0.5f;
    public float glowFadeTime = 2.0f;
    /// <summary>
    /// glowTween starts at 1 (full glow) and Update fades it to 0 over glowFadeTime seconds;
    /// unlockTween rises from 0 to 1 over unlockMaxTime seconds while the door un-dissolves.
    /// </summary>
    float glowTween = 1.0f;
    float unlockTween;

    Pulser keyHolePulse;
    /// <summary>
    /// unlocked is set by the first Trigger or by restoring from the save; slammed is set once the
    /// door has dropped into place, or immediately on restore.
    /// </summary>
    bool unlocked, slammed;

    DoorTrigger doorTrigger;
    public ButtonPromptArea unlockPrompt;
    public ButtonPromptArea openPrompt;
    public Transform playerWalkEmerge;
    /// <summary>
    /// Seconds left of the walk-out cutscene; FixedUpdate counts it down and restores player input
    /// when it reaches zero.
    /// </summary>
    float emergeTimer;

    public bool canSaveGameState = true;
    public bool canRespawnHere = true;

    public BoxCollider stopCollider;

    public GameObject shadowCaster;
    public GameObject shadowCasterBlocker;
    MeshRenderer[] shadowMeshes;
    Material[] matList;
    bool spawningHere;

    public bool hubDoor;

    public BaseKey canOpenDoorKey;

    public MeshRenderer rimRend;
    float rimDissolve = 1.0f;

    Light theLight;
    /// <summary>
    /// Captured from the light's authored intensity before it is zeroed, and used as the target
    /// whenever the door is open.
    /// </summary>
    float maxLightIntensity;

    public bool startOpen;

    public GameObject dofFixer;

    public Color flashColor;

    bool open;
    bool usingDoor;
    TextSlammer tSlam;

    public bool automated;
    public bool lockMaterialQueue;
    public bool oneWay;

    private void Awake()
    {
        // Startup reads PlayerGlobal.instance, so it runs this early only when the player already
        // exists; otherwise Start performs it.
        if(PlayerGlobal.instance != null)
        {
            startUp();
        }
    }

    void Start()
    {
        startUp();
    }

    /// <summary>
    /// Guards startUp so that the Awake and Start calls perform it only once.
    /// </summary>
    bool didStartup;


    private void startUp()
    {
        if (didStartup) { return ; }
        didStartup = true;

        anim = GetComponentInChildren<Animator>();
        // Keeps the animator's state when the object is disabled, so a floored or open door does
        // not reset if it is deactivated and re-enabled.
        anim.keepAnimatorControllerStateOnDisable = true;

        doorTrigger = GetComponentInChildren<DoorTrigger>();
        // The blocking collider starts off; restoring an unlocked door, the slam event or closing
        // turns it back on.
        stopCollider.enabled = false;
        keyHolePulse = GetComponentInChildren<Pulser>();
        _propBlock = new MaterialPropertyBlock();

        if (mask)
            mask.SetActive(false);

        theLight = GetComponentInChildren<Light>();
        if (theLight)
        {
            theLight.enabled = false;
            maxLightIntensity = theLight.intensity;
            theLight.intensity = 0;
        }

        // A value above 1 is the hidden case of setDissolve: the meshes are fully dissolved and
        // the shadow caster is switched off until the door appears.
        setDissolve(1.1f);
        setGlowValue(1.0f);

        if (doorTrigger) doorTrigger.Close();

        anim.SetBool("open", false);
        anim.keepAnimatorControllerStateOnDisable = true;

        if (openPrompt)
            openPrompt.gameObject.SetActive(false);

        Debug.Log("LOAD SHORTCUT DOOR");

        if (shadowCaster)
        {
            shadowMeshes = shadowCaster.GetComponentsInChildren<MeshRenderer>(true);
        }

        // Render queue 2000 is the closed value; Anim_DoorOpen raises it to 3005 and
        // Anim_DoorClosed sets it back.
        materialQueue(2000);

        // Must run before the spawn checks below, because it can set unlocked and the "_hub" key
        // that those checks read.
        checkStartup();

        Debug.Log("CURRENT SPAWN ID: " + LevelSpawn.currentSpawnID);
        Debug.Log("Spawn here? keyId: " + keyId + " GameSave.currentSave.GetSpawnID(): " + GameSave.currentSave.GetSpawnID() + " DoorTrigger.spawnedAtDoor: " + DoorTrigger.spawnedAtDoor);
        // Places the player at this door when the saved spawn id names it, unless DoorTrigger
        // reports the player already spawned at a door.
        if(keyId == GameSave.currentSave.GetSpawnID() && !DoorTrigger.spawnedAtDoor)
        {
            PlayerGlobal.SetSpawnPos(transform.position, transform.rotation);
            PlayerGlobal.instance.SetPosition(transform.position, false, false);
        }

        // This distance, with a 4-unit threshold, decides below whether this counts as spawning at
        // this door and whether to save.
        float pDist = Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position);
        Debug.Log("DOOR PDIST: " + pDist + " from: " + name + " pPos: " + PlayerGlobal.instance.transform.position);

        bool spawnedOnThisHubDoor = GameSave.GetSaveData().IsKeyUnlocked(keyId + "_hub");

        // First spawn at a hub door: Trigger plays the slam, and hubSlam makes Anim_DoorDropSlam
        // follow it with the walk-out and show the player mesh again. The "_hub" key stops the
        // slam repeating on later spawns.
        if (hubDoor && pDist < 4 && spawnedOnThisHubDoor == false) // Else don't slam shut - fix bug with going through broken door and spinning back around.
        {
            spawningHere = true;
            Debug.Log("SPAWNING HERE HUB: " + name);
            Damageable d = PlayerGlobal.instance.GetComponent<Damageable>();
            if (d)
            {
                d.HealToFull();
            }
            Trigger();
            hubSlam = true;
            PlayerGlobal.instance.ShowMesh(false);
            PlayerGlobal.instance.PauseInput_Cutscene();
            GameSave.GetSaveData().SetKeyState(keyId + "_hub", true);
        }
        else if (!automated && pDist < 4)
        {
            // Ordinary spawn at this door: the door counts as unlocked and plays the walk-out from
            // its open state, and hub doors also heal the player.
            if (hubDoor)
            {
                Debug.Log("Hub spawn, heal player");
                Damageable d = PlayerGlobal.instance.GetComponent<Damageable>();
                if (d)
                {
                    d.HealToFull();
                }
            }
            spawningHere = true;
            Debug.Log("SPAWNING HERE: " + name);
            unlocked = true;
            startOpened();
            if (mask)
                mask.SetActive(true);
        }

        // startOpen forces the fully open state with the light at full intensity, without the
        // walk-out cutscene.
        if (startOpen)
        {
            if (doorTrigger) doorTrigger.Open();
            anim.SetBool("open", true);

            if (theLight)
            {
                theLight.enabled = true;
                theLight.intensity = maxLightIntensity;
            }

            open = unlocked = true;

            emergeTimer = 0;


            if (mask)
                mask.SetActive(true);

            if (dofFixer)
                dofFixer.SetActive(true);
        }

        // Saves only when the player is at this door, so simply loading a scene with the door
        // elsewhere does not write the save.
        if (pDist < 4 && canSaveGameState)
        {
            GameSave.SaveGameState();
        }

        if ((open || unlocked) && externalLight != null)
        {
            externalLight.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Performs the same spawn-at-door sequence as startUp, but first records this door as the
    /// scene's spawn point and moves the player here.
    /// </summary>
    public void SetThisDoorAsSaveSpawn()
    {
        Debug.Log("Default door was written as respawn location by an override door");
        GameSave.GetSaveData().SetSpawnPoint(GameSceneManager.GetCurrentSceneName(), keyId);
        PlayerGlobal.SetSpawnPos(transform.position, transform.rotation);
        PlayerGlobal.instance.SetPosition(transform.position, false, false);
        spawningHere = true;
        Debug.Log("SPAWNING HERE: " + name);
        unlocked = true;
        startOpened();
        if (mask)
            mask.SetActive(true);
    }

    /// <summary>
    /// cancelEmerge also stops any later startOpened call from restarting the walk-out timer.
    /// </summary>
    public void CancelEmerge()
    {
        emergeTimer = 0.0f;
        cancelEmerge = true;
        playDelayedExitDoorSound = 0;
        Debug.Log("Cancel emerge sound");
    }

    /// <summary>
    /// Restores the door from the save. Locked hub doors are deactivated, and an unlocked key jumps
    /// straight to the floored end state, skipping the dissolve and glow tweens. The first clause
    /// of the condition requires doorKeyUnlocked, so the branch runs exactly when the key is
    /// unlocked. Doors with lockMaterialQueue get the same floored look even while locked, but keep
    /// the collider off and both prompts hidden.
    /// </summary>
    void checkStartup()
    {
        // An empty keyId counts as locked without asking the save.
        bool doorKeyUnlocked = (keyId != "" && GameSave.GetSaveData().IsKeyUnlocked(keyId));

        if (hubDoor == true && doorKeyUnlocked == false)
        {
            gameObject.SetActive(false);
            return;
        }

        bool spawnedOnThisHubDoor = GameSave.GetSaveData().IsKeyUnlocked(keyId + "_hub");

        if ((hubDoor == true && doorKeyUnlocked == true && spawnedOnThisHubDoor == false) || doorKeyUnlocked == true)
        {
            if(hubDoor == true && spawnedOnThisHubDoor == false)
            {
                GameSave.GetSaveData().SetKeyState(keyId + "_hub", true);
            }

            unlocked = true;
            slammed = true;
            stopCollider.enabled = true;
            if (dofFixer)
                dofFixer.SetActive(true);

            // Setting the tweens to their finished values keeps Update from replaying the
            // dissolve, the "drop" trigger and the glow fade.
            glowTween = 0.0f;
            unlockTween = 1.0f;
            setGlowValue(0);
            setDissolve(0);

            keyholeMesh.gameObject.SetActive(false);
            anim.Play("FLOORED");
            if (keyHolePulse != null) 
            keyHolePulse.gameObject.SetActive(false);
            unlockPrompt.gameObject.SetActive(false);

            // The open prompt appears only on two-way, non-automated doors whose optional
            // canOpenDoorKey is unlocked; the same rule guards the prompt in Update and
            // Anim_DoorClosed.
            if (oneWay == false && (canOpenDoorKey == null || canOpenDoorKey.IsUnlocked(true)) && automated == false)
                openPrompt.gameObject.SetActive(true);
        }
        else if(lockMaterialQueue)
        {
            unlocked = true;
            slammed = true;

            glowTween = 0.0f;
            unlockTween = 1.0f;
            setGlowValue(0);
            setDissolve(0);

            keyholeMesh.gameObject.SetActive(false);
            anim.Play("FLOORED");
            if (keyHolePulse != null)
                keyHolePulse.gameObject.SetActive(false);
            if (unlockPrompt != null)
            unlockPrompt.gameObject.SetActive(false);
            if(openPrompt != null)
            openPrompt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the walk-out for a player spawning at this door: it records the spawn point if
    /// allowed, jumps the animator to "OPEN", applies the open-state setup and pauses input.
    /// emergeTimer then walks the player out for one second.
    /// </summary>
    void startOpened()
    {
        if(canRespawnHere)
        GameSave.GetSaveData().SetSpawnPoint(GameSceneManager.GetCurrentSceneName(), keyId);
        anim.SetBool("open", false);
        anim.Play("OPEN");
        Anim_DoorOpen();
        if(openPrompt)
            openPrompt.gameObject.SetActive(false);
        if(unlockPrompt)
            unlockPrompt.gameObject.SetActive(false);

        if (!cancelEmerge)
            emergeTimer = 1.0f;
        PlayerGlobal.instance.PauseInput_Cutscene();
        stopCollider.enabled = false;

        // Counted down one FixedUpdate step at a time, so at a 0.02 s fixed step the exit sound
        // plays about 0.06 s later; CancelEmerge clears it.
        playDelayedExitDoorSound = 3;

        if (keyHolePulse != null)
            keyHolePulse.gameObject.SetActive(false);
    }

    /// <summary>
    /// Public version of the open-from-spawn sequence: it also turns the light on at full intensity
    /// and plays the exit sound at once. It ignores cancelEmerge and does not record a spawn point.
    /// </summary>
    public void StartOpen()
    {
        if (theLight)
        {
            theLight.enabled = true;
            theLight.intensity = maxLightIntensity;
        }

        rimDissolve = 1.0f;

        anim.SetBool("open", false);
        anim.Play("OPEN");
        Anim_DoorOpen();

        if (dofFixer)
            dofFixer.SetActive(true);

        if (openPrompt)
            openPrompt.gameObject.SetActive(false);

        if (unlockPrompt)
            unlockPrompt.gameObject.SetActive(false);

        emergeTimer = 1.0f;

        PlayerGlobal.instance.PauseInput_Cutscene();
        stopCollider.enabled = false;

        if (keyHolePulse != null)
            keyHolePulse.gameObject.SetActive(false);

        SoundEngine.Event("ShortCutDoorExit", gameObject);
    }

    void Update()
    {
        if (unlocked)
        {
            // The dissolve runs from 1 to 0 over unlockMaxTime: with 0.5 s, dissolve is 0.5 after
            // 0.25 s. The "drop" trigger fires on the frame the tween completes.
            if (unlockTween < 1)
            {
                unlockTween += Time.deltaTime / unlockMaxTime;
                setDissolve(1 - unlockTween);

                if (unlockTween >= 1)
                {
                    anim.SetTrigger("drop");
                }

                keyholeMesh.gameObject.SetActive(false);
            }

            if (glowTween > 0)
            {
                // Clamped at 0, so the glow stops exactly at zero; with glowFadeTime 2 it takes
                // two seconds to fade out.
                glowTween -= Time.deltaTime / glowFadeTime;
                if (glowTween <= 0)
                    glowTween = 0;
                setGlowValue(glowTween);
            }

            if (slammed)
            {
                if (oneWay == false)
                {
                    if (canOpenDoorKey == null || canOpenDoorKey.IsUnlocked(true))
                    {
                        if (!automated)
                        {
                            // Shows the prompt again only while the door is closed, no walk-out is
                            // running and the prompt is not already active.
                            if (openPrompt != null && !openPrompt.gameObject.activeInHierarchy && !open && emergeTimer <= 0)
                                openPrompt.gameObject.SetActive(true);
                        }
                    }
                }

                if (externalLight)
                    externalLight.gameObject.SetActive(true);
            }
        }

        if(open)
        {
            if (theLight)
            {
                theLight.enabled = true;
                // Lerping by Time.deltaTime each frame moves the intensity a fraction of the
                // remaining gap, so it eases toward maxLightIntensity without an exact arrival.
                theLight.intensity = Mathf.Lerp(theLight.intensity, maxLightIntensity, Time.deltaTime);
            }
        }
        else
        {
            if (theLight)
            {
                if(theLight.intensity > 0)
                {
                    // Fades out at 4 intensity units per second, so intensity 2 goes dark in about
                    // 0.5 s. The light is disabled on the first frame the intensity is no longer
                    // positive.
                    theLight.intensity = theLight.intensity - (Time.deltaTime * 4.0f);
                }
                else
                theLight.enabled = false;
            }
        }
    }

    public GameObject mask;

    public Light externalLight;

    /// <summary>
    /// cancelEmerge is set by CancelEmerge; hubSlam links the hub spawn to the slam event;
    /// playDelayedExitDoorSound counts FixedUpdate steps until the exit sound.
    /// </summary>
    bool cancelEmerge;
    bool hubSlam;
    int playDelayedExitDoorSound;

    private void FixedUpdate()
    {
        if(playDelayedExitDoorSound > 0)
        {
            playDelayedExitDoorSound--;
            if(playDelayedExitDoorSound <= 0)
            {
                SoundEngine.Event("ShortCutDoorExit", gameObject);
            }
        }

        if (unlocked && open)
        {
            if (usingDoor)
            {
                updateWalk();
            }

            // Using this doors? but far from player
            if(!automated && Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) > 10)
            {
                // Once the door is open, a player more than 10 units away closes and resets a
                // non-automated door.
                resetAndClose();
            }
        }

        if (emergeTimer > 0)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so emergeTimer 1 steers the
            // player toward playerWalkEmerge for one second of game time.
            emergeTimer -= Time.deltaTime;
            PlayerGlobal.instance.Cutscene_MoveTo(playerWalkEmerge.position, playerWalkEmerge.position, 0.3f);
            if (emergeTimer <= 0)
            {
                PlayerGlobal.instance.UnPauseInput_Cutscene();
            }
        }
    }

    /// <summary>
    /// glowValue is a 0 to 1 fraction of maxGlow: 0.5 with maxGlow 5 writes 2.5 to every door mesh.
    /// </summary>
    void setGlowValue(float glowValue)
    {
        for (int i = 0; i < doorMeshes.Length; i++)
        {
            doorMeshes[i].GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_GlowStrength", glowValue * maxGlow);
            doorMeshes[i].SetPropertyBlock(_propBlock);
        }
    }

    /// <summary>
    /// Values above 1 mean hidden: the door meshes get the clamped maximum and the shadow caster is
    /// disabled. In every other case the shadow meshes slice by the same amount, and the blocker is
    /// active once the door is essentially solid (0.01 or less).
    /// </summary>
    void setDissolve(float value)
    {
        // Taken before clamping, because the clamp would erase the above-1 signal.
        bool hidden = value > 1;
        if (value < 0) value = 0;
        if (value > 1) value = 1;

        for (int i = 0; i < doorMeshes.Length; i++)
        {
            doorMeshes[i].GetPropertyBlock(_propBlock);
            // Scaled by 1.01, so a full dissolve writes 1.01 and zero still writes 0.
            _propBlock.SetFloat("_Dissolve", value * 1.01f);
            doorMeshes[i].SetPropertyBlock(_propBlock);
        }

        if (!hidden)
        {
            if (shadowCaster)
                shadowCaster.SetActive(true);
            if (shadowMeshes != null)
            {
                for (int i = 0; i < shadowMeshes.Length; i++)
                {
                    // Reading .material gives each renderer its own material instance, so the
                    // slice amount is set per mesh and not on a shared asset.
                    shadowMeshes[i].material.SetFloat("_SliceAmount", value);
                }

                if (value <= 0.01f)
                {
                    shadowCasterBlocker.SetActive(true);
                }
                else
                {
                    shadowCasterBlocker.SetActive(false);
                }
            }
        }
        else
        {
            if (shadowCaster)
                shadowCaster.SetActive(false);
        }
    }

    /// <summary>
    /// The first call unlocks the door: it saves the key and spawn point, plays the activate sound
    /// and starts the text slam, while Update's tween performs the drop. Later calls open the door
    /// unless the backpack blocks it, the door is already open or the text is still slamming. The
    /// game state is saved at the end unless the backpack check returned early.
    /// </summary>
    public override void Trigger()
    {
        if (mask)
            mask.SetActive(true);

        Debug.Log("DOOR: Trigger()");
        if (unlocked == false)
        {
            Debug.Log("DOOR: Start Slam");

            if (keyHolePulse != null)
            keyHolePulse.gameObject.SetActive(false);

            if (unlockPrompt)
                unlockPrompt.gameObject.SetActive(false);
            unlocked = true;

            if (keyId != "")
            {
                GameSave.GetSaveData().SetSpawnPoint(GameSceneManager.GetCurrentSceneName(), keyId);
                GameSave.GetSaveData().SetKeyState(keyId, true);

                SoundEngine.Event(wwiseActivateString, gameObject);
            }
            tSlam = GetComponentInChildren<TextSlammer>();
            if(tSlam) tSlam.StartSlam();

            if (openPrompt)
                openPrompt.gameObject.SetActive(false);

            if (unlockPrompt)
                unlockPrompt.gameObject.SetActive(false);

        }
        else
        {
            // This early return also skips the save at the end of the method.
            if(JeffersonBackpack.instance && JeffersonBackpack.backpackOn)
            {
                JeffersonBackpack.instance.CantGoThroughDoor();
                return;
            }

            if (open == false && textIsSlamming() == false)
            {
                base.Trigger();

                OpenDoor();
                open = true;
                if (doorTrigger) doorTrigger.Open();
                stopCollider.enabled = false;

                if (!automated)
                {
                    // usingDoor makes FixedUpdate steer the player through the walk path while the
                    // door stays open.
                    usingDoor = true;
                    if(canRespawnHere)
                    GameSave.GetSaveData().SetSpawnPoint(GameSceneManager.GetCurrentSceneName(), keyId);
                }

                if (openPrompt)
                    openPrompt.gameObject.SetActive(false);

                if (unlockPrompt)
                    unlockPrompt.gameObject.SetActive(false);
            }
        }

        if (canSaveGameState)
        {
            GameSave.SaveGameState();
        }
    }

    public void SetAsRespawnDoor()
    {
        if (canRespawnHere)
            GameSave.GetSaveData().SetSpawnPoint(GameSceneManager.GetCurrentSceneName(), keyId);
    }

    /// <summary>
    /// Reports false when no TextSlammer was found, so the door can open without one.
    /// </summary>
    bool textIsSlamming()
    {
        if (tSlam && !tSlam.IsFinished())
        {
            return true;
        }
        return false;
    }

    public string wwiseActivateString = "ShortCutDoorActivate";
    public string wwiseEnterString = "ShortCutDoorEnter";

    /// <summary>
    /// Clearing open stops FixedUpdate's walk and distance checks and lets Update fade the light
    /// out.
    /// </summary>
    void resetAndClose()
    {
        Debug.Log("Reset and close");
        if (doorTrigger) doorTrigger.Close();
        stopCollider.enabled = true;

        open = false;
        anim.SetBool("open", false);
        Reset();
    }

    public void Close()
    {
        resetAndClose();
    }

    public void OpenDoor()
    {
        SoundEngine.Event(wwiseEnterString, gameObject);

        if (doorTrigger) doorTrigger.Open();
        anim.SetBool("open", true);

        if(!automated)
        PlayerGlobal.instance.PauseInput_Cutscene();
    }

    /// <summary>
    /// lockMaterialQueue doors never change queue. Otherwise each mesh's own material instance gets
    /// the value.
    /// </summary>
    void materialQueue(int value)
    {
        if (lockMaterialQueue)
            return;
        Debug.Log("Set Mat Queue: " + value);
        for(int i = 0; i < doorMeshes.Length; i++)
        {
            doorMeshes[i].material.renderQueue = value;
        }
    }

    /// <summary>
    /// Slam effects when the dropped door lands: collider on, screen shake, a flash fade in
    /// flashColor and the slam sound. On a hub spawn it goes on into the walk-out.
    /// </summary>
    public void Anim_DoorDropSlam()
    {
        Debug.Log("SLAM DOOR");
        slammed = true;
        if (externalLight)
            externalLight.gameObject.SetActive(true);

        stopCollider.enabled = true;

        ScreenShake.ShakeXY(4, 12, 10);

        keyholeMesh.gameObject.SetActive(false);
        unlockPrompt.gameObject.SetActive(false);
        openPrompt.gameObject.SetActive(false);

        ScreenFade.instance.SetColor(flashColor);
        ScreenFade.instance.FadeIn(1.0f);

        SoundEngine.Event("ShortCutDoorSlam", gameObject);
        if (dofFixer)
            dofFixer.SetActive(true);

        if(hubSlam)
        {
            startOpened();
            PlayerGlobal.instance.ShowMesh(true);
            hubSlam = false;
        }
    }

    /// <summary>
    /// Returns the closed render queue and hides the interior. For doors whose queue is not locked
    /// and that allow reopening, it re-enables the prompt and the collider.
    /// </summary>
    public void Anim_DoorClosed()
    {
        materialQueue(2000);
        if(interals)
        interals.SetActive(false);
        if (lockMaterialQueue == false && oneWay == false)
        {
            if (canOpenDoorKey == null || canOpenDoorKey.IsUnlocked(true))
            {
                if (!automated)
                    openPrompt.gameObject.SetActive(true);
                stopCollider.enabled = true;
            }
        }

        if (mask)
            mask.SetActive(true);
    }

    public void Anim_DoorOpen()
    {
        // Queue 3005 is kept until Anim_DoorClosed restores 2000.
        materialQueue(3005);

        if (interals)
            interals.SetActive(true);

        stopCollider.enabled = false;


    }

    float openTimer;
    bool hitStartPoint;

    /// <summary>
    /// Two phases. First the player is steered to walkStartPos until within 1 unit. Then, once
    /// openTimer passes 1.25 s, they are steered to walkEnd. openTimer also counts the approach
    /// time, so an approach of 0.5 s leaves another 0.75 s of waiting.
    /// </summary>
    void updateWalk()
    {
        openTimer += Time.deltaTime;
        if(!hitStartPoint)
        {
            if (Vector3.Distance(walkStartPos.position, PlayerGlobal.instance.transform.position) < 1.0f)
            {
                hitStartPoint = true;
                return;
            }
            else
            {
                PlayerGlobal.instance.Cutscene_MoveTo(walkStartPos.position, transform.position, 0.5f);
                return;
            }   
        }

        if (openTimer > 1.25f)
        {
            PlayerGlobal.instance.Cutscene_MoveTo(walkEnd.position, transform.position, 0.3f);
        }
    }

    public Transform walkStartPos;
    public Transform walkEnd;

    /// <summary>
    /// Lowers rimDissolve by the frame time on each call until it is no longer positive, and writes
    /// it as the rim's "_Cutoff".
    /// </summary>
    void dissolveRim()
    {
        if (rimRend)
        {
            if(rimDissolve > 0)
            {
                rimDissolve -= Time.deltaTime;
            }
            rimRend.GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_Cutoff", rimDissolve);
            rimRend.SetPropertyBlock(_propBlock);
        }
    }

    public bool IsUnlocked()
    {
        return unlocked;
    }

    /// <summary>
    /// Reads the save data instead of the local unlocked flag, so it reflects the key even for a
    /// door that has not run startup.
    /// </summary>
    public bool IsUnlockedImmediate()
    {
        return (GameSave.GetSaveData().IsKeyUnlocked(keyId));
    }

    public bool IsOpen()
    {
        return open;
    }
}
