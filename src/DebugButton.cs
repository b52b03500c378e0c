/*
 * Debug button handlers that free unused assets, log materials and objects, and load scenes.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class DebugButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		
	}

    public void Release()
    {
        Resources.UnloadUnusedAssets();
        Debug.Log("Resources.UnloadUnusedAssets()");
        // UnloadUnusedAssets returns an operation that is not waited on here, so this count can
        // include materials still being freed.
        UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(Material));
        Debug.Log("Found mats: "+objs.Length);

        test();
    }

    void test()
    {
        // Logs every active object and clears its hideFlags, making any hidden ones show in the
        // editor hierarchy.
        foreach (GameObject gameObj in FindObjectsOfType<GameObject>()) {
            if (gameObj != null)
            {
                Debug.Log("gameObj: " + gameObj.name);
                gameObj.hideFlags = HideFlags.None;
            }
        }
    }
	public void loadlevel(){
		SceneManager.LoadSceneAsync ("lvl_Graveyard");
	}
	public void PressedButton1(){
		SceneManager.LoadScene ("_EMPTY",LoadSceneMode.Single);
		Resources.UnloadUnusedAssets ();
	}
	public void PressedButton2(){
		Resources.UnloadUnusedAssets ();
	}
}
