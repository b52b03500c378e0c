/*
 * On its first unlock, including a forced open, instantiates prefabToSpawn at this pose and passes
 * keyId to any CollectableKey on it. The new object goes under the given room's contents, or else
 * under the current room's. didUnlock keeps repeated unlocks from spawning again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpawnOnUnlock : BaseLock {

	public GameObject prefabToSpawn;
	public GameRoom room;
	public string keyId;

	private bool didUnlock = false;


	// Use this for initialization
	protected override void Start () {
		base.Start();
	}

	protected override void doUnlock() {
		if (!didUnlock) {
			didUnlock = true;
			base.doUnlock();
			GameObject t = Instantiate(prefabToSpawn, transform.position, transform.rotation);
			CollectableKey col = t.GetComponent<CollectableKey>();
			if (col) {
				col.keyId = keyId;
			}
			if (room) {
				t.transform.SetParent(room.contents.transform);
			} else {
				if (GameRoom.currentRoom) {
					t.transform.SetParent(GameRoom.GetCurrentContents());
				}
			}
		}
	}

	protected override void forceOpen() {
		doUnlock();
	}
}
