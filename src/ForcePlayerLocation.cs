/*
 * Teleports the player by setting its transform to newPos directly, also copying rotation unless
 * forceRotation is off.
 */
using UnityEngine;

public class ForcePlayerLocation : MonoBehaviour {

	public Transform newPos;
	public bool forceRotation = true;

	public void ForcePos()
	{
		Debug.Log("FORCE PLAYER LOCATION: " + newPos);  
		PlayerGlobal.instance.transform.position = newPos.position;
		if(forceRotation)
		{
			PlayerGlobal.instance.transform.rotation = newPos.rotation;
		}
	}
}
