using UnityEngine;

[ExecuteInEditMode]
public class SceneCamera : MonoBehaviour {
	Camera mainCam;
	Vector3 vector;//angle of the camera
	public bool lockCamera;

	// Use this for initialization
	void Start () {
		mainCam = GetComponentInChildren<Camera>();	
		vector = (this.transform.position - mainCam.transform.position).normalized;
	}
	#region DISABLE MYSELF
	void Awake(){
		if ( Application.isPlaying )
		{
			this.gameObject.SetActive(false);
		}
	}
	void OnRenderObject(){
		if ( Application.isPlaying )
		{
			this.gameObject.SetActive(false);
			return;
		}

		if(lockCamera ){
			#if UNITY_EDITOR 
			UnityEditor.Selection.activeObject = gameObject;
			#endif
		}
	}
	#endregion
}
