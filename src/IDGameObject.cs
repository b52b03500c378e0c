/*
 * A marked scene object, such as a checkpoint passed to OnCheckpointChanged.
 */
using UnityEngine;

public class IDGameObject : MonoBehaviour {
}
