/*
 * Static on-screen log showing the last eight lines passed to Print, rebuilt every LateUpdate from
 * a list owned by the single live instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour {
	private static DebugText instance;
	private Text theText;
	private List<string> strings = new List<string>();

	void Awake() {
		instance = this;
	}
	void OnDestroy(){
		instance = null;
	}
	// Use this for initialization
	void Start () {

		theText = GetComponent<Text>();
	}
	void LateUpdate () {

		theText.text = "";
		for(int i = 0; i < strings.Count; i++){
			theText.text+=strings[i];
		}
	}

	public static void Print( string str ){
		if( instance!=null && instance.theText != null ){
			instance.strings.Add ( str+"\n");
			// Keeps at most eight lines, dropping the oldest first; Print does nothing until Start
			// has found the Text.
			if( instance.strings.Count > 8 ){
				instance.strings.RemoveAt ( 0 );
			}
		}
	}
}
