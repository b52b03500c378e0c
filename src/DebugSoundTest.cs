using UnityEngine;

public class DebugSoundTest : MonoBehaviour {
	public string stateId;
	public string[] states;
	bool button = false;
	int index = -1;
	// Update is called once per frame
	void Update () {
	}
}
