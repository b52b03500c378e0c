/*
 * A lock shrine driven by an animator. At start and at each load check it jumps to the "Unlocked"
 * pose and disables itself when it has no `CollectableKey` child or that key is saved. Its button
 * prompt is enabled only once its keys are unlocked. Unlocking plays the unlock trigger, enables
 * the prompt and plays a sound.
 */
using UnityEngine;

public class KeyShrine : BaseLock {

	Animator anim;
	ButtonPromptArea theKey;

	CollectableKey keyObj;
	protected override void Start () {
		base.Start();
		anim = GetComponent<Animator>(); 
		theKey = GetComponentInChildren<ButtonPromptArea>();
		// Keeps the animator's state across disabling, so the Unlocked pose survives.
		anim.keepAnimatorControllerStateOnDisable = true;
		keyObj = GetComponentInChildren<CollectableKey>();
		if(keyObj == null || GameSave.currentSave.IsKeyUnlocked(keyObj.keyId)){
			anim.Play("Unlocked");
			Unlock(true);
			enabled = false;
		}
		if(KeysAreUnlocked()){
			theKey.enabled = true;
			anim.Play("Unlocked");
		}else{
			theKey.enabled = false;
			
		}
	}

	protected override void doUnlock(){
		base.doUnlock();
		Debug.Log("Keyshrine dounlock");
		anim.SetTrigger("unlock");
		if(theKey){
			theKey.enabled = true;
		} 
		SoundEngine.Event("KeyShrineUnlock",gameObject);
	}

	protected override void doLoadCheck(){
		base.doLoadCheck();
		if(keyObj == null || GameSave.currentSave.IsKeyUnlocked(keyObj.keyId)){
			anim.Play("Unlocked");
			Unlock(true);
			enabled = false;
		}
	}
}
