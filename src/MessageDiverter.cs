/*
 * Sends the message name to target, so one event can call another object.
 */
using UnityEngine;

public class MessageDiverter : MonoBehaviour {

	public string message;
	public GameObject target;
	
	public void DivertMessage()
	{
		target.SendMessage(message);
	}
}
