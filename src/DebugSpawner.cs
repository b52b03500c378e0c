using UnityEngine;

public class DebugSpawner : MonoBehaviour {
	public GameObject prefab;
	bool button = false;
	// Update is called once per frame
	void Update () {

	}


}
