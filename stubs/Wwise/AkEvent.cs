// Stand-in for AkEvent (the Wwise integration's event component): posts its event through AkSoundEngine on its object when one of its triggers fires.
using UnityEngine;

public class AkEvent : AkTriggerHandler {
	public string eventName;

	public override void HandleEvent(GameObject in_gameObject) {
		AkSoundEngine.PostEvent(eventName, gameObject);
	}
}
