using UnityEngine;

public class DebugDamageTest : MonoBehaviour {
	bool button = false;
	// Use this for initialization
	void Start () {
	
	}
	// Update is called once per frame
	void Update () {
	}


}
