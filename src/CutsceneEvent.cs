/*
 * Each time this object is enabled, calls the method named eventName on the target's components
 * through SendMessage.
 */
using UnityEngine;

public class CutsceneEvent : MonoBehaviour {

	public GameObject target;
	public string eventName;

	void OnEnable()
	{
		if(target)	target.SendMessage(eventName);
	}
}
