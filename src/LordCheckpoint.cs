/*
 * Reports id to master whenever the player enters the trigger.
 */
using UnityEngine;

public class LordCheckpoint : MonoBehaviour
{
	public LordOfDoors master;

	public int id;

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			master.HitCheckPoint(id);
		}
	}
}
