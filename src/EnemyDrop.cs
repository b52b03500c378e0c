/*
 * On death, rolls at most one weighted random item drop at once and spawns a soul pickup half a
 * second later.
 */
using UnityEngine;

public class EnemyDrop : MonoBehaviour {

	[System.Serializable]
	public struct ItemDrop {
		public string itemId;
		public float percentChance;
		public bool unique;
	}

	public ItemDrop[] drops;
	public GameObject soulDropPrefab;
	public int soulsToDrop = 1;

	float totalDropChance;

	// Start is called before the first frame update
	void Start() {
		// The total chance is the sum of all entries; each is read as a fraction of 1, so 0.1 and
		// 0.2 give a 30% chance of any drop, and a sum of 1 or more always drops.
		for (int i = 0; i < drops.Length; i++) {
			totalDropChance += drops[i].percentChance;
		}
	}

	public void TryDrop() {
		float r = Random.Range(0f, 1f);
		if (r < totalDropChance) {
			doDrop();
		}
	}

	void doDrop() {
		// Weighted pick across the running total: with 0.1 and 0.2, a target of 0.05 picks the
		// first entry and 0.25 picks the second.
		float target = Random.Range(0, totalDropChance);
		float dist = 0;
		for (int i = 0; i < drops.Length; i++) {
			dist += drops[i].percentChance;
			if (target <= dist) {
				dropItem(drops[i].itemId);
				return;
			}
		}
	}

	void dropItem(string id) {
		Debug.Log("DROP ITEM: " + id);
		Instantiate(ItemDatabase.instance.GetItem(id).prefab, transform.position, Quaternion.identity);
	}

	float dropTimer;
	public void OnDeath() {
		// Starts the delay that Update counts down before DropSoul runs.
		dropTimer = 0.5f;
		TryDrop();
	}

	private void Update() {
		if (dropTimer > 0) {
			dropTimer -= Time.deltaTime;
			if (dropTimer <= 0) {
				DropSoul();
			}
		}
	}

	public void DropSoul() {
		Debug.Log("Make Soul");
		GameObject g = Instantiate(soulDropPrefab, transform.position + transform.up, Quaternion.identity);
		g.transform.SetParent(GameRoom.GetCurrentContents());
	}

}
