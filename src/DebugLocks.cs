/*
 * Mirrors three player input-pause states onto debug indicator objects each frame, after hiding
 * them all at start.
 */
using UnityEngine;

public class DebugLocks : MonoBehaviour {
	/// <summary>
	/// Needs at least three entries, in this order: general input pause, talk pause, cutscene
	/// pause.
	/// </summary>
	public GameObject[] locks;
	// Use this for initialization
	void Start () {
		for(int i = 0; i < locks.Length; i++){
			locks[i].SetActive(false);
		}
	}

	void Update() {
		if( PlayerGlobal.instance ){
			if( PlayerGlobal.instance.InputPaused() ){
				locks[0].SetActive(true);
			}else{
				locks[0].SetActive(false);
			}
			if( PlayerGlobal.instance.IsInputPausedTalk() ){
				locks[1].SetActive(true);
			}else{
				locks[1].SetActive(false);
			}
			if( PlayerGlobal.instance.IsInputPausedCutscene() ){
				locks[2].SetActive(true);
			}else{
				locks[2].SetActive(false);
			}
		}
	}
}
