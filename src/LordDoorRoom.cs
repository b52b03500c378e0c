/*
 * Room with door opening points. The start room registers itself as the static current room, and
 * the reference is cleared when it is destroyed.
 */
using UnityEngine;

public class LordDoorRoom : MonoBehaviour
{
	public static LordDoorRoom currentDoorRoom;

	public Transform[] doorOpeningPoints;

	public bool startRoom;

	private void OnDestroy()
	{
		if (currentDoorRoom == this)
		{
			currentDoorRoom = null;
		}
	}

	private void Start()
	{
		if (startRoom)
		{
			currentDoorRoom = this;
		}
	}

	public Vector3 GetRandomDoorOpeningPoint()
	{
		// The integer Random.Range excludes the upper bound, so any entry can be chosen. An empty
		// array makes the index access throw.
		int num = Random.Range(0, doorOpeningPoints.Length);
		return doorOpeningPoints[num].position;
	}
}
