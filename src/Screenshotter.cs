/*
 * Free-camera photo mode. The Console button toggles it; while it is on, game time is held at
 * zero, Cinemachine and CameraMovementControl are disabled and the UI is hidden. Update then
 * handles right-drag rotation, left-drag panning, scroll zoom, single-step and slow-motion time,
 * and PNG capture. Turning it off restores the saved camera rotation, time scale, camera control
 * and UI.
 */
using UnityEngine;
using Cinemachine;

public class Screenshotter : MonoBehaviour {
	public Transform mainCam;
	Camera realCam;
	CinemachineBrain cineBrain;
	bool camModeOn = false;
	public float mouseSpeed = 0.1f;
	public float shiftModifier = 0.1f;
	public float zoomSpeed = 1.0f;

	// Use this for initialization
	void Start () {
		realCam = mainCam.GetComponentInChildren<Camera>();
		cineBrain = realCam.GetComponent<CinemachineBrain>();
	}
	bool buttonDown;
	Vector3 camForward;
	Quaternion camRot;
	/// <summary>
	/// FixedUpdate only turns the mode on and Update only turns it off; they share buttonDown so
	/// one press does not toggle straight back.
	/// </summary>
	void FixedUpdate(){
		if( Input.GetButton("Console") ){
			if(! buttonDown && !camModeOn ){
				setCamMode( true );
				buttonDown = true;
			}
		} else {
			buttonDown = false;
		}

		// A time scale of 1 set by a step press is cut back to zero at the next physics tick,
		// giving a short burst of game time.
		if( stepFrame ){
			GameTools.SetGameTimeScale(0.0f);
		}
	}
	/// <summary>
	/// Entering saves the camera's forward, rotation and position as the base for the mouse offsets
	/// and resets them; leaving restores forward and rotation but not position.
	/// </summary>
	void setCamMode(bool value){
		if( value ){
			Debug.Log ("START camera mode");
			camModeOn = true;
			GameTools.SetGameTimeScale(0.0f);
			camForward = mainCam.forward;
			mouseOffset = Vector3.zero;
			mouseOffset2 = Vector3.zero;
			camRot = mainCam.rotation;
			oldMousePos = Input.mousePosition;
			cineBrain.enabled = false;
			camPos = mainCam.position;
			CameraMovementControl.instance.enabled = false;
			UI_Control.HideUI();
		} else {
			Debug.Log ("END camera mode");
			camModeOn = false;
			GameTools.SetGameTimeScale(1.0f);
			mainCam.forward = camForward;
			mainCam.rotation = camRot;
			cineBrain.enabled = true;
			CameraMovementControl.instance.enabled = true;
			UI_Control.ShowUI();
		}
	}
	Vector3 mouseOffset;
	Vector3 mouseOffset2;
	Vector3 camPos;
	float scroll;
	Vector3 oldMousePos;
	Vector3 oldMousePos2;
	Vector3 newVec;
	Vector3 panning;
	bool shotPressed;
	bool stepFrame;
	void Update () {
		if( camModeOn ){
			if( Input.GetKey(KeyCode.LeftShift) ){
				currentModifier = shiftModifier;
			} else {
				currentModifier = 1.0f;
			}

			if( Input.GetKey(KeyCode.Alpha9) ){
				if( !shotPressed){
					shotPressed = true;
					TakeScreenShot();
				}
			} else{
				shotPressed = false;
			}
			// Time is forced to zero every frame; the step and Minus keys below override it for
			// that frame only.
			GameTools.SetGameTimeScale(0.0f);
			if( Input.GetKey(KeyCode.Alpha0) ){
				// The step runs only on the first frame the 0 key is held; it must be released
				// before the next step.
				if( !stepFrame ){
					stepFrame = true;
					GameTools.SetGameTimeScale(1.0f);
				}
			}else{
				stepFrame = false;
			}
			// Holding Minus plays the game at one tenth speed.
			if( Input.GetKey(KeyCode.Minus)){
				GameTools.SetGameTimeScale(0.1f);
			}


			if (Input.GetMouseButton(1)){
				// Total mouse travel since entering the mode, scaled by mouseSpeed and the Shift
				// modifier, becomes Euler angles on top of the saved rotation: horizontal travel
				// to yaw, vertical to pitch.
				mouseOffset += (Input.mousePosition - oldMousePos)*mouseSpeed*currentModifier;
				oldMousePos = Input.mousePosition;
				newVec.y = mouseOffset.x;
				newVec.x = -mouseOffset.y;
				mainCam.rotation = camRot * Quaternion.Euler(newVec);

			} else if (Input.GetMouseButton(0)){
				// The screen-space mouse delta is turned into world space by the camera rotation
				// and subtracted from the saved position, so the scene follows the drag.
				mouseOffset2 += realCam.transform.rotation*(Input.mousePosition - oldMousePos2)*mouseSpeed*currentModifier;
				oldMousePos2 = Input.mousePosition;
				mainCam.position = camPos - mouseOffset2;
			} else {
				// While no mouse button is held, both anchors track the mouse, so a new drag
				// starts without a jump.
				oldMousePos = oldMousePos2 = Input.mousePosition;
			}

			// scroll!
			if( realCam ){
				// Scrolling up narrows the field of view, zooming in; Shift slows it by
				// shiftModifier.
				realCam.fieldOfView -= Input.mouseScrollDelta.y*zoomSpeed*currentModifier;
			}

			if( Input.GetButton("Console") ){
				if(! buttonDown ){
					buttonDown = true;
					setCamMode( false );
				}
			} else {
				buttonDown = false;
			}
		}
	}
	float currentModifier=1.0f;
	public void TakeScreenShot(){
		// Writes a PNG named with the local time in the given format into persistentDataPath.
		string path = Application.persistentDataPath + "/ScreenShot" + System.DateTime.Now.ToString("_MMddyyyy_HHmmss") +".png";
		ScreenCapture.CaptureScreenshot(path);
		Debug.Log ("SCREENSHOT SAVED TO: " + path);
	}
}
