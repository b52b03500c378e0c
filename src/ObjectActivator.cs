/*
 * Activates every listed object after a set number of frames, or at once through ForceOn.
 */
using UnityEngine;

public class ObjectActivator : MonoBehaviour {
	public GameObject[] objects;
	public int framesToWait;
	// Update is called once per frame
	void Update () {
		// e.g. a value of 3 activates on the third Update; 0 or less never triggers.
		if(framesToWait > 0){
			framesToWait--;
			if(framesToWait<=0){
				for(int i = 0; i < objects.Length; i++){
					objects[i].SetActive(true);
				}
			}
		}
	}

	public void ForceOn(){
		for(int i = 0; i < objects.Length; i++){
			objects[i].SetActive(true);
		}
	}

}
