/*
 * Keeps a set of PlayerSensor triggers detached into the room contents and answers two queries
 * from them: whether any sensor holds the player, and where to go, which is the target of the
 * first active sensor in array order.
 */
using UnityEngine;

public class AI_PlayerNodeTracker : MonoBehaviour {

	public PlayerSensor[] nodes;

	private void Start() {
		if (nodes == null || nodes.Length == 0) {
			nodes = GetComponentsInChildren<PlayerSensor>();
		}

		for (int i = 0; i < nodes.Length; i++) {
			// Each target is parented to its own sensor before the sensor leaves the body, so the
			// pair stays fixed in the room.
			nodes[i].target.transform.SetParent(nodes[i].transform);
			nodes[i].transform.SetParent(GameRoom.GetCurrentContents());
		}
	}

	public void SetNodesExternal(PlayerSensor[] extNodes) {
		nodes = extNodes;

		for (int i = 0; i < nodes.Length; i++) {
			nodes[i].target.transform.SetParent(nodes[i].transform);
			nodes[i].transform.SetParent(GameRoom.GetCurrentContents());
		}
	}

	public Vector3 GetTarget() {
		for (int i = 0; i < nodes.Length; i++) {
			if (nodes[i] != null) {
				if (nodes[i].active) {
					return nodes[i].GetTarget();
				}
			}
		}

		// With no active sensor this is the tracker's own position, which callers see as zero
		// distance.
		return transform.position;
	}

	public bool PlayerIsInSensor() {
		for (int i = 0; i < nodes.Length; i++) {
			if (nodes[i] != null) {
				if (nodes[i].active) {
					return true;
				}
			}
		}

		return false;
	}
}
