/*
 * On Start, caches the Text component on the same object in a private field.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataOutput : MonoBehaviour {
	private Text textObj;
	// Use this for initialization
	void Start () {
		textObj = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
