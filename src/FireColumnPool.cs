/*
 * Holds one global instance, set by the first pool to initialise, with baseCount prebuilt
 * FireColumns switched off at Start. GetFireColumn walks round-robin from the last handed-out slot
 * to the next inactive column and returns null after baseCount moves without finding one.
 */
using UnityEngine;

public class FireColumnPool : MonoBehaviour {
	public static FireColumnPool pool;

	FireColumn[] list;
	public int baseCount = 100;

	public GameObject fireColumnPrefab;

	int index;
	// Use this for initialization

	void OnDestroy() {
		if (pool == this) {
			pool = null;
		}
	}
	void Start () {
		init();
	}

	void init() {
		if (pool == null) {
			pool = this;
		}
		list = new FireColumn[baseCount];
		GameObject g;
		for (int i = 0; i < baseCount; i++) {
			g = Instantiate(fireColumnPrefab, transform);
			list[i] = g.GetComponent<FireColumn>();
			list[i].Off();
		}
	}
	public FireColumn GetFireColumn() {
		int c = 0;
		while (list[index] != null && list[index].IsActive()) {
			index++;
			if (index >= list.Length) {
				index = 0;
			}
			c++;
			if (c >= baseCount) {
				return null;
			}
		}
		return list[index];
	}
}
