/*
 * A scene object known by a string id, such as a checkpoint passed to OnCheckpointChanged.
 */
using UnityEngine;

public class IDGameObject : MonoBehaviour {
	public string id;
}
