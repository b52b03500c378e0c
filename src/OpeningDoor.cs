/*
 * Drives a lockable door that opens once it is unlocked and, when openKeyId is set, that key is
 * also in the save. Start restores an already-open door without the opening animation, and
 * FixedUpdate polls until the door opens. SetBehind switches between the front trigger and the
 * back collider; the front trigger is live only while the door is open and the backpack is off.
 */
using UnityEngine;

public class OpeningDoor : BaseLock
{
    public Animator hingeAnim;
    public Animator doorAnim;
    public string openKeyId;
    public string unlockKeyId;
    bool opened;
    public BoxCollider frontTrigger, backCollider;
    private AncientDoorLights aDoorLight;
    private bool playStartSound;
    public BaseKey[] lightkeys;
    public AncientDoorLights[] lights;
    public string[] stringKeys;
    private int keyCount;

    protected override void Start(){
        base.Start();
        bool forceOpen = true;
        aDoorLight = this.GetComponentInChildren<AncientDoorLights>();
        if(openKeyId != ""){
            forceOpen = GameSave.GetSaveData().IsKeyUnlocked(openKeyId);
        }
        Debug.Log("Ancient door should be forced open: " + forceOpen.ToString());
        // Keeps the OPENED or OPEN hinge pose when the animator's object is disabled and
        // re-enabled.
        hingeAnim.keepAnimatorControllerStateOnDisable = true;
        if(LightNight.nightTime){
            // At night the component is disabled, so FixedUpdate never opens the door or plays the
            // glow sound, and the trigger setup below is skipped.
            this.enabled = false;
            return;
        }
        if(forceOpen){
            hingeAnim.Play("OPENED");
            hingeAnim.SetBool("force_open", true);
            opened = true;
            SetBehind(false);
        }
        if(opened && !JeffersonBackpack.backpackOn){
            frontTrigger.enabled = true;
        }else{
            frontTrigger.enabled = false;
        }
    }

    public override void Unlock(bool force=false){
        // The save keys are written only on the first unlock; doUnlock writes the same keys as
        // well.
        if(!isUnlocked){
            GameSave.GetSaveData().SetKeyState("shop_prompted", true);
            if(unlockKeyId != ""){
                GameSave.GetSaveData().SetKeyState(unlockKeyId, true);
            }
        }
        base.Unlock(force);
    }

    protected override void doUnlock(){
        GameSave.GetSaveData().SetKeyState("shop_prompted", true);
        base.doUnlock();
        if(unlockKeyId != ""){
            GameSave.GetSaveData().SetKeyState(unlockKeyId, true);
        }
    }

    private void FixedUpdate() { 
        if(!opened){
            bool force = true;
            if(openKeyId != ""){
                force = GameSave.GetSaveData().IsKeyUnlocked(openKeyId);
            }
            if(force && IsUnlocked()){
                open();
            }
            // playStartSound latches, so the glow sound fires once each time the light comes into
            // range and rearms only after it goes out of range.
            if(aDoorLight.InRange()){
                if(!playStartSound){
                    playStartSound = true;
                    SoundEngine.Event("AncientDoorBaseGlow", gameObject);
                }
            }else{
                playStartSound = false;
            }
        }
    }

    private void open()
    {
        if(!opened){ 
            SoundEngine.Event("AncientDoorOpen", gameObject);
            hingeAnim.Play("OPEN");
            doorAnim.Play("OPEN");
            opened = true;
            SetBehind(false);
        }
        
    }

    public void SetBehind(bool b){
        if(b){
            frontTrigger.enabled = false;
            backCollider.enabled = true;
        }else{
            if(opened && !JeffersonBackpack.backpackOn){
                frontTrigger.enabled = true;
            }
            backCollider.enabled = false;
        }
    }

    private void updateLights(){
        // Once five is reached, the count is not redone. Four or more unlocked string keys push
        // the count to five: 2 keys unlock lightkeys[0] and [1], while 4 keys unlock [0] through
        // [4], so lightkeys then needs at least five entries.
        if(keyCount < 5){
            keyCount = 0;
            for(int i = 0; i < stringKeys.Length; i++){
                if(GameSave.currentSave.IsKeyUnlocked(stringKeys[i])){
                    keyCount++;
                }
            }
            if (keyCount >= 4) {
                keyCount = 5;
            }
            for (int i = 0; i < keyCount; i++){
                if(lightkeys[i]){
                    lightkeys[i].Unlock();
                }
            }
        }
    }
}
